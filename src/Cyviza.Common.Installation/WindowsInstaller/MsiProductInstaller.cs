/*
 * Installs, repairs or removes one MSI package through the Windows Installer API, with Windows
 * Installer's own UI silenced for each call. Each operation raises Started with progress 0 of 0,
 * runs the installer and then raises Finished with 1 of 1. An InstallerException instead raises
 * Failed and is rethrown, so Finished is skipped. Install and Remove run the package at
 * InstallerPath, while Repair addresses the installed product by its product code.
 */
namespace Cyviza.Common.Installation.WindowsInstaller
{
    using Microsoft.Deployment.WindowsInstaller;

    using Cyviza.Common.ProgressReporting;

    public class MsiProductInstaller : IProductInstaller
    {
        #region fields

        private readonly MsiProductInfo _candidateProductInfo;

        private readonly ProductInstallation _currentInstallation;

        private MsiProgressEventArgs _progressArgs = new MsiProgressEventArgs();

        private int _incrementInterval;

        #endregion //fields

        #region ctors

        /// <summary>
        /// Looks up the latest installed product with the candidate's upgrade code. It also seeds
        /// InstallerOptions with the install-root override from InstallerHelper, so a caller that
        /// replaces InstallerOptions loses that override.
        /// </summary>
        public MsiProductInstaller(MsiProductInfo candidateProductInfo)
        {
            _candidateProductInfo = candidateProductInfo;
            _currentInstallation = InstallerHelper.GetLatestInstalledProduct(
                _candidateProductInfo.MsiUpgradeCode);

            InstallerOptions = new CyvizaMsiInstallerOptions();
            InstallerOptions.DefaultTargetDirOverride = InstallerHelper.GetInstallRootOverride();
        }

        #endregion //ctors

        #region IProductInstaller Member
        /// <summary>
        /// Reads and writes go to the MsiProductInfo passed in, so setting the path here also
        /// changes it for anyone else holding that object.
        /// </summary>
        public string InstallerPath
        {
            get
            {
                return _candidateProductInfo.InstallerPath;
            }

            set
            {
                _candidateProductInfo.InstallerPath = value;
            }
        }

        /// <summary>
        /// False because ProgressChanged is never raised; only Started, Finished and Failed fire.
        /// </summary>
        public bool CanReportProgress
        {
            get { return false; }
        }

        public CyvizaMsiInstallerOptions InstallerOptions { get; set; }

        // Install entire product

        public void Install()
        {
            // Disposing the scope restores the previous UI level even when the installer call
            // throws.
            using (new SilentWindowsInstallerScope())
            {
                _progressArgs = new MsiProgressEventArgs(0, 0);
                OnStarted(_progressArgs);

                try
                {
                    // When this flag is on, a verbose log of the run is written to
                    // InstallerConsts.LastInstallationLogFilePath.
                    if (Debugging.MSI_LOGGING_ENABLED)
                    {
                        Installer.EnableLog(InstallLogModes.Verbose, InstallerConsts.LastInstallationLogFilePath);
                    }

                    // set MSI Properties programmatically to control installation
                    string args = "SKIPDESKTOPLINK=" + (InstallerOptions.CreateDesktopLink ? "\"\"" : "1")
                                  + " REBOOT=REALLYSUPPRESS";

                    // eventually override target directory
                    if (!string.IsNullOrWhiteSpace(InstallerOptions.DefaultTargetDirOverride))
                    {
                        // Example: with CreateDesktopLink false and an override of C:\Apps, the
                        // properties become SKIPDESKTOPLINK=1 REBOOT=REALLYSUPPRESS
                        // INSTALLDIR="C:\Apps". With a link wanted, SKIPDESKTOPLINK is set to an
                        // empty value instead. The quotes allow spaces in the path.
                        args += " INSTALLDIR=\"" + InstallerOptions.DefaultTargetDirOverride + "\"";
                    }

                    // do that install
                    Installer.InstallProduct(_candidateProductInfo.InstallerPath, args);
                }
                catch (InstallerException ex)
                {
                    // Only InstallerException becomes a Failed event; any other exception
                    // propagates with neither Failed nor Finished raised.
                    var args = new FailedEventArgs(ex);
                    OnFailed(args);
                    throw;
                }

                _progressArgs = new MsiProgressEventArgs(1, 1);
                OnFinished(_progressArgs);
            }
        }

        public void Repair()
        {
            using (new SilentWindowsInstallerScope())
            {
                _progressArgs = new MsiProgressEventArgs(0, 0);
                OnStarted(_progressArgs);

                try
                {
                    if (Debugging.MSI_LOGGING_ENABLED)
                    {
                        Installer.EnableLog(InstallLogModes.Verbose, InstallerConsts.LastInstallationLogFilePath);
                    }

                    // The product code is formatted with braces ("B"), the form Windows Installer
                    // expects. The modes replace all files, rewrite machine and user registry data
                    // and shortcuts, and recache the package.
                    Installer.ReinstallProduct(_candidateProductInfo.MsiProductCode.ToString("B"), ReinstallModes.FileReplace | ReinstallModes.MachineData | ReinstallModes.UserData | ReinstallModes.Shortcut | ReinstallModes.Package);
                }
                catch (InstallerException ex)
                {
                    var args = new FailedEventArgs(ex);
                    OnFailed(args);
                    throw;
                }

                _progressArgs = new MsiProgressEventArgs(1, 1);
                OnFinished(_progressArgs);
            }

        }

        // Uninstall

        public void Remove()
        {
            using (new SilentWindowsInstallerScope())
            {
                _progressArgs = new MsiProgressEventArgs(0, 0);
                OnStarted(_progressArgs);

                try
                {
                    if (Debugging.MSI_LOGGING_ENABLED)
                    {
                        Installer.EnableLog(InstallLogModes.Verbose, InstallerConsts.LastInstallationLogFilePath);
                    }

                    // REMOVE=ALL uninstalls every feature; it goes through InstallerPath, so the
                    // package file must still be reachable there.
                    Installer.InstallProduct(_candidateProductInfo.InstallerPath, "REMOVE=ALL REBOOT=REALLYSUPPRESS");
                }
                catch (InstallerException ex)
                {
                    var args = new FailedEventArgs(ex);
                    OnFailed(args);
                    throw;
                }

                _progressArgs = new MsiProgressEventArgs(1, 1);
                OnFinished(_progressArgs);
            }
        }

        #endregion //IProductInstaller Member

        #region event members

        public event StartedEventHandler Started;

        protected virtual void OnStarted(MsiProgressEventArgs e)
        {
            // Copying the delegate to a local first means a handler removed on another thread
            // between the null check and the call cannot cause a NullReferenceException; the other
            // raisers follow the same pattern.
            StartedEventHandler handler = Started;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        public event FinishedEventHandler Finished;

        protected virtual void OnFinished(MsiProgressEventArgs e)
        {
            FinishedEventHandler handler = Finished;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        public event MsiProgressChangedEventHandler ProgressChanged;

        /// <summary>
        /// Empty, so nothing in this class raises ProgressChanged.
        /// </summary>
        protected virtual void OnProgressChanged(MsiProgressEventArgs e)
        {
        }

        public event FailedEventHandler Failed;

        protected virtual void OnFailed(FailedEventArgs e)
        {
            FailedEventHandler handler = Failed;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion //events
    }
}
