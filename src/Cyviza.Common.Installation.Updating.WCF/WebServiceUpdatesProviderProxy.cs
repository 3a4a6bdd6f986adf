/*
 * Client side of the update provider: one session-bound control service fills local caches of
 * products, hardlock data, prerequisites, cloud containers and workshop data, while each download
 * opens its own streaming service. Setting Credential drops the control session and marks the
 * proxy disconnected. The next list getter then calls Connect, which creates and connects a
 * control service if needed and runs Reload to refill every cache. Getters serve the caches.
 * Downloads bypass the session and carry the credential inside each request message.
 */
using Autofac.Features.OwnedInstances;
using NLog;
using Cyviza.Common.Authentication;
using Cyviza.Common.Installation.ControlCenterService;
using Cyviza.Common.Installation.Events;
using Cyviza.Common.Installation.Licencing;
using Cyviza.Common.Installation.Licencing.CodeMeter;
using Cyviza.Common.Installation.Prerequisites;
using Cyviza.Common.WCF;
using System;
using System.Collections.Generic;
using Cyviza.Common.Installation.Updating.WCF.Properties;

namespace Cyviza.Common.Installation.Updating.WCF
{
    public class WebServiceUpdatesProviderProxy : IUpdatesProvider, IReloadable, IDisposable
    {
        #region Member variables

        private readonly Logger _log = LogManager.GetCurrentClassLogger();
        private readonly Func<IUpdatesProviderControlService> _wcfControlServiceFactory;
        private readonly Func<Owned<IUpdatesProviderStreamingService>> _wcfStreamingServiceFactory;
        /// <summary>
        /// Null at first and again after Credential changes or Dispose; validateControlService
        /// creates and connects it.
        /// </summary>
        private IUpdatesProviderControlService _controlService;
        /// <summary>
        /// Result of the last Connect on the control service. When validateControlService reuses an
        /// existing session, Connect reads the value stored when that session was opened.
        /// </summary>
        private SuccessStateMessage _connectState;
        private ClearTextCredential _credential;
        /// <summary>
        /// The cache lists are created once and refilled in place, so a list returned to a caller
        /// earlier shows the contents of later reloads.
        /// </summary>
        private List<HardlockData> _licenceDataCache;
        private List<CyvizaMsiProductInfo> _productInfoCache;
        private List<PrerequisiteInfo> _prerequisitesCache;
        private List<CmHardlockNumberContainerMapping> _cloudHardlockContainerMappings;
        private List<WorkshopParticipant> _workshopParticipants;
        private bool _areAnyWorkshopsScheduled;
        private bool disposed;

        #endregion Member variables

        #region Constructors

        public WebServiceUpdatesProviderProxy(ClearTextCredential credential,
                                              Func<IUpdatesProviderControlService> wcfControlServiceFactory,
                                              Func<Owned<IUpdatesProviderStreamingService>> wcfStreamingServiceFactory)
        {
            _wcfControlServiceFactory = wcfControlServiceFactory;
            _wcfStreamingServiceFactory = wcfStreamingServiceFactory;
            _licenceDataCache = new List<HardlockData>();
            _productInfoCache = new List<CyvizaMsiProductInfo>();
            _prerequisitesCache = new List<PrerequisiteInfo>();
            _cloudHardlockContainerMappings = new List<CmHardlockNumberContainerMapping>();
            _workshopParticipants = new List<WorkshopParticipant>();

            // Assigned through the property so its setter also resets the session state; with a
            // null credential, Connect later returns a failure without contacting the service.
            Credential = credential;
        }

        /// <summary>
        /// Ensures _controlService is usable: it creates and connects one if none exists, then
        /// probes it by reading the maintenance flag. Any exception from the probe is treated as a
        /// dead channel, so a replacement is built and connected, and the maintenance flag keeps
        /// its previous value. Exceptions from creating or connecting are not caught and reach the
        /// caller.
        /// </summary>
        private void validateControlService()
        {
            if (_controlService == null)
            {
                _controlService = _wcfControlServiceFactory();
                // The credential is set before Connect so the session is opened with it.
                _controlService.Credential = Credential;
                _connectState = _controlService.Connect();
            }

            try
            {
                IsServiceInMaintenanceMode = _controlService.IsServiceInMaintenanceMode;
                _log.Debug("ControlService instance is valid.");
            }
            catch (Exception e)
            {
                _log.Debug(e, "ControlService instance was not valid. Recreating it.");
                _controlService = _wcfControlServiceFactory();
                _controlService.Credential = Credential;
                _connectState = _controlService.Connect();
            }
        }

        #endregion

        #region Implementation of IUpdatesProvider

        /// <summary>
        /// Returns the missing-credential message, or the service's own failure when its Connect
        /// failed; otherwise it reloads every cache and reports success. Example: right after
        /// Credential is set, _controlService is null, so this creates a session, connects and
        /// probes once, and Reload then probes a second time before fetching the lists.
        /// </summary>
        public SuccessStateMessage Connect()
        {
            if (Credential == null)
                return SuccessStateMessage.FalseMessage(Resources.CredentialRequired);

            validateControlService();
            if (!_connectState.Successful)
                return _connectState;

            Reload();
            return SuccessStateMessage.TrueMessage();
        }

        /// <summary>
        /// Only clears the flag; the control session stays open, so the next getter reconnects by
        /// reusing it and reloading the caches.
        /// </summary>
        public void Disconnect()
        {
            IsConnected = false;
        }

        public bool IsConnected { get; private set; }
        /// <summary>
        /// Updated by each successful probe in validateControlService.
        /// </summary>
        public bool IsServiceInMaintenanceMode { get; private set; }

        public ClearTextCredential Credential
        {
            get { return _credential; }
            set
            {
                _credential = value;
                // the control service's session holds the credential it was connected with: connect anew
                _controlService = null;
                IsConnected = false;
            }
        }

        /// <summary>
        /// Connects on first use without checking Connect's result, as the other list getters do.
        /// After a missing credential or failed connect, this returns the list as the last
        /// successful Reload left it, empty if none has run.
        /// </summary>
        public IEnumerable<CyvizaMsiProductInfo> GetProducts()
        {
            if (!IsConnected)
                Connect();

            return _productInfoCache;
        }

        /// <summary>
        /// A separate streaming service instance is used per download and released when the using
        /// block ends; the credential travels in the message because that contract has no session.
        /// </summary>
        public WcfFileTransfer GetProductDownloader(CyvizaProductCode productCode)
        {
            using (var lifetime = _wcfStreamingServiceFactory())
            {
                var streamingService = lifetime.Value;
                CyvizaProductCodeMessage msg = CyvizaProductCodeMessage.Create(Credential, productCode);
                return streamingService.GetProductDownloader(msg);
            }
        }

        public IEnumerable<HardlockData> GetHardlockDatas()
        {
            if (!IsConnected)
                Connect();

            return _licenceDataCache;
        }

        public WcfFileTransfer GetHardlockDataDownloader(HardlockNumber hardlockNumber)
        {
            using (var lifetime = _wcfStreamingServiceFactory())
            {
                var streamingService = lifetime.Value;
                HardlockNumberMessage msg = HardlockNumberMessage.Create(Credential, hardlockNumber);
                return streamingService.GetHardlockDataDownloader(msg);
            }
        }

        public IEnumerable<PrerequisiteInfo> GetPrerequisiteInfos()
        {
            if (!IsConnected)
                Connect();

            return _prerequisitesCache;
        }

        public WcfFileTransfer GetPrerequisiteDownloader(PrerequisiteItem prequisite)
        {
            using (var lifetime = _wcfStreamingServiceFactory())
            {
                var streamingService = lifetime.Value;

                var msg = PrerequisiteItemMessage.Create(Credential, prequisite);
                return streamingService.GetPrerequisiteDownloader(msg);
            }
        }

        /// <summary>
        /// IsConnected is false while the caches refill and becomes true only if every fetch
        /// succeeds. If one fetch throws, earlier caches hold new data, the failing one has already
        /// been cleared, and later ones keep their old data.
        /// </summary>
        public void Reload()
        {
            IsConnected = false;

            validateControlService();

            reloadProducts();
            reloadLicenceData();
            reloadPrerequisites();
            reloadCloudHardlockNumberContainerMappings();
            reloadWorkshopParticipants();

            IsConnected = true;
        }

        private void reloadProducts()
        {
            _productInfoCache.Clear();
            _productInfoCache.AddRange(_controlService.GetProducts());
        }

        private void reloadLicenceData()
        {
            _licenceDataCache.Clear();
            _licenceDataCache.AddRange(_controlService.GetHardlockDatas());
        }

        private void reloadPrerequisites()
        {
            _prerequisitesCache.Clear();
            _prerequisitesCache.AddRange(_controlService.GetPrerequisiteInfos());
        }

        private void reloadCloudHardlockNumberContainerMappings()
        {
            _cloudHardlockContainerMappings.Clear();
            _cloudHardlockContainerMappings.AddRange(_controlService.GetAvailableCloudContainers());
        }

        private void reloadWorkshopParticipants()
        {
            _workshopParticipants.Clear();
            _workshopParticipants.AddRange(_controlService.GetPendingWorkshopParticipants());
            // The scheduled flag is fetched in the same reload as the participants, so both
            // reflect one refresh.
            _areAnyWorkshopsScheduled = _controlService.AreAnyWorkshopsScheduled();
        }

        public WcfFileTransfer GetOtherDownloader(OtherDownload otherDownload)
        {
            using (var lifetime = _wcfStreamingServiceFactory())
            {
                var streamingService = lifetime.Value;

                var msg = OtherDownloadItemMessage.Create(Credential, otherDownload);
                return streamingService.GetOtherFileDownloader(msg);
            }
        }

        /// <summary>
        /// After connecting, this probes the session again, which may refresh
        /// IsServiceInMaintenanceMode or rebuild the session, but the list still comes from the
        /// last Reload; the two workshop getters below behave the same way.
        /// </summary>
        public IEnumerable<CmHardlockNumberContainerMapping> GetAvailableCloudContainers()
        {
            if (!IsConnected)
                Connect();

            validateControlService();
            return _cloudHardlockContainerMappings;
        }

        public WcfFileTransfer GetCmCloudCredentialDownloader(
            CmHardlockNumberContainerMapping cloudHardlockNumberContainerMapping)
        {
            using (var lifetime = _wcfStreamingServiceFactory())
            {
                var streamingService = lifetime.Value;

                var msg = CmHardlockNumberContainerMappingMessage.Create(Credential, cloudHardlockNumberContainerMapping);
                return streamingService.GetCmCloudCredentialDownloader(msg);
            }
        }

        /// <summary>
        /// The given credential is sent over the current session for checking only; Credential is
        /// unchanged, so the session keeps the stored credential.
        /// </summary>
        public SuccessStateMessage IsValidCredential(ClearTextCredential credential)
        {
            validateControlService();
            return _controlService.IsValidCredential(credential);
        }

        public IEnumerable<WorkshopParticipant> GetPendingWorkshopParticipants()
        {
            if (!IsConnected)
                Connect();

            validateControlService();
            return _workshopParticipants;
        }

        public bool AreAnyWorkshopsScheduled()
        {
            if (!IsConnected)
                Connect();

            validateControlService();
            return _areAnyWorkshopsScheduled;
        }

        /// <summary>
        /// Closes the control session and drops the reference; the caches are left as they are.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing)
            {
                // Errors from Disconnect are swallowed so disposal always completes and the
                // reference is always cleared.
                try
                {
                    _controlService?.Disconnect();
                }
                catch (Exception)
                {
                }
                finally
                {
                    _controlService = null;
                }
            }

            disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
