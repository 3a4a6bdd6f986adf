/*
 * Request message that carries a CmHardlockNumberContainerMapping as a SOAP header next to the
 * credential header inherited from WcfCredentialMessageBase; Create sets both in one step.
 */
using Cyviza.Common.Authentication;
using Cyviza.Common.Installation.Licencing.CodeMeter;
using System.ServiceModel;

namespace Cyviza.Common.Installation.Updating.WCF
{
    [MessageContract()]
    public class CmHardlockNumberContainerMappingMessage : WcfCredentialMessageBase
    {
        [MessageHeader()]
        public CmHardlockNumberContainerMapping Mapping { get; set; }

        public static CmHardlockNumberContainerMappingMessage Create(ClearTextCredential clearTextCredential, CmHardlockNumberContainerMapping mapping)
        {
            return new CmHardlockNumberContainerMappingMessage { Credential = clearTextCredential, Mapping = mapping };
        }
    }
}
