/*
 * Serves installers, licence data and prerequisites from a local folder tree, acting as an updates
 * provider with no service behind it. Reload scans three places under the root folder into three
 * in-memory lists: the licence-data subfolder, the setups subfolder and each prerequisite's
 * repository path. It throws when all three lists come back empty. The list members connect lazily
 * on first use and then hand out those cached lists, while the downloader members open the
 * matching file and wrap its stream in a fresh WcfFileTransfer. IsConnected becomes true only
 * after a Reload that found at least one usable file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Autofac.Features.OwnedInstances;

using NLog;

using Cyviza.Common.Authentication;
using Cyviza.Common.Installation.Licencing;
using Cyviza.Common.Installation.Licencing.CodeMeter;
using Cyviza.Common.Installation.Licencing.LegacyHardlock;
using Cyviza.Common.Installation.Prerequisites;
using Cyviza.Common.Installation.WindowsInstaller;
using Cyviza.Common.WCF;
using Cyviza.Common.Installation.ControlCenterService;
using Cyviza.Common.Installation.Events;

namespace Cyviza.Common.Installation.Updating
{
    public class CachingUpdatesProviderFromFolder
        : IUpdatesProvider, IReloadable
    {
        /// <summary>
        /// Root of the tree; the two subfolder paths below are combined from it once in the
        /// constructor, and prerequisite paths on every scan.
        /// </summary>
        private readonly string _rootFolder;
        private readonly string _licenceDataFolder;
        private readonly string _setupsFolder;

        private readonly Func<WcfFileTransfer> _fileTransferFactory;
        private readonly Func<string, Owned<MsiProductInfosFromFolderProvider>> _productInfosProviderFactory;
        private readonly Func<string, Owned<MsiFileProductInfoProvider>> _productInfoProviderFactory;
        private readonly Func<string, Owned<LegacyHardlockDatasFromFolderProvider>> _licenceDatasProviderFactory;

        /// <summary>
        /// Each load method clears and refills its cache in place. Callers holding a list returned
        /// earlier therefore see the refreshed contents rather than a snapshot.
        /// </summary>
        private readonly List<CyvizaMsiProductInfo> _availableProductsCache = new List<CyvizaMsiProductInfo>();
        private readonly List<HardlockData> _availableHardlockDatasCache = new List<HardlockData>();
        private readonly List<PrerequisiteInfo> _availablePrerequisitesCache = new List<PrerequisiteInfo>();

        private readonly Logger _log = LogManager.GetCurrentClassLogger();

        public CachingUpdatesProviderFromFolder(
            string rootFolder,
            Func<WcfFileTransfer> fileTransferFactory,
            Func<string, Owned<MsiProductInfosFromFolderProvider>> productInfosProviderFactory,
            Func<string, Owned<MsiFileProductInfoProvider>> productInfoProviderFactory,
            Func<string, Owned<LegacyHardlockDatasFromFolderProvider>> licenceDatasProviderFactory)
        {
            _rootFolder = rootFolder;

            _fileTransferFactory = fileTransferFactory;
            _productInfosProviderFactory = productInfosProviderFactory;
            _productInfoProviderFactory = productInfoProviderFactory;
            _licenceDatasProviderFactory = licenceDatasProviderFactory;

            // Example: a root of D:\Updates yields D:\Updates\<LicenceDataFolderName> and
            // D:\Updates\<SetupsFolderName>; neither folder has to exist, because the loaders just
            // skip a missing one.
            _licenceDataFolder = Path.Combine(_rootFolder, InstallerConsts.LicenceDataFolderName);
            _setupsFolder = Path.Combine(_rootFolder, InstallerConsts.SetupsFolderName);
        }

        public ClearTextCredential Credential { get; set; }

        /// <summary>
        /// Reports success whenever it returns; a folder with nothing usable surfaces as the
        /// exception thrown by Reload instead.
        /// </summary>
        public SuccessStateMessage Connect()
        {
            Reload();
            return SuccessStateMessage.TrueMessage();
        }

        /// <summary>
        /// Only clears the flag; the caches keep their contents, and the next list call rescans the
        /// disk through Connect.
        /// </summary>
        public void Disconnect()
        {
            IsConnected = false;
        }

        public bool IsConnected { get; private set; }

        public bool IsServiceInMaintenanceMode { get { return false; } }

        public void Reload()
        {
            // Cleared first so that if any loader throws, or the emptiness check fails, the
            // provider stays disconnected and the next list call retries the whole scan.
            IsConnected = false;

            this.loadLicenceDatas();
            this.loadProducts();
            this.loadPrerequisites();

            // Fails only when all three caches are empty; a single licence file, installer or
            // prerequisite is enough for the folder to count as valid.
            if (_availableHardlockDatasCache.Count == 0
                && _availablePrerequisitesCache.Count == 0
                && _availableProductsCache.Count == 0)
            {
                throw new Exception(string.Format("No valid files found in folder {0}", _rootFolder));
            }

            IsConnected = true;
        }

        private void loadLicenceDatas()
        {
            _log.Debug("Loading licence data from folder {0}", _licenceDataFolder);
            // Cleared before the existence check, so a subfolder removed since the last scan
            // leaves an empty cache rather than stale entries.
            _availableHardlockDatasCache.Clear();

            if (!Directory.Exists(_licenceDataFolder))
            {
                return;
            }

            // The provider comes wrapped in Owned, so disposing it here releases it and its
            // dependencies as soon as the scan is done.
            using (var provider = _licenceDatasProviderFactory(_licenceDataFolder))
            {
                foreach (var licenceData in provider.Value.GetHardlockDatas())
                {
                    _log.Debug("Adding licence file (HL {0}, created {1}).", licenceData.HardlockNumber, licenceData.HardlockFileCreated);
                    _availableHardlockDatasCache.Add(licenceData);
                }
            }
        }

        private void loadProducts()
        {
            _log.Debug("Loading products from folder {0}", _setupsFolder);
            _availableProductsCache.Clear();

            if (!Directory.Exists(_setupsFolder))
            {
                return;
            }

            using (var provider = _productInfosProviderFactory(_setupsFolder))
            {
                foreach (var productInfo in provider.Value.GetProducts())
                {
                    _log.Debug("Adding installer {0} (version {1})", productInfo.CyvizaProductCode, productInfo.Version);
                    _availableProductsCache.Add(productInfo);
                }
            }
        }

        private void loadPrerequisites()
        {
            _log.Debug("Loading prerequisites from root folder {0}", _rootFolder);
            _availablePrerequisitesCache.Clear();

            // Walks every prerequisite known to PrerequisiteDictionary, not the files on disk.
            // Each one whose installer exists at root plus relative repository root plus installer
            // file name gets its version set and is cached.
            foreach (var availableInfo in PrerequisiteDictionary.GetAll())
            {
                var fileName = Path.Combine(
                    Path.Combine(_rootFolder, InstallerHelper.GetRelativeRepositoryRoot(availableInfo.PrerequisiteItem)),
                    availableInfo.InstallerFileName);

                if (File.Exists(fileName))
                {
                    availableInfo.VersionAvailable = this.getVersion(fileName);
                    _availablePrerequisitesCache.Add(availableInfo);
                }
            }
        }

        /// <summary>
        /// Picks the version source by extension, ignoring case. A .exe uses its file version and a
        /// .msi its product version; any other extension returns InstallerConsts.NotPresentVersion.
        /// </summary>
        private Version getVersion(string fileName)
        {
            var result = InstallerConsts.NotPresentVersion;
            var ext = Path.GetExtension(fileName);

            if (ext.Equals(".exe", StringComparison.OrdinalIgnoreCase))
            {
                result = InstallerHelper.GetFileVersionFromFile(fileName);
                _log.Debug("PrerequisiteVersionAvailable extracted from exe file {0}: {1}", fileName, result);
            }
            else if (ext.Equals(".msi", StringComparison.OrdinalIgnoreCase))
            {
                result = InstallerHelper.GetMsiProductVersion(fileName);
                _log.Debug("PrerequisiteVersionAvailable extracted from msi file {0}: {1}", fileName, result);
            }

            return result;
        }

        #region IUpdatesProvider Member

        public IEnumerable<CyvizaMsiProductInfo> GetProducts()
        {
            // Lazy connect shared by the list members; a Connect that finds nothing throws out of
            // this call.
            if (!this.IsConnected)
            {
                this.Connect();
            }

            return _availableProductsCache;
        }

        public IEnumerable<HardlockData> GetHardlockDatas()
        {
            if (!this.IsConnected)
            {
                this.Connect();
            }

            return _availableHardlockDatasCache;
        }

        public WcfFileTransfer GetProductDownloader(CyvizaProductCode productCode)
        {
            if (!this.IsConnected)
            {
                this.Connect();
            }

            // The path comes from the product code alone via InstallerHelper.GetMsiFileName and is
            // not looked up in the product cache. File.OpenRead throws if that file is absent.
            var fileName = Path.Combine(_setupsFolder, InstallerHelper.GetMsiFileName(productCode));
            return this.createFileTransfer(fileName);
        }

        public WcfFileTransfer GetHardlockDataDownloader(HardlockNumber hardlockNumber)
        {
            if (!this.IsConnected)
            {
                this.Connect();
            }

            var fileName = this.getLicenceDataPath(hardlockNumber);
            return this.createFileTransfer(fileName);
        }

        /// <summary>
        /// A missing licence zip throws FileNotFoundException naming the hardlock and folder,
        /// whereas the prerequisite downloader returns null in that case.
        /// </summary>
        private string getLicenceDataPath(HardlockNumber hardlockNumber)
        {
            var filename = InstallerHelper.GetLegacyHardlockZipFileName(hardlockNumber);
            var fullFilename = Path.Combine(_licenceDataFolder, filename);

            if (!File.Exists(fullFilename))
            {
                throw new FileNotFoundException(
                    string.Format("Keine Lizenzdaten für Hardlock '{0}' in Ordner '{1}' gefunden", hardlockNumber, _licenceDataFolder));
            }

            return fullFilename;
        }


        public IEnumerable<PrerequisiteInfo> GetPrerequisiteInfos()
        {
            if (!this.IsConnected)
            {
                this.Connect();
            }

            return _availablePrerequisitesCache;
        }

        /// <summary>
        /// Does not connect first: the path is built from PrerequisiteDictionary and checked
        /// directly, and a missing installer yields null rather than an exception.
        /// </summary>
        public WcfFileTransfer GetPrerequisiteDownloader(PrerequisiteItem prerequisiteItem)
        {
            var prerequisiteInfo = PrerequisiteDictionary.Get(prerequisiteItem);

            var fileName = Path.Combine(
                Path.Combine(_rootFolder, InstallerHelper.GetRelativeRepositoryRoot(prerequisiteInfo.PrerequisiteItem)),
                prerequisiteInfo.InstallerFileName);
            if (!File.Exists(fileName))
            {
                return null;
            }

            return this.createFileTransfer(fileName);
        }

        /// <summary>
        /// Opens the file and hands the open stream to the transfer object; nothing here closes it,
        /// so the consumer of the returned transfer owns the stream. StreamLength is read from the
        /// opened stream, so it matches the bytes that will be sent.
        /// </summary>
        private WcfFileTransfer createFileTransfer(string path)
        {
            var fileTransfer = _fileTransferFactory();
            fileTransfer.RemoteFileName = path;
            fileTransfer.TransferStream = File.OpenRead(path);
            fileTransfer.StreamLength = fileTransfer.TransferStream.Length;
            return fileTransfer;
        }

        public WcfFileTransfer GetOtherDownloader(OtherDownload otherDownload)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Accepts any credential without inspecting it.
        /// </summary>
        public SuccessStateMessage IsValidCredential(ClearTextCredential credential)
        {
            return SuccessStateMessage.TrueMessage();
        }

        /// <summary>
        /// This folder source offers no cloud containers and no workshop data, so these members
        /// return empty results or false.
        /// </summary>
        public IEnumerable<CmHardlockNumberContainerMapping> GetAvailableCloudContainers()
        {
            return Enumerable.Empty<CmHardlockNumberContainerMapping>();
        }

        public WcfFileTransfer GetCmCloudCredentialDownloader(CmHardlockNumberContainerMapping cloudHardlockNumberContainerMapping)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<WorkshopParticipant> GetPendingWorkshopParticipants()
        {
            return Enumerable.Empty<WorkshopParticipant>();
        }

        public bool AreAnyWorkshopsScheduled()
        {
            return false;
        }
        #endregion //IUpdatesProvider Member
    }
}
