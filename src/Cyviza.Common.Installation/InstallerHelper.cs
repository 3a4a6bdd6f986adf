/*
 * Gathers installation lookups used across the installers: where a product is installed, facts
 * read from MSI package files and from installed products, registry settings, and file names built
 * from product and prerequisite constants. Registry reads go through Registry.GetValue with full
 * HKEY_LOCAL_MACHINE or HKEY_CLASSES_ROOT paths, and a missing key or value gives null, a default
 * port or false instead of an exception. MSI files are opened read-only, and each is closed before
 * its method returns. The class keeps no state beyond two read-only name strings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;
using Cyviza.Common.Installation.Licencing;
using Cyviza.Common.Installation.Prerequisites;

namespace Cyviza.Common.Installation
{
    public static class InstallerHelper
    {
        /// <summary> Name of the value under <see cref="InstallerConsts.RootRegistryKey"/> that moves the install root. </summary>
        public static readonly string InstallRootRegistryValueName = "InstallRoot";

        /// <summary>
        /// Registry.GetValue needs the full key path including the hive name, so the key constants
        /// are appended to this prefix.
        /// </summary>
        private static readonly string LocalMachine = "HKEY_LOCAL_MACHINE\\";

        public static string GetProductInstallDir(CyvizaProductCode productCode)
        {
            // Program Files joined with InstallRootFolderName is used only when no override is
            // set; an override of D:\Apps makes the result D:\Apps joined with the product's
            // InstallationFolderName.
            string root = GetInstallRootOverride()
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), InstallerConsts.InstallRootFolderName);

            return Path.Combine(root, ProductConstsDictionary.Get(productCode).InstallationFolderName);
        }

        /// <summary> The install root folder set in the registry, null when none is set. </summary>
        public static string GetInstallRootOverride()
        {
            var root = Registry.GetValue(LocalMachine + InstallerConsts.RootRegistryKey, InstallRootRegistryValueName, null) as string;
            // A value of only whitespace counts as unset, so GetProductInstallDir falls back to
            // Program Files.
            return string.IsNullOrWhiteSpace(root) ? null : root;
        }

        public static Version GetMsiProductVersion(string msiFile)
        {
            using (var msiDb = new Database(msiFile, DatabaseOpenMode.ReadOnly))
            {
                // Version.Parse throws when the ProductVersion property does not hold a parseable
                // version.
                return Version.Parse(GetMsiProperty(msiDb, InstallerConsts.MsiProperties.ProductVersion));
            }
        }

        public static string GetMsiProperty(Database msiDb, string propertyName)
        {
            return msiDb.ExecutePropertyQuery(propertyName);
        }

        public static bool IsCyvizaMsiFile(string msiFile)
        {
            using (var msiDb = new Database(msiFile, DatabaseOpenMode.ReadOnly))
            {
                // Only a non-empty CyvizaProductCode property marks the package as a Cyviza one; a
                // missing or empty property gives false.
                return !string.IsNullOrEmpty(GetMsiProperty(msiDb, InstallerConsts.MsiProperties.CyvizaProductCode));
            }
        }

        /// <summary> The most recently installed product with the given upgrade code, null when there is none. </summary>
        public static ProductInstallation GetLatestInstalledProduct(Guid upgradeCode)
        {
            // The upgrade code is passed in braces (format B); when several installations share
            // it, the one with the newest InstallDate wins.
            return ProductInstallation.GetRelatedProducts(upgradeCode.ToString("B"))
                .OrderByDescending(installation => installation.InstallDate)
                .FirstOrDefault();
        }

        public static int GetUsedControlCenterServicePort()
        {
            var port = Registry.GetValue(LocalMachine + InstallerConsts.ControlCenterServiceRegistryKey,
                InstallerConsts.ControlCenterServicePortRegistryValueName, null);

            // A missing key or value gives the default port; a stored value goes through
            // Convert.ToInt32, so both a DWORD and a numeric string are accepted.
            return port == null ? InstallerConsts.ControlCenterServiceDefaultPort : Convert.ToInt32(port);
        }

        /// <summary> The folder below a repository root that holds the prerequisite's installer. </summary>
        public static string GetRelativeRepositoryRoot(PrerequisiteItem prerequisiteItem)
        {
            // The Basiskomponenten installer lives in the product download folder; every other
            // prerequisite sits under the prerequisites folder inside the setups folder.
            if (prerequisiteItem == PrerequisiteItem.Basiskomponenten)
                return InstallerConsts.ProductDownloadFolderName;

            return Path.Combine(InstallerConsts.SetupsFolderName, InstallerConsts.PrerequisitesFolderName);
        }

        public static string GetMsiFileName(CyvizaProductCode productCode)
        {
            return ProductConstsDictionary.Get(productCode).MsiNameBase + ".msi";
        }

        public static string GetLegacyHardlockZipFileName(HardlockNumber hardlockNumber)
        {
            return string.Format(InstallerConsts.LegacyHardlockZipFileNameTemplate, hardlockNumber.Kundennummer, hardlockNumber.HardlockModulnummer);
        }

        public static Version GetFileVersionFromFile(string file)
        {
            var info = FileVersionInfo.GetVersionInfo(file);
            // A file without a version resource has no FileVersion and reports NotPresentVersion
            // instead of 0.0.0.0.
            if (info.FileVersion == null)
                return InstallerConsts.NotPresentVersion;

            // The numeric parts are used rather than the FileVersion string, which need not be in
            // a parseable form.
            return new Version(info.FileMajorPart, info.FileMinorPart, info.FileBuildPart, info.FilePrivatePart);
        }

        /// <summary> Whether the 64-bit Access Database Engine's OLE DB provider is registered. </summary>
        public static bool Is64BitOleDbProviderInstalled()
        {
            // An empty value name reads the key's default value, so this is true only when the
            // CLSID key exists and that default value is set.
            return Registry.GetValue(@"HKEY_CLASSES_ROOT\Microsoft.ACE.OLEDB.12.0\CLSID", string.Empty, null) != null;
        }

        /// <summary> The products that need the 64-bit Access Database Engine. </summary>
        public static IEnumerable<CyvizaProductCode> GetProductsRequiring64BitDatabaseEngine()
        {
            return new[] { CyvizaProductCode.KANAL, CyvizaProductCode.HYKAS, CyvizaProductCode.HYDRA };
        }
    }
}
