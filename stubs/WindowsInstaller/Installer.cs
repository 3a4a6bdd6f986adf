// Stand-in for WiX DTF's Microsoft.Deployment.WindowsInstaller.Installer, which wraps msi.dll (Windows only).
// InstallProduct records a package as installed: a copy of it in a store folder (the variable
// CYVIZA_MSI_STORE, else ~/.cyviza-msi), one folder per ProductCode with the install date beside it;
// "REMOVE=ALL" removes the record. Nothing else of Windows Installer is done.
using System;
using System.IO;

namespace Microsoft.Deployment.WindowsInstaller
{
    /// <summary>
    /// InstallProduct writes the ProductCode record that ProductInstallation reads back. The UI
    /// level given to SetInternalUI is only kept here and never changes how an install runs.
    /// </summary>
    public enum InstallUIOptions
    {
        Default = 1,
        Silent = 2
    }

    [Flags]
    public enum InstallLogModes
    {
        None = 0,
        Verbose = 0x1000
    }

    [Flags]
    public enum ReinstallModes
    {
        FileReplace = 0x10,
        MachineData = 0x80,
        UserData = 0x100,
        Shortcut = 0x200,
        Package = 0x400
    }

    public class InstallerException : Exception
    {
        public InstallerException(string message) : base(message)
        {
        }
    }

    public static class Installer
    {
        private static InstallUIOptions _internalUI = InstallUIOptions.Default;

        internal static string StoreFolder =>
            Environment.GetEnvironmentVariable("CYVIZA_MSI_STORE")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".cyviza-msi");

        public static InstallUIOptions SetInternalUI(InstallUIOptions uiOptions)
        {
            var old = _internalUI;
            _internalUI = uiOptions;
            return old;
        }

        /// <summary>
        /// Unlike Windows Installer, which then writes later installations to this log file, this
        /// stub only appends one timestamped line now.
        /// </summary>
        public static void EnableLog(InstallLogModes logModes, string logFile)
        {
            File.AppendAllText(logFile, $"{DateTime.Now:s} logging {logModes}{Environment.NewLine}");
        }

        public static void InstallProduct(string packagePath, string commandLine)
        {
            string productCode;
            using (var db = new Database(packagePath, DatabaseOpenMode.ReadOnly))
                productCode = db.ExecutePropertyQuery("ProductCode");
            if (string.IsNullOrEmpty(productCode))
                throw new InstallerException("Package has no ProductCode: " + packagePath);

            var record = ProductInstallation.RecordFolder(productCode);
            if ((commandLine ?? string.Empty).Contains("REMOVE=ALL", StringComparison.OrdinalIgnoreCase))
            {
                if (!Directory.Exists(record))
                    throw new InstallerException("This action is only valid for products that are currently installed.");
                Directory.Delete(record, true);
                return;
            }

            Directory.CreateDirectory(record);
            File.Copy(packagePath, Path.Combine(record, ProductInstallation.PackageFileName), true);
            File.WriteAllText(Path.Combine(record, ProductInstallation.InstallDateFileName), DateTime.Now.ToString("o"));
        }

        /// <summary>
        /// Unlike Windows Installer, this stub reinstalls nothing: it only throws when no record
        /// exists, and reinstallModes is ignored.
        /// </summary>
        public static void ReinstallProduct(string productCode, ReinstallModes reinstallModes)
        {
            if (!Directory.Exists(ProductInstallation.RecordFolder(productCode)))
                throw new InstallerException("This action is only valid for products that are currently installed.");
        }
    }
}
