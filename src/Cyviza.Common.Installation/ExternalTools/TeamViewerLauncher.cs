namespace Cyviza.Common.Installation.ExternalTools
{
    using System.Diagnostics;
    using System.IO;
    using NLog;

    /// <summary>
    /// Provides a class able to launch the CYVIZA TeamViewer application.
    /// </summary>
    public class TeamViewerLauncher : ExternalToolBase
    {
        private static readonly Logger _log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Determines whether it is possible to launch the TeamViewer application.
        /// </summary>
        /// <returns>True, if the application <i>Cyviza_Fernwartung.exe</i> exists, false otherwise.</returns>
        public override bool CanLaunch()
        {
            // Executable comes from ExternalToolBase. Only its existence is checked.
            return File.Exists(Executable);
        }

        /// <summary>
        /// Launches the CYVIZA TeamViewer application.
        /// </summary>
        /// <returns>The launched <see cref="Process"/>.</returns>
        public override Process Launch()
        {
            // Process.Start can return null when no new process is started.
            return Process.Start(Executable);
        }
    }
}
