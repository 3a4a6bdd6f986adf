/*
 * Session-free contract that reports the self version the service has available and returns a file
 * transfer for fetching it.
 */
using Cyviza.Common.WCF;
using System;
using System.ServiceModel;

namespace Cyviza.Common.Installation.Updating.WCF
{
    [ServiceContract(SessionMode = SessionMode.NotAllowed)]
    public interface IUpdatesProviderSelfUpdateService
    {
        [OperationContract]
        Version GetAvailableSelfVersion();

        [OperationContract]
        WcfFileTransfer GetSelfDownloader();
    }
}
