/*
 * Lists the installed products among the known product constants. For each upgrade code it asks
 * Windows Installer for the latest installation and reads the product details from that
 * installation's cached local MSI package. Results are cached per product code together with the
 * package file's last write time, so later calls re-read a package only when its timestamp
 * changes, and products no longer installed are dropped. The cache lives as long as the instance,
 * so only a reused instance benefits from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Deployment.WindowsInstaller;
using NLog;
using System.IO;

namespace Cyviza.Common.Installation.WindowsInstaller
{
    /// <summary> Provides the service to determine the currently installed Cyviza products (<see cref="CyvizaMsiProductInfo"/>) </summary>
    public class InstalledProductInfosProvider : ICyvizaMsiProductInfosProvider
    {
        public InstalledProductInfosProvider(Func<Guid, InstalledMsiProductInfoProvider> msiProductInfoProviderFactory)
        {
            _msiProductInfoFactory = msiProductInfoProviderFactory;
        }

        /// <summary> Returns the Cyviza products which are installed on the current system. Does not require
        /// any paramaters, readily provides the desired service. Uses the Windows Installer internals for
        /// this task. </summary>
        public IEnumerable<CyvizaMsiProductInfo> GetProducts()
        {
            // The cache is refreshed first, then a lazy projection over its values is returned;
            // enumerate it before the next GetProducts call, because changing a Dictionary during
            // enumeration throws InvalidOperationException.
            loadInstalledProducts();
            return _productInfoCache.Values.Select(entry => entry.Item2).AsEnumerable();
        }

        /// <summary> Gets the products sequentially. For the case that the cache logic has a bug.
        /// Use GetProducts for production purposes. </summary>
        /// <returns> The products sequential. </returns>
        private IEnumerable<CyvizaMsiProductInfo> getProductsSequential()
        {
            IEnumerable<ProductConsts> knownProductList = ProductConstsDictionary.GetAll();

            foreach (ProductConsts knownProduct in knownProductList)
            {
                CyvizaMsiProductInfo productInfo = _msiProductInfoFactory.Invoke(knownProduct.MsiUpgradeCode).GetCyvizaMsiProductInfo();
                if (productInfo != null)
                    yield return productInfo;
            }

        }

        private void loadInstalledProducts()
        {
            IEnumerable<ProductConsts> knownProductList = ProductConstsDictionary.GetAll();

            foreach (ProductConsts knownProductInfo in knownProductList)
            {
                // Asks for the newest installation sharing this upgrade code; null means nothing
                // with that code is installed.
                var installedProduct = InstallerHelper.GetLatestInstalledProduct(knownProductInfo.MsiUpgradeCode);

                // A product that is no longer installed loses its cache entry, so an uninstall
                // drops it from the next result.
                if (installedProduct == null)
                {
                    if (_productInfoCache.ContainsKey(knownProductInfo.CyvizaProductCode))
                    {
                        _productInfoCache.Remove(knownProductInfo.CyvizaProductCode);
                    }
                    continue;
                }

                // The local package's last write time serves as the cache version; an entry is
                // rebuilt only when this time differs from the stored one, so an unchanged package
                // is not reopened.
                DateTime lastWriteTime = File.GetLastWriteTime(installedProduct.LocalPackage);

                _logger.Debug("Found installed product {0} with local package time {1}", knownProductInfo.CyvizaProductCode, lastWriteTime);

                if (_productInfoCache.Keys.Any(t => t == knownProductInfo.CyvizaProductCode))
                {
                    if (_productInfoCache[knownProductInfo.CyvizaProductCode].Item1 == lastWriteTime)
                    {
                        _logger.Debug("Product {0} with local package time {1} already in cache",
                            knownProductInfo.CyvizaProductCode, lastWriteTime);
                    }
                    else
                    {
                        _logger.Debug("Product {0} with local package time {1} in cache is outdated, updating",
                            knownProductInfo.CyvizaProductCode, lastWriteTime);
                        // InstallDate is copied from the installation record because the package
                        // parser leaves it unset.
                        var msiProductInfoProvider = new MsiFileProductInfoProvider(installedProduct.LocalPackage);
                        var productInfo = msiProductInfoProvider.GetCyvizaMsiProductInfo();
                        productInfo.InstallDate = installedProduct.InstallDate;
                        // Removing before adding replaces the entry, since Add alone would throw
                        // for the existing key.
                        _productInfoCache.Remove(knownProductInfo.CyvizaProductCode);
                        _productInfoCache.Add(knownProductInfo.CyvizaProductCode, Tuple.Create(lastWriteTime, productInfo));
                    }
                }
                else
                {
                    _logger.Debug("Adding product {0} with local package time {1} to cache", knownProductInfo.CyvizaProductCode, lastWriteTime);
                    var msiProductInfoProvider = new MsiFileProductInfoProvider(installedProduct.LocalPackage);
                    var productInfo = msiProductInfoProvider.GetCyvizaMsiProductInfo();
                    productInfo.InstallDate = installedProduct.InstallDate;
                    _productInfoCache.Add(knownProductInfo.CyvizaProductCode, Tuple.Create(lastWriteTime, productInfo));

                }
            }
        }

        private readonly Func<Guid, InstalledMsiProductInfoProvider> _msiProductInfoFactory;

        private readonly Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Maps each product code to the package write time at which it was read and the info read
        /// from that package.
        /// </summary>
        private readonly Dictionary<CyvizaProductCode, Tuple<DateTime, CyvizaMsiProductInfo>> _productInfoCache =
            new Dictionary<CyvizaProductCode, Tuple<DateTime, CyvizaMsiProductInfo>>();
    }
}
