// Part of the update web service stand-in: StreamingService.svc (IUpdatesProviderStreamingService) and
// SelfUpdateService.svc (IUpdatesProviderSelfUpdateService) as the project's BasicHttpBinding (MTOM, streamed)
// client speaks to them: SOAP 1.1 routed on the HTTP SOAPAction, the file's bytes streamed as an MTOM part.
using System;
using System.IO;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Text;
using Cyviza.Common.Installation.Updating.WCF;
using Cyviza.Common.WCF;

namespace Cyviza.UpdateService.StandIn
{
    /// <summary>
    /// Serves both streaming contracts from one class and routes on the last segment of the
    /// SOAPAction alone, so the path Program matched does not limit which operations can be called;
    /// any failure becomes a SOAP 1.1 fault with HTTP 500.
    /// </summary>
    internal class StreamingService
    {
        private static readonly MessageVersion Version = MessageVersion.Soap11;

        private readonly MessageEncoderFactory _encoderFactory = new MtomMessageEncodingBindingElement(Version, Encoding.UTF8).CreateMessageEncoderFactory();
        private readonly FolderService _folder;

        public StreamingService(FolderService folder)
        {
            _folder = folder;
        }

        public void Handle(HttpListenerContext context)
        {
            var action = (context.Request.Headers["SOAPAction"] ?? string.Empty).Trim('"');
            var request = _encoderFactory.Encoder.ReadMessage(context.Request.InputStream, 65536, context.Request.ContentType);

            Message reply = null;
            WcfFileTransfer transfer = null;
            try
            {
                switch (action.Substring(action.LastIndexOf('/') + 1))
                {
                    case "GetProductDownloader":
                        transfer = read<CyvizaProductCodeMessage>(request, action, m => _folder.Updates(u => u.GetProductDownloader(m.ProductCode)));
                        break;
                    case "GetHardlockDataDownloader":
                        transfer = read<HardlockNumberMessage>(request, action, m => _folder.Updates(u => u.GetHardlockDataDownloader(m.HardlockNumber)));
                        break;
                    case "GetPrerequisiteDownloader":
                        transfer = read<PrerequisiteItemMessage>(request, action, m => _folder.Updates(u => u.GetPrerequisiteDownloader(m.Item)));
                        break;
                    case "GetOtherFileDownloader":
                        transfer = read<OtherDownloadItemMessage>(request, action, m => _folder.Updates(u => u.GetOtherDownloader(m.Item)));
                        break;
                    case "GetCmCloudCredentialDownloader":
                        transfer = read<CmHardlockNumberContainerMappingMessage>(request, action, m => _folder.GetCmCloudCredentialDownloader(m.Mapping));
                        break;
                    case "GetSelfDownloader":
                        transfer = _folder.SelfUpdates.GetSelfDownloader();
                        break;
                    case "GetAvailableSelfVersion":
                        reply = Message.CreateMessage(Version, action + "Response",
                            Soap.Result("GetAvailableSelfVersion", typeof(Version), _folder.SelfUpdates.GetAvailableSelfVersion()));
                        break;
                    default:
                        throw new Exception("Unbekannte Operation " + action);
                }

                if (reply == null && transfer == null)
                    throw new FileNotFoundException("Datei nicht vorhanden");

                reply = reply ?? TypedMessageConverter.Create(typeof(WcfFileTransfer), action + "Response").ToMessage(transfer, Version);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine($"{action}: {ex.Message}");
                reply = Soap.Fault(Version, ex.Message);
                context.Response.StatusCode = 500;
            }

            using (transfer)
            {
                reply.Headers.Action = null;
                var encoder = _encoderFactory.Encoder; // each encoder has its own MIME boundary
                context.Response.ContentType = encoder.ContentType;
                context.Response.SendChunked = true;
                encoder.WriteMessage(reply, context.Response.OutputStream);
            }
        }

        private WcfFileTransfer read<T>(Message request, string action, Func<T, WcfFileTransfer> transfer) where T : WcfCredentialMessageBase
        {
            var message = (T)TypedMessageConverter.Create(typeof(T), action).FromMessage(request);
            if (!_folder.IsValid(message.Credential))
                throw new Exception("Fehlerhafte Zugangsdaten");

            return transfer(message);
        }
    }
}
