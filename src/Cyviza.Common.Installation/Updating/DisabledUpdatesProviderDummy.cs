/*
 * Updates provider that offers nothing. It always claims to be connected and to accept
 * credentials, returns empty sequences from every list member, null from every downloader and
 * false for scheduled workshops. Because IsConnected is always true, callers that connect lazily
 * never call Connect, and Reload and Disconnect do nothing. It also carries two self-update
 * members that return null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Cyviza.Common.Authentication;
using Cyviza.Common.Installation.Licencing;
using Cyviza.Common.Installation.Licencing.CodeMeter;
using Cyviza.Common.Installation.Prerequisites;
using Cyviza.Common.ProgressReporting;
using Cyviza.Common.WCF;
using Cyviza.Common.Installation.Events;

namespace Cyviza.Common.Installation.Updating
{
    public class DisabledUpdatesProviderDummy : IUpdatesProvider, IReloadable
    {
        #region IUpdatesProvider Member

        public Cyviza.Common.Installation.ControlCenterService.SuccessStateMessage Connect()
        {
            return ControlCenterService.SuccessStateMessage.TrueMessage();
        }

        public void Disconnect()
        {
        }

        public bool IsConnected { get { return true; } }

        public bool IsServiceInMaintenanceMode { get { return false; } }

        /// <summary>
        /// The getter always yields null and the setter discards the value, so an assigned
        /// credential is not kept.
        /// </summary>
        public ClearTextCredential Credential
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        public IEnumerable<CyvizaMsiProductInfo> GetProducts()
        {
            return Enumerable.Empty<CyvizaMsiProductInfo>();
        }

        /// <summary>
        /// Callers must handle null from every downloader here; none of them throws.
        /// </summary>
        public WcfFileTransfer GetProductDownloader(CyvizaProductCode productCode)
        {
            return null;
        }

        public IEnumerable<HardlockData> GetHardlockDatas()
        {
            return Enumerable.Empty<HardlockData>();
        }

        public WcfFileTransfer GetHardlockDataDownloader(HardlockNumber hardlockNumber)
        {
            return null;
        }

        public void Reload()
        {
        }

        /// <summary>
        /// Give the same answers as the self-update provider above: no available version and no
        /// downloader.
        /// </summary>
        public System.Version GetAvailableSelfVersion()
        {
            return null;
        }

        public WcfFileTransfer GetSelfDownloader()
        {
            return null;
        }

        public IEnumerable<Cyviza.Common.Installation.Prerequisites.PrerequisiteInfo> GetPrerequisiteInfos()
        {
            return Enumerable.Empty<Cyviza.Common.Installation.Prerequisites.PrerequisiteInfo>();
        }

        public WcfFileTransfer GetPrerequisiteDownloader(PrerequisiteItem prequisite)
        {
            return null;
        }

        public WcfFileTransfer GetOtherDownloader(OtherDownload otherDownload)
        {
            return null;
        }

        public Cyviza.Common.Installation.ControlCenterService.SuccessStateMessage IsValidCredential(ClearTextCredential credential)
        {
            return ControlCenterService.SuccessStateMessage.TrueMessage();
        }

        public IEnumerable<CmHardlockNumberContainerMapping> GetAvailableCloudContainers()
        {
            return Enumerable.Empty<CmHardlockNumberContainerMapping>();
        }

        public WcfFileTransfer GetCmCloudCredentialDownloader(CmHardlockNumberContainerMapping cloudHardlockNumberContainerMapping)
        {
            return null;
        }


        public IEnumerable<WorkshopParticipant> GetPendingWorkshopParticipants()
        {
            return Enumerable.Empty<WorkshopParticipant>();
        }

        public bool AreAnyWorkshopsScheduled()
        {
            return false;
        }
        #endregion
    }
}
