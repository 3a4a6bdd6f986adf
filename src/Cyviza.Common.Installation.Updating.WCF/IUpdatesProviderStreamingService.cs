/*
 * Session-free contract for fetching files: each operation takes a message naming one product,
 * hardlock, prerequisite, other download or cloud container mapping, and returns a WcfFileTransfer
 * for it.
 */
using Cyviza.Common.Authentication;
using Cyviza.Common.Installation.ControlCenterService;
using Cyviza.Common.Installation.Events;
using Cyviza.Common.Installation.Licencing;
using Cyviza.Common.Installation.Licencing.CodeMeter;
using Cyviza.Common.Installation.Prerequisites;
using Cyviza.Common.WCF;
using System.ServiceModel;

namespace Cyviza.Common.Installation.Updating.WCF
{
    /// <summary>
    /// With SessionMode.NotAllowed no state carries between calls, which is why the proxy packs its
    /// credential into every request message instead of setting it once.
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.NotAllowed)]
    public interface IUpdatesProviderStreamingService
    {
        [OperationContract]
        WcfFileTransfer GetProductDownloader(CyvizaProductCodeMessage productCodeMessage);

        [OperationContract]
        WcfFileTransfer GetHardlockDataDownloader(HardlockNumberMessage hardlockNumberMessage);

        [OperationContract]
        WcfFileTransfer GetPrerequisiteDownloader(PrerequisiteItemMessage prequisite);

        [OperationContract]
        WcfFileTransfer GetOtherFileDownloader(OtherDownloadItemMessage otherDownloadItemMessage);

        [OperationContract]
        WcfFileTransfer GetCmCloudCredentialDownloader(CmHardlockNumberContainerMappingMessage cloudHardlockNumberContainerMappingMessage);
    }
}
