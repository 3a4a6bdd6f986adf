/*
 * Request message that carries a PrerequisiteItem as a SOAP header next to the inherited
 * credential header; Create sets both in one step.
 */
using System.ServiceModel;
using Cyviza.Common.Installation.Prerequisites;
using Cyviza.Common.Authentication;

namespace Cyviza.Common.Installation.Updating.WCF
{
    [MessageContract]
    public class PrerequisiteItemMessage : WcfCredentialMessageBase
    {
        [MessageHeader]
        public PrerequisiteItem Item { get; set; }

        public static PrerequisiteItemMessage Create(ClearTextCredential credential, PrerequisiteItem item)
        {
            return new PrerequisiteItemMessage { Credential = credential, Item = item };
        }
    }
}
