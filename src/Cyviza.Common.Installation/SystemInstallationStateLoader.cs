/*
 * Turns one categorized survey into a SystemInstallationState. It builds a ProductState for every
 * CyvizaProductCode value and fills each one from the category lists and the licence data manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using Cyviza.Common.Installation.Licencing;

namespace Cyviza.Common.Installation
{
    public class SystemInstallationStateLoader
    {
        private readonly ProductInstallationStatesByCategoryLoader _productInstallationStatesByCategoryLoader;
        private readonly ILicenceDataManager _licenceDataManager;

        public SystemInstallationStateLoader(ProductInstallationStatesByCategoryLoader productInstallationStatesByCategoryLoader,
            ILicenceDataManager licenceDataManager)
        {
            _productInstallationStatesByCategoryLoader = productInstallationStatesByCategoryLoader;
            _licenceDataManager = licenceDataManager;
        }

        public SystemInstallationState Load()
        {
            var productInstallationStatesByCategory = _productInstallationStatesByCategoryLoader
                .LoadProductInstallationStatesByCategory();

            var productStates = new Dictionary<CyvizaProductCode, ProductState>();
            // Iterating all enum values gives every code an entry, even when no source knows the
            // product, so ByProduct succeeds for any defined code; such a state keeps null infos
            // and reads NotInstalled.
            foreach (CyvizaProductCode cyvizaProductCode in Enum.GetValues(typeof(CyvizaProductCode)))
            {
                ProductState productState = createNewProductState(cyvizaProductCode, productInstallationStatesByCategory);
                productStates.Add(cyvizaProductCode, productState);
            }

            // The creation time is local time, taken after the survey and all product states have
            // been built.
            return new SystemInstallationState
            {
                ByCategory = productInstallationStatesByCategory,
                ProductStates = productStates,
                CreationTime = DateTime.Now
            };
        }

        /// <summary>
        /// Each source list is searched for the first info with this code, so any later duplicates
        /// in a list are ignored; licence infos are requested for every code, installed or not, and
        /// copied into the state's list.
        /// </summary>
        private ProductState createNewProductState(CyvizaProductCode productCode, ProductInstallationStatesByCategory byCategory)
        {
            var productState = new ProductState(productCode);

            var cachedProductInfo = byCategory.Cached.FirstOrDefault(info => info.CyvizaProductCode == productCode);
            if (cachedProductInfo != null) productState.CachedProductInfo = cachedProductInfo;

            var installedProductInfo = byCategory.Installed.FirstOrDefault(info => info.CyvizaProductCode == productCode);
            if (installedProductInfo != null) productState.InstalledProductInfo = installedProductInfo;

            var remoteProductInfo = byCategory.Remote.FirstOrDefault(info => info.CyvizaProductCode == productCode);
            if (remoteProductInfo != null) productState.RemoteProductInfo = remoteProductInfo;

            // RemoteUpdates supplies RemoteUpdatingProductInfo, which is what makes
            // ProductInstallationState report RemoteUpdateAvailable.
            var remoteUpdatingProductInfo = byCategory.RemoteUpdates.FirstOrDefault(info => info.CyvizaProductCode == productCode);
            if (remoteUpdatingProductInfo != null) productState.RemoteUpdatingProductInfo = remoteUpdatingProductInfo;

            var licenceInfosForInstalledProduct = _licenceDataManager.GetLicenceInfosForInstalledProduct(productCode);
            foreach (var productLicenceState in licenceInfosForInstalledProduct)
                productState.ProductLicenceInfos.Add(productLicenceState);

            return productState;
        }
    }
}
