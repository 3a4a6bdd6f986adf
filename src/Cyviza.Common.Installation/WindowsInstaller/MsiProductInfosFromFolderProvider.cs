/*
 * Lists the Cyviza products found among the .msi files directly inside one folder. The files are
 * checked in parallel. Each file that InstallerHelper recognises as a Cyviza installer is read
 * through its own MsiFileProductInfoProvider from the factory, and every non-null result is
 * collected. A missing folder yields an empty sequence. A file that fails to read is logged and
 * skipped, so it cannot stop the others.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using System.Threading.Tasks;

using NLog;

namespace Cyviza.Common.Installation.WindowsInstaller
{
    public class MsiProductInfosFromFolderProvider : ICyvizaMsiProductInfosProvider
    {
        private readonly Logger _log;

        private readonly string _folderContainingInstallers;

        private readonly Func<string, MsiFileProductInfoProvider> _productInfoProviderFactory;

        public MsiProductInfosFromFolderProvider(
            string folderContainingInstallers,
            Func<string, MsiFileProductInfoProvider> productInfoProviderFactory)
        {
            _log = LogManager.GetCurrentClassLogger();
            _folderContainingInstallers = folderContainingInstallers;
            _productInfoProviderFactory = productInfoProviderFactory;
        }

        public IEnumerable<CyvizaMsiProductInfo> GetProducts()
        {
            if (!Directory.Exists(_folderContainingInstallers))
            {
                _log.Debug("Folder containing installers does not exist: {0}", _folderContainingInstallers);
                return Enumerable.Empty<CyvizaMsiProductInfo>();
            }

            return getProductsParallel();
        }

        private IEnumerable<CyvizaMsiProductInfo> getProductsParallel()
        {
            // Only the top level is searched; installers in subfolders are not found.
            var files = Directory.EnumerateFiles(
                _folderContainingInstallers,
                "*.msi",
                SearchOption.TopDirectoryOnly);

            // A ConcurrentBag is used because the loop body runs on several threads at once; it
            // keeps no order, so products come back in no particular order.
            var productInfos = new ConcurrentBag<CyvizaMsiProductInfo>();
            Parallel.ForEach(
                files,
                installerFound =>
                    {
                        _log.Debug("Checking MSI file: {0}", installerFound);
                        CyvizaMsiProductInfo productInfo = null;
                        try
                        {
                            if (InstallerHelper.IsCyvizaMsiFile(installerFound))
                            {
                                _log.Debug("MSI file is Cyviza installer.");
                                // A new provider is created for every Cyviza file and is not
                                // disposed here.
                                productInfo = _productInfoProviderFactory(installerFound).GetCyvizaMsiProductInfo();
                            }
                            else
                            {
                                _log.Debug("MSI file is no Cyviza installer, next.");
                            }
                        }
                        catch (Exception e)
                        {
                            // Any exception from the check or the read ends up here; productInfo
                            // stays null, so the file is just left out.
                            _log.Error(e, "Fehlerhafter MSI-Installer {0}: {1}", installerFound, e.Message);
                        }

                        if (productInfo != null)
                        {
                            _log.Debug("Yielding Cyviza product: {0}", productInfo.CyvizaProductName);
                            productInfos.Add(productInfo);
                        }
                        else
                        {
                            _log.Debug("No Cyviza product info found in MSI file.");
                        }
                    });
            // Parallel.ForEach returns only after every file is processed, so the scan is done
            // eagerly and the bag is complete before it is returned.
            return productInfos.AsEnumerable();
        }
    }
}
