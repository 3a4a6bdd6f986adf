/*
 * Request message that carries an OtherDownload item as a SOAP header beside the inherited
 * credential header; Create sets both.
 */
using Cyviza.Common.Authentication;
using System.ServiceModel;

namespace Cyviza.Common.Installation.Updating.WCF
{
    [MessageContract()]
    public class OtherDownloadItemMessage : WcfCredentialMessageBase
    {
        [MessageHeader()]
        public OtherDownload Item { get; set; }

        public static OtherDownloadItemMessage Create(ClearTextCredential credential, OtherDownload item)
        {
            return new OtherDownloadItemMessage { Credential = credential, Item = item };
        }
    }
}
