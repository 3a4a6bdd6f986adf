/*
 * Gathers cached, installed and remotely offered product infos in parallel, then compares them by
 * CyvizaProductCode and through the update determinator to fill the derived categories of a new
 * ProductInstallationStatesByCategory. Each call builds a fresh result, and nothing is kept
 * between loads.
 */
using System;
using System.Linq;
using Cyviza.Common.Installation.Updating;
using Cyviza.Common.Installation.WindowsInstaller;
using NLog;

namespace Cyviza.Common.Installation
{
    public class ProductInstallationStatesByCategoryLoader
    {
        private readonly Func<ProductCollectionType, ICyvizaMsiProductInfosProvider> _productCollectionFactory;
        private readonly IUpdatesProvider _updatesProvider;
        private readonly CyvizaMsiUpdateDeterminator _updatesDeterminator;

        private readonly Logger _log = LogManager.GetCurrentClassLogger();

        private static int instCounter;

        public ProductInstallationStatesByCategoryLoader(Func<ProductCollectionType, ICyvizaMsiProductInfosProvider> productCollectionFactory,
            IUpdatesProvider updatesProvider, CyvizaMsiUpdateDeterminator updatesDeterminator)
        {

            _productCollectionFactory = productCollectionFactory;
            _updatesProvider = updatesProvider;
            _updatesDeterminator = updatesDeterminator;

        }

        public ProductInstallationStatesByCategory LoadProductInstallationStatesByCategory()
        {
            var pis = new ProductInstallationStatesByCategory();

            _log.Debug("Reloading ProductInstallationStatesByCategory.");

            // The three lookups run concurrently and each task writes only its own list, so no
            // list is shared between threads; WaitAll blocks until all finish and rethrows any
            // failure wrapped in an AggregateException.
            var locateCachedProductsTask = System.Threading.Tasks.Task.Run(() =>
            {
                pis._Cached.AddRange(_productCollectionFactory.Invoke(ProductCollectionType.Cached).GetProducts());
            });

            var locateInstalledProductsTask = System.Threading.Tasks.Task.Run(() =>
            {
                pis._Installed.AddRange(_productCollectionFactory.Invoke(ProductCollectionType.Installed).GetProducts());
            });

            var requestUpdatesTask = System.Threading.Tasks.Task.Run(() =>
            {
                var remoteProductInfoList = _updatesProvider.GetProducts();
                pis._Remote.AddRange(remoteProductInfoList);
            });

            System.Threading.Tasks.Task.WaitAll(locateCachedProductsTask, locateInstalledProductsTask, requestUpdatesTask);

            // Derived lists are built only after WaitAll because they read all three source lists;
            // a cached product counts as not installed when no installed product has its product
            // code, and the remote loop below applies the same rule.
            pis._CachedNotInstalled.AddRange(pis._Cached.Where(localCachedProduct => !pis._Installed
                                                                                                        .Select(installedProduct => installedProduct.CyvizaProductCode)
                                                                                                        .Contains(localCachedProduct.CyvizaProductCode)));

            foreach (var remoteProduct in pis._Remote)
                if (!pis._Installed.Any(ip => ip.CyvizaProductCode == remoteProduct.CyvizaProductCode))
                    pis._RemoteNotInstalled.Add(remoteProduct);

            // An installed product is up to date when the determinator finds none of the cached
            // packages to be an update for it.
            foreach (var installedProduct in pis._Installed)
                if (!pis._Cached.Any(localProduct => _updatesDeterminator.IsUpdate(installedProduct, localProduct)))
                    pis._CachedUpToDate.Add(installedProduct);

            pis._RemoteUpdates.AddRange(_updatesDeterminator.GetUpdates(pis._Installed, pis._Remote));

            // An update is critical when the installed product's critical revision is below the
            // update's: installed 3 and remote 5 is critical, 5 and 5 is not. First throws if a
            // remote update has no installed product with its code.
            foreach (var remoteUpdate in pis._RemoteUpdates)
                if (pis._Installed.First(installedProduct => installedProduct.CyvizaProductCode == remoteUpdate.CyvizaProductCode)
                        .CyvizaCriticalUpdateRevision < remoteUpdate.CyvizaCriticalUpdateRevision)
                    pis._RemoteCriticalUpdates.Add(remoteUpdate);

            return pis;
        }
    }
}
