/*
 * Sets Windows Installer's internal UI to silent on construction and restores the previous level
 * on Dispose.
 */
using Microsoft.Deployment.WindowsInstaller;
using System;

namespace Cyviza.Common.Installation.WindowsInstaller
{
    public class SilentWindowsInstallerScope : IDisposable
    {
        private InstallUIOptions _oldInternalUIOptions
        {
            get;
            set;
        }

        public SilentWindowsInstallerScope()
        {
            // SetInternalUI returns the level it replaced, which is kept here for restoring.
            _oldInternalUIOptions = Microsoft.Deployment.WindowsInstaller.Installer.SetInternalUI(InstallUIOptions.Silent);
        }

        #region IDisposable Support

        private bool disposedValue = false; // Dient zur Erkennung redundanter Aufrufe.

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // There is no finalizer, so the previous level comes back only if Dispose is
                    // called; create the scope in a using block.
                    Microsoft.Deployment.WindowsInstaller.Installer.SetInternalUI(_oldInternalUIOptions);
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }
}
