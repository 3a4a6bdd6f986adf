/*
 * Decides whether the CodeMeter runtime is needed, based on the protection interface of the
 * licences. It is not required when no hardlock from the control center service carries a
 * CodeMeter licence. It is required when an active licence uses CodeMeter, and optional when
 * CodeMeter licences exist but none is active.
 */
using System.Linq;
using Cyviza.Common.Installation.ControlCenterService;
using Cyviza.Common.Installation.Licencing;

namespace Cyviza.Common.Installation.Prerequisites.ApplicabilityChecks
{
    public class CodeMeterRuntimeApplicabilityChecker : IApplicabilityChecker
    {
        public CodeMeterRuntimeApplicabilityChecker(ILicenceDataManager licenceDataManager, IControlCenterService controlCenterService)
        {
            _licenceDataManager    = licenceDataManager;
            _controlCenterService = controlCenterService;
        }

        public ComponentApplicability GetApplicability()
        {
            // Reading LicenceProtectionInterface may infer the interface and store it on each
            // licence it touches.
            if(_controlCenterService.GetAvailableHardlockDatas().Any(hl => hl.ProductLicenceInfos.Any(pli => pli.LicenceProtectionInterface == LicenceProtectionInterface.CodeMeter)) == false)
                return new ComponentApplicability()
                {
                    Requirement = ComponentRequirement.NotRequired,
                    Reason      = Properties.Resources.ComponentOnlyRequiredForCodeMeter
                };

            // Active licences come from the licence data manager, which is a different source from
            // the check above.
            if(_licenceDataManager.GetActiveLicences().Any(al => al.LicenceProtectionInterface == LicenceProtectionInterface.CodeMeter))
                return new ComponentApplicability()
                {
                    Requirement = ComponentRequirement.Required,
                    Reason      = Properties.Resources.ComponentOnlyRequiredForCodeMeter
                };

            // All three results carry the same reason text.
            return new ComponentApplicability()
            {
                Requirement = ComponentRequirement.Optional,
                Reason      = Properties.Resources.ComponentOnlyRequiredForCodeMeter
            };
        }

        private ILicenceDataManager   _licenceDataManager;
        private IControlCenterService _controlCenterService;
    }
}
