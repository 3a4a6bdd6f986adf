/*
 * Decides whether the 64-bit Access 2010 database engine prerequisite must be installed. The
 * checks run in order and the first that applies wins. A 32-bit OS makes it not applicable, and
 * having no licence for a product that needs the engine makes it not required. An already
 * installed 64-bit OLE DB provider also makes it not required; otherwise it is required.
 */
using System;
using Cyviza.Common.Installation.Licencing;

namespace Cyviza.Common.Installation.Prerequisites.ApplicabilityChecks
{
    public class Access2010DatabaseEnginex64ApplicabilityChecker : IApplicabilityChecker
    {
        public Access2010DatabaseEnginex64ApplicabilityChecker(ILicenceDataManager licenceDataManager)
        {
            _licenceDataManager = licenceDataManager;
        }

        public ComponentApplicability GetApplicability()
        {
            if(Environment.Is64BitOperatingSystem == false)
                return new ComponentApplicability()
                {
                    Requirement = ComponentRequirement.NotApplicable,
                    Reason = Properties.Resources.ComponentNotRequiredOn32BitOS
                };

            if(isAnyAffectedProductLicenced() == false)
                return new ComponentApplicability()
                {
                    Requirement = ComponentRequirement.NotRequired,
                    Reason = Properties.Resources.NoProductLicencedRequiringComponent
                };

            if(InstallerHelper.Is64BitOleDbProviderInstalled())
                return new ComponentApplicability()
                {
                    Requirement = ComponentRequirement.NotRequired,
                    Reason = Properties.Resources.OleDbProviderx64IsInstalled
                };

            return new ComponentApplicability()
            {
                Requirement = ComponentRequirement.Required,
                Reason = Properties.Resources.OleDbProviderx64NotInstalled
            };
        }

        /// <summary>
        /// Returns true at the first product whose licence state lacks the NoLicencesAvailable
        /// flag. With no affected products it returns false.
        /// </summary>
        private bool isAnyAffectedProductLicenced()
        {
            var affectedProducts = InstallerHelper.GetProductsRequiring64BitDatabaseEngine();
            foreach(var product in affectedProducts)
            {
                // The licence data manager is asked once per product until a licensed one is
                // found.
                LicenceState licenceState = _licenceDataManager.GetCurrentLicenceState(product);

                if(licenceState.HasFlag(LicenceState.NoLicencesAvailable) == false)
                    return true;
            }

            return false;
        }

        private readonly ILicenceDataManager _licenceDataManager;
    }
}
