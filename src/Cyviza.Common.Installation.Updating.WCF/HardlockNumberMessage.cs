/*
 * Request message that carries a HardlockNumber as a SOAP header alongside the inherited
 * credential header; Create fills both in one call.
 */
using Cyviza.Common.Authentication;
using Cyviza.Common.Installation.Licencing;
using System.ServiceModel;

namespace Cyviza.Common.Installation.Updating.WCF
{
    [MessageContract()]
    public class HardlockNumberMessage : WcfCredentialMessageBase
    {
        [MessageHeader()]
        public HardlockNumber HardlockNumber { get; set; }

        public static HardlockNumberMessage Create(ClearTextCredential credential, HardlockNumber number)
        {
            return new HardlockNumberMessage { Credential = credential, HardlockNumber = number };
        }
    }
}
