/*
 * Base message contract that puts a ClearTextCredential into a SOAP header of every derived
 * request message.
 */
using System.ServiceModel;
using Cyviza.Common.Authentication;

namespace Cyviza.Common.Installation.Updating.WCF
{
    [MessageContract]
    public class WcfCredentialMessageBase
    {
        [MessageHeader]
        public ClearTextCredential Credential { get; set; }
    }
}
