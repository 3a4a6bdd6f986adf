/*
 * WCF service contract for downloading a file described by a request and for uploading a file as
 * RemoteFileInfo.
 */
using System.ServiceModel;

namespace Cyviza.Common.Test
{
    [ServiceContract]
    public interface ITransferService
    {
        [OperationContract]
        RemoteFileInfo DownloadFile(DownloadRequest request);

        [OperationContract]
        void UploadFile(RemoteFileInfo request);
    }
}
