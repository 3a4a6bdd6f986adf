/*
 * Reads hardlock data from each zip file matching the legacy search mask in the top level of one
 * folder. Files are read in parallel through ZippedLegacyHardlockDataProvider. A file that throws
 * is logged and skipped, so one bad file does not stop the rest. A missing folder gives an empty
 * sequence instead of an error.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using NLog;

namespace Cyviza.Common.Installation.Licencing.LegacyHardlock
{
    public class LegacyHardlockDatasFromFolderProvider : IHardlockDatasProvider
    {
        /// <summary>
        /// This is read on every GetHardlockDatas call, so changing it redirects the next scan.
        /// </summary>
        public string FolderContainingZipFiles { get; set; }

        private readonly Logger _log = NLog.LogManager.GetCurrentClassLogger();

        public LegacyHardlockDatasFromFolderProvider(string folderContainingZipFiles)
        {
            FolderContainingZipFiles = folderContainingZipFiles;
        }

        public IEnumerable<HardlockData> GetHardlockDatas()
        {
            return getHardlockDatasParallel();
        }

        private IEnumerable<HardlockData> getHardlockDatasParallel()
        {
            if(Directory.Exists(FolderContainingZipFiles) == false)
            {
                _log.Warn("Folder containing licence zip files does not exist: {0}", FolderContainingZipFiles);
                return Enumerable.Empty<HardlockData>();
            }

            // Subfolders are not searched.
            var files = Directory.EnumerateFiles(FolderContainingZipFiles, InstallerConsts.LegacyHardlockZipFileSearchMask, SearchOption.TopDirectoryOnly);

            var result = new ConcurrentBag<HardlockData>();

            // ConcurrentBag collects the results from the worker threads; their order does not
            // follow the file order.
            Parallel.ForEach(files, zipFile =>
            {
                _log.Debug("Reading licence file {0}", zipFile);

                HardlockData hardlockData = getHardlockDataFromZip(zipFile);

                // A null result, either from a failed read or returned by the provider itself, is
                // left out.
                if(hardlockData != null)
                    result.Add(hardlockData);
            });

            return result;
        }

        private HardlockData getHardlockDataFromZip(string zipFile)
        {
            var hardlockDataProvider = new ZippedLegacyHardlockDataProvider(zipFile);
            HardlockData result      = null;

            try
            {
                result = hardlockDataProvider.GetHardlockData();
            }
            catch(Exception exception)
            {
                _log.Warn(exception, "Error reading licence file {0}", zipFile);
            }

            return result;
        }
    }
}
