/*
 * Finds which licences on the available hardlocks allow a given product build to be installed, by
 * matching product codes and checking dates with LicenceExpirationChecker.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Cyviza.Common.Installation.Licencing
{
    public class LicenceStateDeterminator
    {
        public bool CanInstallProduct(CyvizaMsiProductInfo productToCheck, IEnumerable<HardlockData> availableHardlocks)
        {
            // True when at least one hardlock holds a licence for the product that passes the date
            // check.
            return GetInstallableLicences(productToCheck, availableHardlocks).Count() > 0;
        }

        public IEnumerable<ProductLicenceInfo> GetInstallableLicences(CyvizaMsiProductInfo productToCheck, IEnumerable<HardlockData> availableHardlocks)
        {
            var productLicenceInfos = new ConcurrentBag<ProductLicenceInfo>();

            Parallel.ForEach(availableHardlocks, (hardlock) =>
            {
                // Only the first licence on each hardlock with this product code is checked. At
                // most one licence per hardlock is returned, even if a later one would pass.
                var installableProductLicence = hardlock.ProductLicenceInfos.FirstOrDefault(p => p.CyvizaProductCode == productToCheck.CyvizaProductCode);

                if(installableProductLicence == null)
                    return;

                var productBuilt      = productToCheck.CyvizaBuildDate;
                var WVEnde            = installableProductLicence.WVExpirationDate;
                var ablaufDatum       = installableProductLicence.LicenceExpirationDate;
                // An expiry date, when set, overrides the WVEnde rule; see
                // LicenceExpirationChecker.CanInstallProduct.
                var isInstallableWith = LicenceExpirationChecker.CanInstallProduct(productBuilt, WVEnde, ablaufDatum);

                if(isInstallableWith)
                    productLicenceInfos.Add(installableProductLicence);
            }); 

            // Filled by parallel workers, so the order is not specified.
            return productLicenceInfos;
        }
    }
}
