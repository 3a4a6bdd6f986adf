/*
 * Decides whether the Sentinel component is needed, following the same steps as the CodeMeter
 * check but with the Sentinel interface. It is not required when no hardlock from the control
 * center service has a Sentinel licence. It is required when an active licence uses Sentinel, and
 * optional otherwise.
 */
using System.Linq;
using Cyviza.Common.Installation.ControlCenterService;
using Cyviza.Common.Installation.Licencing;

namespace Cyviza.Common.Installation.Prerequisites.ApplicabilityChecks
{
    public class HardlockSysApplicabilityChecker : IApplicabilityChecker
    {
        public HardlockSysApplicabilityChecker(ILicenceDataManager licenceDataManager, IControlCenterService controlCenterService)
        {
            _licenceDataManager    = licenceDataManager;
            _controlCenterService = controlCenterService;
        }

        public ComponentApplicability GetApplicability()
        {
            // Licences with no stored interface and a file name without _cm.dll count as Sentinel
            // here.
            if(_controlCenterService.GetAvailableHardlockDatas().Any(hl => hl.ProductLicenceInfos.Any(pli => pli.LicenceProtectionInterface == LicenceProtectionInterface.Sentinel)) == false)
                return new ComponentApplicability()
                {
                    Requirement = ComponentRequirement.NotRequired,
                    Reason      = Properties.Resources.ComponentOnlyRequiredForSentinel
                };

            // Active licences come from the licence data manager, not from the control center
            // service queried above.
            if(_licenceDataManager.GetActiveLicences().Any(al => al.LicenceProtectionInterface == LicenceProtectionInterface.Sentinel))
                return new ComponentApplicability()
                {
                    Requirement = ComponentRequirement.Required,
                    Reason      = Properties.Resources.ComponentOnlyRequiredForSentinel
                };

            // Optional means Sentinel licences are available but none of the active ones uses
            // them.
            return new ComponentApplicability()
            {
                Requirement = ComponentRequirement.Optional,
                Reason      = Properties.Resources.ComponentOnlyRequiredForSentinel
            };
        }

        private ILicenceDataManager   _licenceDataManager;
        private IControlCenterService _controlCenterService;
    }
}
