/*
 * Request message that carries a CyvizaProductCode as a SOAP header beside the inherited
 * credential header; Create sets both properties at once.
 */
using System.ServiceModel;
using Cyviza.Common.Authentication;

namespace Cyviza.Common.Installation.Updating.WCF
{
    [MessageContract]
    public class CyvizaProductCodeMessage : WcfCredentialMessageBase
    {
        [MessageHeader]
        public CyvizaProductCode ProductCode { get; set; }

        public static CyvizaProductCodeMessage Create(ClearTextCredential credential, CyvizaProductCode productCode)
        {
            return new CyvizaProductCodeMessage { Credential = credential, ProductCode = productCode };
        }
    }
}
