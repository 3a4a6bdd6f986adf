namespace Cyviza.Common.Installation.ExternalTools
{
    using System;
    using System.Diagnostics;
    using System.IO;

    /// <summary>
    /// Provides a base class representing an external application that
    /// can be launched by an application.
    /// </summary>
    public class ExternalToolBase
    {
        /// <summary>
        /// Gets or sets the launch executable.
        /// </summary>
        public string Executable { get; set; }

        /// <summary>
        /// Gets or sets the launch arguments.
        /// </summary>
        public string Arguments { get; set; }

        /// <summary>
        /// Gets a value indicating whether the tool can be launched.
        /// </summary>
        /// <returns>True in case the tool can be launched, false otherwise.</returns>
        public virtual bool CanLaunch()
        {
            // Only checks that the file exists. A null, empty or missing Executable gives false,
            // so Launch throws instead of trying to start it.
            return File.Exists(Executable);
        }

        /// <summary>
        /// Launches the external application.
        /// </summary>
        /// <returns>A <see cref="Process"/> indicating the launched external application.</returns>
        /// <exception cref="Exception">When the tool can't be launched.</exception>
        public virtual Process Launch()
        {
            if(!CanLaunch())
            {
                throw new Exception("Externes Tool (Executable: " + Executable + ") kann nicht ausgeführt werden.");
            }

            // Runs only after CanLaunch passed and before the process starts, so overrides can
            // prepare files the tool reads at startup.
            OnBeforeLaunch();

            // The working directory is the executable's own folder, so relative paths the tool
            // opens resolve next to it.
            ProcessStartInfo startInfo = new ProcessStartInfo
            {
                Arguments = Arguments,
                WorkingDirectory = Path.GetDirectoryName(Executable),
                FileName = Executable
            };

            var process = new Process();
            process.StartInfo = startInfo;
            process.Start();

            // Receives the started process. The same instance is returned, and the caller owns it
            // and must dispose it.
            OnAfterLaunch(process);
            return process;
        }

        /// <summary>
        /// Occurs before the tool is launched.
        /// </summary>
        protected virtual void OnBeforeLaunch()
        {
        }

        /// <summary>
        /// Occurs after the tool is launched.
        /// </summary>
        /// <param name="executedProcess">The executed <see cref="Process"/>.</param>
        protected virtual void OnAfterLaunch(Process executedProcess)
        {
        }
    }
}
