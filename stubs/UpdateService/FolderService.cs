// Part of the update web service stand-in: what the three services answer, computed from the served folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cyviza.Common.Authentication;
using Cyviza.Common.Installation;
using Cyviza.Common.Installation.Licencing;
using Cyviza.Common.Installation.Licencing.CodeMeter;
using Cyviza.Common.Installation.Updating;
using Cyviza.Common.WCF;

namespace Cyviza.UpdateService.StandIn
{
    internal class FolderService
    {
        private readonly object _lock = new object();
        private readonly string _cloudFolder;
        private readonly string _credentialSuffix = InstallerConsts.CodeMeterCloudCredentialFileSearchMask.TrimStart('*');
        private readonly string _userName;
        private readonly string _password;
        private readonly IUpdatesProvider _updates;

        public FolderService(string folder, string userName, string password, IUpdatesProvider updates, ISelfUpdateProvider selfUpdates)
        {
            _cloudFolder = Path.Combine(folder, InstallerConsts.CodeMeterCloudSubFolder);
            _userName = userName;
            _password = password;
            _updates = updates;
            SelfUpdates = selfUpdates;
        }

        public ISelfUpdateProvider SelfUpdates { get; }

        public bool IsValid(ClearTextCredential credential)
        {
            return credential != null && credential.UserName == _userName && credential.Password == _password;
        }

        /// <summary> Calls the folder's updates provider, one call at a time. </summary>
        public T Updates<T>(Func<IUpdatesProvider, T> call)
        {
            lock (_lock)
                return call(_updates);
        }

        /// <summary> One container per credential file CmCloud/Kundennummer_Modulnummer/UniqueSerial_credentials.zip. </summary>
        public IEnumerable<CmHardlockNumberContainerMapping> GetAvailableCloudContainers()
        {
            if (!Directory.Exists(_cloudFolder))
                return Enumerable.Empty<CmHardlockNumberContainerMapping>();

            return Directory.GetDirectories(_cloudFolder)
                .SelectMany(hardlockFolder => Directory.GetFiles(hardlockFolder, InstallerConsts.CodeMeterCloudCredentialFileSearchMask)
                    .Select(file => new CmHardlockNumberContainerMapping
                    {
                        HardlockNumber = HardlockNumberParser.Parse(Path.GetFileName(hardlockFolder)),
                        UniqueSerial = Path.GetFileName(file).Substring(0, Path.GetFileName(file).Length - _credentialSuffix.Length)
                    }))
                .ToList();
        }

        public WcfFileTransfer GetCmCloudCredentialDownloader(CmHardlockNumberContainerMapping mapping)
        {
            var number = mapping.HardlockNumber;
            var file = Path.Combine(_cloudFolder, $"{number.Kundennummer}_{number.HardlockModulnummer}",
                Path.GetFileName(mapping.UniqueSerial + _credentialSuffix));
            if (!File.Exists(file))
                throw new FileNotFoundException("Keine Cloud-Lizenz für " + mapping.UniqueSerial);

            var stream = File.OpenRead(file);
            return new WcfFileTransfer { RemoteFileName = file, TransferStream = stream, StreamLength = stream.Length };
        }
    }
}
