/*
 * Decides which available installers are updates of installed products and whether a licence
 * permits installing them. GetUpdates pairs each candidate with the installed product that has the
 * same product code and filters the pairs through IsUpdate. GetLicenceEligibility tries four
 * checks in a fixed order. First it asks whether the product needs no licence, then whether the
 * active licence allows it, then any other local licence, and last the licence data offered by the
 * updates provider.
 */
namespace Cyviza.Common.Installation.Updating
{
    using System.Collections.Generic;
    using System.Linq;

    using NLog;

    using Cyviza.Common.Installation.Licencing;

    using ProductInfo = CyvizaMsiProductInfo;

    public class CyvizaMsiUpdateDeterminator
    {
        private readonly ILicenceDataManager _licenceDataManager;

        private readonly IUpdatesProvider _updatesProvider;

        private readonly Logger _log = LogManager.GetCurrentClassLogger();

        public CyvizaMsiUpdateDeterminator(
            ILicenceDataManager licenceDataManager,
            IUpdatesProvider updatesProvider)
        {
            _licenceDataManager = licenceDataManager;
            _updatesProvider = updatesProvider;
        }

        /// <summary>
        /// Lazy iterator: nothing is compared until the result is enumerated. currentItems is
        /// searched once per candidate, taking the first item with a matching product code.
        /// Candidates with no installed counterpart are dropped, so products not yet installed
        /// never appear here.
        /// </summary>
        public IEnumerable<ProductInfo> GetUpdates(
            IEnumerable<ProductInfo> currentItems,
            IEnumerable<ProductInfo> updatingCandidates)
        {
            foreach (var updatingCandidate in updatingCandidates)
            {
                var toCheck = currentItems.FirstOrDefault(item => item.CyvizaProductCode == updatingCandidate.CyvizaProductCode);
                if (this.IsUpdate(toCheck, updatingCandidate))
                {
                    yield return updatingCandidate;
                }
            }
        }

        /// <summary>
        /// Example: installed version 2.1 and candidate 2.3 with the same product code give true.
        /// Equal versions, a lower candidate version or a null on either side give false.
        /// </summary>
        public bool IsUpdate(ProductInfo currentProduct, ProductInfo updatingCandidate)
        {
            if (updatingCandidate == null)
            {
                return false;
            }

            // must be an installed Product
            if (currentProduct == null)
            {
                return false;
            }

            // must be same Product
            if (currentProduct.CyvizaProductCode != updatingCandidate.CyvizaProductCode)
            {
                return false;
            }

            // must be a newer version
            if (currentProduct.Version < updatingCandidate.Version)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The first matching check wins. Eligible needs nothing further.
        /// ActiveLicenceChangeRequired means another local licence would allow installing, and
        /// LicenceUpdateRequired means only the provider's licence data would.
        /// </summary>
        public LicenceEligibility GetLicenceEligibility(ProductInfo installationCandidate)
        {
            var productConsts = ProductConstsDictionary.Get(installationCandidate.CyvizaProductCode);

            if (productConsts.LicenceRequirement == LicenceRequirement.Unlicenced)
            {
                return LicenceEligibility.Eligible;
            }

            if (this.isActiveLicenceEligible(installationCandidate))
            {
                return LicenceEligibility.Eligible;
            }

            if (this.hasLocalEligibleLicence(installationCandidate))
            {
                return LicenceEligibility.ActiveLicenceChangeRequired;
            }

            if (this.hasRemoteEligibleLicence(installationCandidate))
            {
                return LicenceEligibility.LicenceUpdateRequired;
            }

            return LicenceEligibility.NoEligibleLicenceAvailable;
        }

        private bool isActiveLicenceEligible(ProductInfo installationCandidate)
        {
            var activeLicence = _licenceDataManager
                .GetActiveLicence(installationCandidate.CyvizaProductCode);
            if (activeLicence == null)
            {
                return false;
            }

            // Every licence check here defers to LicenceExpirationChecker with the candidate's
            // build date and the licence's two expiration dates.
            return LicenceExpirationChecker.CanInstallProduct(
                installationCandidate.CyvizaBuildDate,
                activeLicence.WVExpirationDate,
                activeLicence.LicenceExpirationDate);
        }

        private bool hasLocalEligibleLicence(ProductInfo installationCandidate)
        {
            if (_licenceDataManager.GetLicenceInfosForInstalledProduct(installationCandidate.CyvizaProductCode).Any(
                localLicence => LicenceExpirationChecker.CanInstallProduct(
                    installationCandidate.CyvizaBuildDate,
                    localLicence.WVExpirationDate,
                    localLicence.LicenceExpirationDate)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// For each hardlock data set that lists the product, only the first licence entry with
        /// that product code is tested. With the folder-based provider, GetHardlockDatas may
        /// trigger a Reload, which throws when the folder holds nothing usable.
        /// </summary>
        private bool hasRemoteEligibleLicence(ProductInfo installationCandidate)
        {
            if (_updatesProvider.GetHardlockDatas()
                .Where(hld => hld.ProductLicenceInfos.Any(p => p.CyvizaProductCode == installationCandidate.CyvizaProductCode))
                .Select(hld => hld.ProductLicenceInfos.First(p => p.CyvizaProductCode == installationCandidate.CyvizaProductCode))
                .Any(
                    remoteLicence => LicenceExpirationChecker.CanInstallProduct(
                        installationCandidate.CyvizaBuildDate,
                        remoteLicence.WVExpirationDate,
                        remoteLicence.LicenceExpirationDate)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True only when the new revision is strictly greater, and both arguments must be
        /// non-null. Example: installed revision 3 against update revision 4 is critical, while
        /// revision 3 against 3 is not.
        /// </summary>
        public bool IsCriticalUpdate(ProductInfo installedProduct, ProductInfo updatingProduct)
        {
            return updatingProduct.CyvizaCriticalUpdateRevision > installedProduct.CyvizaCriticalUpdateRevision;
        }
    }
}
