/*
 * Requires the base components when any licence, whether installed or offered by the updates
 * provider, has a WVExpirationDate later than one month before now.
 */
using System;
using Cyviza.Common.Extensions;
using Cyviza.Common.Installation.Licencing;
using Cyviza.Common.Installation.Updating;

namespace Cyviza.Common.Installation.Prerequisites.ApplicabilityChecks
{
    public class BasiskomponentenApplicabilityChecker : IApplicabilityChecker
    {
        public BasiskomponentenApplicabilityChecker(ILicenceDataManager licenceDataManager, IUpdatesProvider updatesProvider)
        {
            _licenceDataManager = licenceDataManager;
            _updatesProvider    = updatesProvider;
        }

        public ComponentApplicability GetApplicability()
        {
            // The one-month margin keeps the components required for licences whose
            // WVExpirationDate passed less than a month ago.
            var      extendedAblaufDate = DateTime.Now.AddMonths(-1);
            // Installed hardlock data is checked first. The first qualifying licence returns at
            // once, so the updates provider is only asked when none qualifies.
            foreach(var hl in _licenceDataManager.GetHardlockDatas())
                foreach(var licence in hl.ProductLicenceInfos)
                    if(licence.WVExpirationDate.IsLaterThan(extendedAblaufDate))
                        return new ComponentApplicability()
                        {
                            Requirement = ComponentRequirement.Required
                        };

            // Hardlock data from the updates provider counts too, so a licence known only there
            // also makes the components required.
            foreach(var hl in _updatesProvider.GetHardlockDatas())
                foreach(var licence in hl.ProductLicenceInfos)
                    if(licence.WVExpirationDate.IsLaterThan(extendedAblaufDate))
                        return new ComponentApplicability()
                        {
                            Requirement = ComponentRequirement.Required
                        };

            // Only this result sets a reason; the Required results carry none.
            return new ComponentApplicability()
            {
                Requirement = ComponentRequirement.NotRequired,
                Reason      = Properties.Resources.NoEligibleLicencesAvailable
            };
        }

        private readonly ILicenceDataManager _licenceDataManager;
        private readonly IUpdatesProvider    _updatesProvider;
    }
}
