/*
 * Central naming table for the installer: file, folder, registry, task and service names, plus the
 * full paths built from them. Plain names are set by field initializers, which run before the
 * static constructor body, so the constructor can combine them into absolute paths. Those paths
 * sit under the machine-wide application data folder, the current account's desktop and the
 * Control Center install directory. Every path is computed once, on first use of the class, and is
 * read-only afterwards; MSI property names live in a nested class that initializes separately.
 */
using System;
using System.IO;


namespace Cyviza.Common.Installation
{
    public static class InstallerConsts
    {
        public static readonly Version NotPresentVersion = new Version();
        public static readonly Version MinimumVersion = new Version( 0, 0, 0, 0 );

        public static readonly string ControlCenterExeName = "CyvizaControlCenter.exe";
        /// <summary>
        /// Assigned in the static constructor from the Control Center install directory, like the
        /// other path fields here that have no initializer.
        /// </summary>
        public static readonly string ControlCenterExePath;
        public static readonly string ControlCenterUpdateWatcherExeName = "CyvizaCCInstallProgress.exe";

        public static readonly string ControlCenterAppDataFolderName = "ControlCenter";
        public static readonly string ControlCenterAppDataFolderPath;

        public static readonly string ControlCenterConfigurationFileName = "ControlCenterConfiguration.xml";
        public static readonly string ControlCenterConfigurationFilePath;

        public static readonly string InstallRootFolderName = "Cyviza";

        public static readonly string LicenceInfoFileName = "LicenceInfo.xml";

        /// <summary>
        /// Filled with string.Format; for instance, arguments A and B give hl_A_B.zip, which the
        /// search mask below also matches.
        /// </summary>
        public static readonly string LegacyHardlockZipFileNameTemplate = "hl_{0}_{1}.zip";
        public static readonly string LegacyHardlockZipFileSearchMask = "hl*.zip";

        public static readonly string RepositoryRootFolderName = "Repository";
        public static readonly string RepositoryRootPath;

        public static readonly string LicenceDataFolderName = "Lizenzdaten";
        public static readonly string LicenceDataRepositoryPath;

        public static readonly string LicenceDataArchiveFolderName = "Archiv";
        public static readonly string LicenceDataArchiveRepositoryPath;

        public static readonly string SetupsFolderName = "Setups";
        public static readonly string SetupsRepositoryPath;

        public static readonly string PrerequisitesFolderName = "Treiber"; // prerequisites are installed into the "Treiber" (= "drivers") folder
        public static readonly string PrerequisitesRepositoryPath;

        public static readonly string ProductDownloadFolderName = "Downloads";
        public static readonly string ProductDownloadRepositoryPath;

        public static readonly string LicenceFilesSeenBeforeFileNameV1 = "LicenceFilesSeenBefore.xml";
        public static readonly string LicenceFilesSeenBeforeFilePathV1;

        public static readonly string LicenceFilesSeenBeforeFileNameV2 = "LicenceFilesSeenBeforeV2.xml";
        public static readonly string LicenceFilesSeenBeforeFilePathV2;

        public static readonly string ScheduledUpdateCheckTaskName = "CyvizaUpdateCheck";

        public static readonly string ScheduledUpdateCheckerFileName = "CyvizaUpdateChecker.exe";
        public static readonly string ScheduledUpdateCheckerPath;

        public static readonly int ScheduledUpdateCheckDefaultIntervalDays = 7;

        public static readonly string LastInstallationLogFileName = "Cyviza_LastInstallationLog.txt";
        public static readonly string LastInstallationLogFilePath;

        public static readonly string RootRegistryKey = @"Software\Cyviza";

        public static readonly string LegacyLizenzInfoRegistryKey = "Cyviza LizenzInfo";

        public static readonly string LastUpdateCheckRegistryValue = "LastUpdateCheck";
        public static readonly string PING_TARGET = "update.vendor.example";
        public static readonly int PING_PORT = 443;
        public static readonly int PING_TIMEOUT = 3000;

        public static readonly string LicenceHandlerFileName = "CyvizaLicenceHandling.exe";

        public static readonly string CodeMeterCloudSubFolder = "CmCloud";
        public static readonly string CodeMeterCloudCredentialExtension = ".wbc";
        public static readonly string CodeMeterCloudCredentialFileSearchMask = "*_credentials.zip";
        public static readonly Version CodeMeterCloudMinVersion = Version.Parse( "8.20.6539.500" );

        public static readonly string ControlCenterServiceName = "CyvizaControlCenterService_v2";
        public static readonly string ControlCenterServiceRegistryKey = @"Software\Wow6432Node\Cyviza\ControlCenterService_v2";
        public static readonly string ControlCenterServicePortRegistryValueName = "Port";
        public static readonly string ControlCenterInstallProcessIdRegistryValueName = "InstallProcessId";
        public static readonly int ControlCenterServiceDefaultPort = 12050;
        public static readonly string ControlCenterServiceEndpoint = @"net.tcp://localhost:{0}/CyvizaControlCenterService_v2";
        public static readonly string ControlCenterServiceMexEndpoint = @"net.tcp://localhost:{0}/CyvizaControlCenterService_v2/mex";

        public static readonly string StartControlCenterServiceTaskName = "Cyviza_StartCCService";

        /// <summary>
        /// Runs once, before first access to any member of this class; if any call here throws,
        /// every later access raises TypeInitializationException. Each line relies on the ones
        /// above it because Path.Combine throws on a null argument, so a path must be assigned
        /// before it is combined into another.
        /// </summary>
        static InstallerConsts()
        {
            // Uses the machine-wide application data folder plus the Cyviza root, e.g.
            // C:\ProgramData\Cyviza\ControlCenter, which also holds the configuration file and
            // both seen-before lists.
            ControlCenterAppDataFolderPath       = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData ) , InstallRootFolderName , ControlCenterAppDataFolderName );
            ControlCenterConfigurationFilePath   = Path.Combine( ControlCenterAppDataFolderPath , ControlCenterConfigurationFileName );
            LicenceFilesSeenBeforeFilePathV1     = Path.Combine( ControlCenterAppDataFolderPath , LicenceFilesSeenBeforeFileNameV1 );
            LicenceFilesSeenBeforeFilePathV2     = Path.Combine( ControlCenterAppDataFolderPath , LicenceFilesSeenBeforeFileNameV2 );

            // Example: with application data at C:\ProgramData, the repository root is
            // C:\ProgramData\Cyviza\Repository, licence data goes to ...\Repository\Lizenzdaten,
            // its archive to ...\Lizenzdaten\Archiv, and prerequisites to
            // ...\Repository\Setups\Treiber.
            RepositoryRootPath                   = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData ) , InstallRootFolderName , RepositoryRootFolderName );
            LicenceDataRepositoryPath            = Path.Combine( RepositoryRootPath , LicenceDataFolderName );
            LicenceDataArchiveRepositoryPath     = Path.Combine( LicenceDataRepositoryPath , LicenceDataArchiveFolderName );
            SetupsRepositoryPath                 = Path.Combine( RepositoryRootPath     , SetupsFolderName );
            PrerequisitesRepositoryPath          = Path.Combine( SetupsRepositoryPath   , PrerequisitesFolderName );
            ProductDownloadRepositoryPath        = Path.Combine( RepositoryRootPath     , ProductDownloadFolderName );

            // The Desktop is the only place where the installation service is _guaranteed_ to have write access  (since it runs under the user's account).
            // See http://stackoverflow.com/questions/2466411/windows-service-environment-specialfolder-desktop-access-denied-for-local-syste         
            LastInstallationLogFilePath          = Path.Combine( Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory ), LastInstallationLogFileName );

            // Both paths take InstallerHelper's answer at first use of this class; since readonly
            // statics are set only once, a later change of install directory is not reflected
            // here.
            ScheduledUpdateCheckerPath           = Path.Combine( InstallerHelper.GetProductInstallDir( CyvizaProductCode.ControlCenter ) , ScheduledUpdateCheckerFileName );
            ControlCenterExePath                 = Path.Combine( InstallerHelper.GetProductInstallDir( CyvizaProductCode.ControlCenter ) , ControlCenterExeName );
        }

        /// <summary>
        /// A separate nested type: reading these names does not run the outer static constructor,
        /// so no paths are computed and no install directory is queried.
        /// </summary>
        public static class MsiProperties
        {
            /// <summary>
            /// The first four are standard Windows Installer property names; the rest are
            /// product-specific.
            /// </summary>
            public static readonly string ProductVersion     = "ProductVersion";
            public static readonly string UpgradeCode        = "UpgradeCode";
            public static readonly string ProductCode        = "ProductCode";
            public static readonly string ProductName        = "ProductName";

            public static readonly string CyvizaProductName    = "CyvizaProductName";
            public static readonly string CyvizaProductCode    = "CyvizaProductCode";
            public static readonly string CyvizaProductDisplayName = "CyvizaProductDisplayName";
            public static readonly string CyvizaBuildDate      = "CyvizaBuildDate";
            public static readonly string CyvizaBetaVersion    = "CyvizaBetaVersion";
            public static readonly string CyvizaCriticalUpdateRevision = "CyvizaCriticalUpdateRevision";
            public static readonly string CyvizaRequiresBasiskomponenten = "CyvizaRequiresBasiskomponenten";
            /// <summary>
            /// Unlike the others, the stored name differs from the field name, so lookups must use
            /// this exact string.
            /// </summary>
            public static readonly string CyvizaRequiredBasiskomponentenVersion = "RequiredBasiskomponentenVersionProp";
        }
    }
}
