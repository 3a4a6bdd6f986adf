namespace Cyviza.Common.Installation.Licencing.LegacyHardlock
{
    using NLog;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using Cyviza.Common.Installation.Updating;
    using Cyviza.Common.Installation.WindowsInstaller;

    /// <summary>
    /// Represents a legacy Hardlock licence data manager.
    /// </summary>
    public class LegacyHardlockLicenceDataManager : ILicenceDataManager, IReloadable
    {
        #region Member Variables

        /// <summary>
        /// The local Hardlock datas
        /// </summary>
        private readonly IHardlockDatasProvider _localHardlockDatasProvider;

        /// <summary>
        /// The licence activator
        /// </summary>
        private readonly ILicenceActivator _licenceActivator;

        /// <summary>
        /// The local licence files seen before
        /// </summary>
        private readonly Func<LicenceFilesSeenBeforeDictionaryV1> _licenceFilesSeenBeforeFactory;
        /// <summary>
        /// Null until Reload runs. GetActiveLicence and both GetCurrentLicenceState overloads read
        /// it, so Reload must come first. Each Reload replaces it with a fresh instance from the
        /// factory.
        /// </summary>
        private LicenceFilesSeenBeforeDictionaryV1 _licenceFilesSeenBefore;

        /// <summary>
        /// The file to hash function
        /// </summary>
        private readonly Func<string, string> _fileToHashFunction;

        /// <summary>
        /// The updates provider
        /// </summary>
        private readonly IUpdatesProvider _updatesProvider;

        /// <summary>
        /// The product licence info update determinator
        /// </summary>
        private readonly ProductLicenceInfoUpdateDeterminator _updateDeterminator;

        #endregion Member Variables

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="LegacyHardlockLicenceDataManager"/> class.
        /// </summary>
        /// <param name="licenceDatasProviderFactory">The local hardlock data provider.</param>
        /// <param name="licenceActivator">The licence activator.</param>
        public LegacyHardlockLicenceDataManager(
            Func<ItemSource, IHardlockDatasProvider> licenceDatasProviderFactory,
            ILicenceActivator licenceActivator,
            Func<LicenceFilesSeenBeforeDictionaryV1> licenceFilesSeenBeforeFactory,
            Func<string, string> fileToHashFunction,
            IUpdatesProvider updatesProvider,
            ProductLicenceInfoUpdateDeterminator updateDeterminator,
            Func<ProductCollectionType, ICyvizaMsiProductInfosProvider> productCollections)
        {
            // Bound once to the cache source. All later local reads, including the availability
            // check in GetCurrentLicenceState, go through this provider.
            _localHardlockDatasProvider = licenceDatasProviderFactory(ItemSource.Cache);
            _licenceActivator = licenceActivator;
            _licenceFilesSeenBeforeFactory = licenceFilesSeenBeforeFactory;
            _fileToHashFunction = fileToHashFunction;
            _updatesProvider = updatesProvider;
            _updateDeterminator = updateDeterminator;

            _log = LogManager.GetCurrentClassLogger();
            _localHardlockDatas = new List<HardlockData>();

            // Resolved once. Its GetProducts is queried again on every licence-info state check.
            _installedProducts = productCollections(ProductCollectionType.Installed);
        }

        #endregion Construction

        #region Logger

        // Logger instance
        private readonly Logger _log;

        #endregion Logger

        #region Member Variables

        /// <summary>
        /// Last read local Hardlock datas
        /// </summary>
        private readonly List<HardlockData> _localHardlockDatas;

        /// <summary>
        /// Represents all installed products
        /// </summary>
        private readonly ICyvizaMsiProductInfosProvider _installedProducts;

        #endregion Member Variables

        #region ILicenceDataManager Members

        /// <summary>
        /// Order: snapshot refreshed, list cleared, then refilled. Between Clear and AddRange the
        /// list is empty, so a concurrent reader sees no hardlock data.
        /// </summary>
        public void Reload()
        {
            _log.Debug("Reloading licence data");

            _licenceFilesSeenBefore = _licenceFilesSeenBeforeFactory();

            // Clearing first keeps repeated reloads from piling up duplicates, which would make
            // the Single lookup in GetHardlockData throw.
            _localHardlockDatas.Clear();

            var localLicenceDatas = _localHardlockDatasProvider.GetHardlockDatas();
            // Count() enumerates the provider result once here, and Parallel.ForEach enumerates it
            // again.
            _log.Debug("Adding local licence data files ({0} total)", localLicenceDatas.Count());
            var hlDatas = new ConcurrentBag<HardlockData>();
            Parallel.ForEach(localLicenceDatas, localLicenceData =>
            {
                _log.Trace(
                    "Adding licence file {0} (HL {1} (created {2}))",
                    localLicenceData.HardlockSourceFile,
                    localLicenceData.HardlockNumber,
                    localLicenceData.HardlockFileCreated);
                hlDatas.Add(localLicenceData);
            });
            // A ConcurrentBag has no order, so the list order need not follow the provider order.
            _localHardlockDatas.AddRange(hlDatas);
        }

        /// <summary>
        /// Activates all licences available for the specified <see cref="HardlockNumber"/>.
        /// </summary>
        /// <param name="hardlockToActivate">The hardlock to activate.</param>
        public void ActivateAllLicences(HardlockNumber hardlockToActivate)
        {
            _log.Debug("Activating all licences available for hardlock {0}", hardlockToActivate);
            // Exceptions from the parallel activations arrive wrapped in an AggregateException.
            activateAllLicencesParallel(hardlockToActivate);
        }
        private void activateAllLicencesParallel(HardlockNumber hardlockToActivate)
        {
            // Each product is activated concurrently through the same activator. GetHardlockData
            // throws before any activation if the hardlock is missing or listed twice.
            Parallel.ForEach(
                GetHardlockData(hardlockToActivate).ProductLicenceInfos,
                pli => ActivateLicence(hardlockToActivate, pli.CyvizaProductCode));
        }

        /// <exclude />
        private void activateAllLicencesSequential(HardlockNumber hardlockToActivate)
        {
            // Loop over all available product licences
            foreach (var pli in GetHardlockData(hardlockToActivate).ProductLicenceInfos)
            {
                // Runs in list order and stops at the first exception, unlike the parallel
                // variant.
                ActivateLicence(hardlockToActivate, pli.CyvizaProductCode);
            }
        }

        /// <summary>
        /// Activates the Hardlock licence for the specified <see cref="CyvizaProductCode" />.
        /// </summary>
        /// <param name="hardlockToActivate">The hardlock to activate.</param>
        /// <param name="productCode">The product code for which the licence should be activated.</param>
        public void ActivateLicence(HardlockNumber hardlockToActivate, CyvizaProductCode productCode)
        {
            _log.Debug("Activating hardlock {0} for product {1}", hardlockToActivate, productCode);

            // Single throws InvalidOperationException when no loaded entry, or more than one, has
            // this hardlock number.
            var hlData = GetHardlockData(hardlockToActivate);

            // Activate selected hardlock
            _licenceActivator.ActivateLicence(hlData, productCode);
        }

        /// <summary>
        /// Deactivates the Hardlock licence for the specified <see cref="CyvizaProductCode" />.
        /// </summary>
        /// <param name="productCode">The product code.</param>
        public void DeactivateLicence(CyvizaProductCode productCode)
        {
            _log.Debug($"Deactivating licence for product {productCode}");
            _licenceActivator.DeactivateLicence(productCode);
        }

        /// <summary>
        /// Gets the active Hardlock licence.
        /// </summary>
        /// <param name="productCode">The product code.</param>
        /// <returns></returns>
        public ProductLicenceInfo GetActiveLicence(CyvizaProductCode productCode)
        {
            // Build local licence file path
            var localLicenceFilePath = buildLicenceFilePath(productCode, LicenceProtectionInterface.Sentinel);

            _log.Trace("Active Sentinel licence file path for product {0} should be {1}", productCode, localLicenceFilePath);

            // The Sentinel file is looked for first. The CodeMeter file is only considered when it
            // is missing, so if both exist the Sentinel file decides.
            if(!File.Exists(localLicenceFilePath))
            {
                _log.Trace("File {0} doesn't exist --> checking CodeMeter", localLicenceFilePath);
                localLicenceFilePath = buildLicenceFilePath(productCode, LicenceProtectionInterface.CodeMeter);
                if(!File.Exists(localLicenceFilePath))
                {
                    _log.Trace("CodeMeter file {0} doesn't exist either --> no licence active", localLicenceFilePath);
                    return null;
                }
            }

            // Determine its hash
            var localFileHash = _fileToHashFunction(localLicenceFilePath);

            // Verify the local licence file wasn't compromised
            if(_licenceFilesSeenBefore.ContainsKey(localFileHash))
            {
                _log.Trace("File {0} (hash {1}) is known, returning licence info", localLicenceFilePath, localFileHash);
                // Only files whose hash was seen before yield a licence info. An unrecognised file
                // returns null, just like a missing one.
                return _licenceFilesSeenBefore[localFileHash];
            }

            _log.Trace("File {0} (hash {1}) is unknown --> Unknown licence active.", localLicenceFilePath, localFileHash);

            return null;
        }

        /// <summary>
        /// Gets all active series + expert Hardlock licences by querying the licence files.
        /// </summary>
        /// <returns>
        /// All <see cref="ProductLicenceInfo"/>s that where found to be active.
        /// </returns>
        public IEnumerable<ProductLicenceInfo> GetActiveLicences()
        {
            // Results come from a ConcurrentBag in no particular order. Products without an active
            // licence are left out rather than returned as null.
            return getActiveLicencesParallel();
        }
        private IEnumerable<ProductLicenceInfo> getActiveLicencesParallel()
        {
            var activeLicences = new ConcurrentBag<ProductLicenceInfo>();
            var productConsts = ProductConstsDictionary.GetAll();
            Parallel.ForEach(productConsts, productConst =>
            {
                var actLicence = GetActiveLicence(productConst.CyvizaProductCode);
                if (null != actLicence)
                {
                    activeLicences.Add(actLicence);
                }
            });
            return activeLicences;
        }

        /// <exclude />
        private IEnumerable<ProductLicenceInfo> getActiveLicencesSequential()
        {
            // Here the order follows ProductConstsDictionary.GetAll.
            var licenceInfos = new List<ProductLicenceInfo>();

            var productConsts = ProductConstsDictionary.GetAll();
            foreach (var productConst in productConsts)
            {
                var actLicence = GetActiveLicence(productConst.CyvizaProductCode);
                if (null != actLicence)
                {
                    licenceInfos.Add(actLicence);
                }
            }
            return licenceInfos;
        }

        private string buildLicenceFilePath(CyvizaProductCode productCode, LicenceProtectionInterface protectionInterface)
        {
            var productInstallDir = InstallerHelper.GetProductInstallDir(productCode);

            string result;
            switch (protectionInterface)
            {
                case LicenceProtectionInterface.Sentinel:
                    result = Path.Combine(productInstallDir, ProductConstsDictionary.Get(productCode).LegacyLicenceFileName);
                    break;
                case LicenceProtectionInterface.CodeMeter:
                    result = Path.Combine(productInstallDir, ProductConstsDictionary.Get(productCode).CodeMeterLicenceFileName);
                    break;
                default:
                    // Any interface other than the two handled throws a bare Exception.
                    throw new Exception();
            }

            return result;
        }

        /// <summary>
        /// Gets the current licence state for the specified <see cref="CyvizaProductCode" />.
        /// </summary>
        /// <param name="productCode">The product code.</param>
        /// <returns>
        /// <para>A <see cref="LicenceState" /> representing the current licence state.</para>
        /// <para>Returns <see cref="LicenceState.Undefined"/> if the current state couldn't be determined.</para>
        /// </returns>
        public LicenceState GetCurrentLicenceState(CyvizaProductCode productCode)
        {
            // Flags accumulate with |=. Any flag added before the hash lookup ends the method at
            // the early return below.
            var licenceState = LicenceState.Undefined;

            _log.Trace("Determining current licence state for product {0}", productCode);

            // Verify any licence for the specified product code is available
            var datas = _localHardlockDatasProvider.GetHardlockDatas();
            // Asks the provider at call time, not the list filled by Reload, so a change there is
            // reflected without reloading.
            var any = datas.Any(hardlockData => hardlockData.ProductLicenceInfos.Any(pli => pli.CyvizaProductCode == productCode));

            // If no licence for the specified product code is available, flag it
            if (!any)
            {
                // No return here. The active-file check still runs and adds NoneActive or
                // UnknownActive, e.g. NoLicencesAvailable | NoneActive when nothing exists.
                licenceState |= LicenceState.NoLicencesAvailable;
            }

            // Build local licence file path
            var localLicenceFilePath = buildLicenceFilePath(productCode, LicenceProtectionInterface.Sentinel);

            if(!File.Exists(localLicenceFilePath))
            {
                _log.Trace("Sentinel licence file {0} doesn't exist, checking for CodeMeter", localLicenceFilePath);

                localLicenceFilePath = buildLicenceFilePath(productCode, LicenceProtectionInterface.CodeMeter);
                if(!File.Exists(localLicenceFilePath))
                {
                    _log.Trace("CodeMeter licence file {0} doesn't exist either, licence state is {1}", localLicenceFilePath, LicenceState.NoneActive);

                    licenceState |= LicenceState.NoneActive;
                    return licenceState;
                }
            }

            // Determine its hash
            var localFileHash = _fileToHashFunction(localLicenceFilePath);

            // Verify the local licence file wasn't compromised
            if(!_licenceFilesSeenBefore.ContainsKey(localFileHash))
            {
                _log.Trace("Licence file {0} (hash {1}) is unknown, licence state is {2}", localLicenceFilePath, localFileHash, LicenceState.UnknownActive);

                licenceState |= LicenceState.UnknownActive;
            }

            // Returns whenever any flag is set. The indexer below is reached only for a known
            // hash, since an unknown one always sets UnknownActive.
            if(licenceState != LicenceState.Undefined)
            {
                return licenceState;
            }

            var localLicenceInfo = _licenceFilesSeenBefore[localFileHash];
            _log.Trace("Licence file {0} identified (Hardlock {1}, created {2})", localLicenceFilePath, localLicenceInfo.HardlockNumber, localLicenceInfo.LicenceFileCreated);

            // Delegates to the overload that adds expiry, build-date and remote-update flags.
            return GetCurrentLicenceState(localLicenceInfo);
        }

        /// <summary>
        /// Gets the current licence state for the specified <see cref="ProductLicenceInfo" />.
        /// </summary>
        /// <returns>
        /// <para>A <see cref="LicenceState" /> representing the current licence state.</para>
        /// <para>Returns <see cref="LicenceState.Undefined" /> if the current state couldn't be determined.</para>
        /// </returns>
        public LicenceState GetCurrentLicenceState(ProductLicenceInfo licenceInfo)
        {
            var licenceState = LicenceState.Undefined;

            // Check if installed product's build date is valid according to the licence file
            var installedProductInfo = 
                _installedProducts.GetProducts()
                    .FirstOrDefault(info => info.CyvizaProductCode == licenceInfo.CyvizaProductCode);
            // Outdated can only be set for an installed product. Without installed info the
            // build-date check is skipped.
            if (installedProductInfo != null
                && !LicenceExpirationChecker.CanInstallProduct(
                    installedProductInfo.CyvizaBuildDate,
                    licenceInfo.WVExpirationDate,
                    licenceInfo.LicenceExpirationDate))
            {
                licenceState |= LicenceState.Outdated;
            }

            // Check licence is expired
            if (!LicenceExpirationChecker.CanRunProduct(licenceInfo.LicenceExpirationDate))
            {
                licenceState |= LicenceState.Expired;
            }

            _log.Trace("Checking for remote available licence data updates.");

            // Connects on first use. Exceptions from Connect or the remote query are not caught
            // here and reach the caller.
            if (!_updatesProvider.IsConnected)
            {
                _updatesProvider.Connect();
            }

            // Get the available remote Hardlock datas
            var remoteAvailableLicenceDatas = _updatesProvider.GetHardlockDatas();

            _log.Trace("{0} total remote licence datas found", remoteAvailableLicenceDatas.Count());

            // Find a remote Hardlock data for the same Hardlock the current licence
            // is issued for
            var remoteLicenceData = remoteAvailableLicenceDatas.FirstOrDefault(hlData => licenceInfo.HardlockNumber.Equals(hlData.HardlockNumber));

            // If no remote licence data is available for a Hardlock we already 
            // have (we are already known to that Hardlock), we might be up to date.
            // This can result from a quitted maintenance contract or a Hardlock 
            // redistribution
            if (null == remoteLicenceData)
            {
                _log.Trace("No remote licence data available for hardlock {0}, licence state is considered up to date (this can result from a quitted maintenance contract or a hardlock redistribution)", licenceInfo.HardlockNumber);
                // Returning here keeps any Outdated or Expired flag already set, combined with
                // UpToDate.
                licenceState |= LicenceState.UpToDate;
                return licenceState;
            }

            _log.Trace("Remote licence data found for hardlock {0} (remote date {1})", remoteLicenceData.HardlockNumber, remoteLicenceData.HardlockFileCreated);

            // Find the specified product licence in the remote licence data
            var remoteProductLicenceInfo = remoteLicenceData.ProductLicenceInfos.FirstOrDefault(item => item.CyvizaProductCode == licenceInfo.CyvizaProductCode);

            // If no remote product licence is available for a Hardlock we already 
            // have (we are already known to that Hardlock), we might be up to date.
            // This can result from a selectively quitted maintenance contract or a
            // partial Hardlock redistribution.
            if (null == remoteProductLicenceInfo)
            {
                _log.Trace($"No licence for product {licenceInfo.CyvizaProductCode} found in remote licence data for hardlock {licenceInfo.HardlockNumber}, licence state is considered up to date " +
                           "(this can result from a selectively quitted maintenance contract or a partial hardlock redistribution)");
                // No return here, unlike the missing-hardlock case. IsUpdate is still called, with
                // a null remote info.
                licenceState |= LicenceState.UpToDate;
            }

            if (_updateDeterminator.IsUpdate(licenceInfo, remoteProductLicenceInfo))
            {
                // Licence update available
                _log.Trace("Remote licence file (created {0}) is newer than the current one (created {1}), licence state is outdated.", remoteProductLicenceInfo.LicenceFileCreated, licenceInfo.LicenceFileCreated);
                licenceState |= LicenceState.UpdateAvailable;
            }
            else
            {
                // Licence is up to date
                _log.Trace("Remote licence file (created {0}) is not newer than the current one (created {1}), licence state is up to date", remoteProductLicenceInfo?.LicenceFileCreated, licenceInfo.LicenceFileCreated);
                // UpToDate may already be set from the branch above. Adding it again with |=
                // changes nothing.
                licenceState |= LicenceState.UpToDate;
            }

            return licenceState;
        }

        /// <summary>
        /// Gets all <see cref="ProductLicenceInfo"/> for the specified <see cref="CyvizaProductCode"/>.
        /// </summary>
        /// <param name="productCode">The product code.</param>
        /// <returns>
        /// All <see cref="ProductLicenceInfo"/> for the specified <see cref="CyvizaProductCode"/>.
        /// </returns>
        public IEnumerable<ProductLicenceInfo> GetLicenceInfosForInstalledProduct(CyvizaProductCode productCode)
        {
            return getlicenceInfosForInstalledProductsParallel(productCode);
        }
        private IEnumerable<ProductLicenceInfo> getlicenceInfosForInstalledProductsParallel(CyvizaProductCode productCode)
        {
            _log.Trace("Collecting local available licences for product {0}", productCode);

            var plisFound = new ConcurrentBag<ProductLicenceInfo>();
            // Reads the list filled by Reload without a lock. Results are collected in no
            // particular order.
            Parallel.ForEach(_localHardlockDatas, hlData =>
            {
                var plis = hlData.ProductLicenceInfos.Where(p => p.CyvizaProductCode == productCode);
                // plis is lazy: Count() enumerates it once and the foreach enumerates it again.
                if (plis.Count() == 0)
                {
                    _log.Trace("Licence data of hardlock {0} doesn't contain a licence for product {1}, skipping", hlData.HardlockNumber, productCode);
                    return;
                }

                _log.Trace("Licence for product {0} found for hardlock {1}, yielding", productCode, hlData.HardlockNumber);
                foreach (var pli in plis)
                {
                    plisFound.Add(pli);
                }
            });
            return plisFound;
        }

        /// <exclude />
        private IEnumerable<ProductLicenceInfo> getlicenceInfosForInstalledProductsSequential(CyvizaProductCode productCode)
        {
            _log.Trace("Collecting local available licences for product {0}", productCode);

            var plisFound = new List<ProductLicenceInfo>();
            foreach (var hlData in _localHardlockDatas)
            {
                var plis = hlData.ProductLicenceInfos.Where(p => p.CyvizaProductCode == productCode);
                if(plis.Count() == 0)
                {
                    _log.Trace("Licence data of hardlock {0} doesn't contain a licence for product {1}, skipping", hlData.HardlockNumber, productCode);
                    continue;
                }

                _log.Trace("Licence for product {0} found for hardlock {1}, yielding", productCode, hlData.HardlockNumber);
                foreach (var pli in plis)
                {
                    plisFound.Add(pli);
                }
            }
            return plisFound;
        }

        /// <summary>
        /// Gets the hardlock data for the specified hardlock.
        /// </summary>
        /// <param name="hardlockNumber">The Hardlock number.</param>
        /// <returns>The <see cref="HardlockData" /> of the specified hardlock.</returns>
        public HardlockData GetHardlockData(HardlockNumber hardlockNumber)
        {
            // Throws when the hardlock is absent or appears more than once in the loaded data.
            var resultHardlockData = _localHardlockDatas.Single(hlData => hlData.HardlockNumber.Equals(hardlockNumber));
            return resultHardlockData;
        }

        /// <summary>
        /// Gets all local available Hardlock licence data.
        /// </summary>
        /// <returns>A collection of <see cref="HardlockData" />.</returns>
        public IEnumerable<HardlockData> GetHardlockDatas()
        {
            // Returns the internal list itself, so its contents change on the next Reload.
            return _localHardlockDatas;
        }

        #endregion ILicenceDataManager Members
    }
}
