using System;
using System.IO;
using System.Linq;
using Autofac;
using Cyviza.Common.Installation;
using Cyviza.Common.Installation.Licencing;
using Cyviza.Common.Installation.Updating;
using Microsoft.Deployment.WindowsInstaller;
using Xunit;

namespace Cyviza.Tests
{
    /// <summary> Cached, installed and remote products sorted into categories, and licence eligibility. </summary>
    [Collection("Library")]
    public class InstallationStateTests
    {
        private readonly LibraryFixture _library;

        public InstallationStateTests(LibraryFixture library)
        {
            _library = library;
            // The fixture, and with it the repository, install root and installed products, is
            // shared by every class in the Library collection, so each test starts by emptying it.
            _library.Reset();
        }

        /// <summary>
        /// Sorting the product codes lets the assertions compare sets whatever order the state
        /// returns them in.
        /// </summary>
        private static CyvizaProductCode[] codes(System.Collections.Generic.IEnumerable<CyvizaMsiProductInfo> products)
        {
            return products.Select(p => p.CyvizaProductCode).OrderBy(c => c).ToArray();
        }

        [Fact]
        public void SortsCachedInstalledAndRemoteProductsIntoCategories()
        {
            // WERT 1.0.0 is installed from a throw-away folder, so it is installed but not cached,
            // while WERTWASS 1.0.0 is only cached in the repository.
            Installer.InstallProduct(TestData.Msi(TestData.NewFolder(), CyvizaProductCode.WERT, "1.0.0"), string.Empty);
            TestData.Msi(InstallerConsts.SetupsRepositoryPath, CyvizaProductCode.WERTWASS, "1.0.0");
            var remote = TestData.NewFolder();
            // The shared folder offers 2.0.0 of both products, and only WERT's package carries a
            // critical update revision (3).
            TestData.Msi(Path.Combine(remote, "Setups"), CyvizaProductCode.WERT, "2.0.0", criticalRevision: 3);
            TestData.Msi(Path.Combine(remote, "Setups"), CyvizaProductCode.WERTWASS, "2.0.0");

            using (var container = _library.Container(ItemSource.SharedFolder, remote))
            {
                var state = container.Resolve<SystemInstallationStateLoader>().Load();

                var wert = new[] { CyvizaProductCode.WERT };
                var wertwass = new[] { CyvizaProductCode.WERTWASS };
                // Expected: WERT is the only installed product and has a newer remote version, so
                // it alone is the remote update (2.0.0) and critical update, with state
                // RemoteUpdateAvailable. WERTWASS is cached and remote but not installed, so its
                // state is NotInstalled.
                Assert.Equal(wertwass, codes(state.ByCategory.Cached));
                Assert.Equal(wert, codes(state.ByCategory.Installed));
                Assert.Equal(new[] { CyvizaProductCode.WERT, CyvizaProductCode.WERTWASS }, codes(state.ByCategory.Remote));
                Assert.Equal(wertwass, codes(state.ByCategory.CachedNotInstalled));
                Assert.Equal(wertwass, codes(state.ByCategory.RemoteNotInstalled));
                Assert.Equal(wert, codes(state.ByCategory.CachedUpToDate));
                Assert.Equal(new Version(2, 0, 0), state.ByCategory.RemoteUpdates.Single().Version);
                Assert.Equal(wert, codes(state.ByCategory.RemoteCriticalUpdates));
                Assert.Equal(ProductInstallationState.RemoteUpdateAvailable, state.ByProduct(CyvizaProductCode.WERT).ProductInstallationState);
                Assert.Equal(ProductInstallationState.NotInstalled, state.ByProduct(CyvizaProductCode.WERTWASS).ProductInstallationState);
            }
        }

        [Fact]
        public void LicenceEligibilityComesFromTheProductTheLocalAndTheRemoteLicences()
        {
            // Both licences belong to hardlock 1234/5 and were created before the build date used
            // below. WERT's licence lies only in the local licence repository, and WERTWASS's only
            // in the shared folder's Lizenzdaten folder.
            TestData.LicenceZip(InstallerConsts.LicenceDataRepositoryPath, TestData.Licence(1234, 5, CyvizaProductCode.WERT, new DateTime(2026, 5, 1)));
            var remote = TestData.NewFolder();
            TestData.LicenceZip(Path.Combine(remote, "Lizenzdaten"), TestData.Licence(1234, 5, CyvizaProductCode.WERTWASS, new DateTime(2026, 5, 1)));

            using (var container = _library.Container(ItemSource.SharedFolder, remote))
            {
                // Reload makes the manager read the licence zips that were just written before
                // eligibility is asked for.
                container.Resolve<ILicenceDataManager>().Reload();
                var determinator = container.Resolve<CyvizaMsiUpdateDeterminator>();
                Func<CyvizaProductCode, LicenceEligibility> eligibility = code =>
                    determinator.GetLicenceEligibility(new CyvizaMsiProductInfo { CyvizaProductCode = code, CyvizaBuildDate = new DateTime(2026, 6, 1) });

                // ControlCenter is eligible with no licence at all. WERT has a local licence that
                // is not active, so an active licence change is required. WERTWASS's licence
                // exists only at the update source, so a licence update is required. SUMLIN has no
                // licence anywhere.
                Assert.Equal(LicenceEligibility.Eligible, eligibility(CyvizaProductCode.ControlCenter));
                Assert.Equal(LicenceEligibility.ActiveLicenceChangeRequired, eligibility(CyvizaProductCode.WERT));
                Assert.Equal(LicenceEligibility.LicenceUpdateRequired, eligibility(CyvizaProductCode.WERTWASS));
                Assert.Equal(LicenceEligibility.NoEligibleLicenceAvailable, eligibility(CyvizaProductCode.SUMLIN));
            }
        }
    }
}
