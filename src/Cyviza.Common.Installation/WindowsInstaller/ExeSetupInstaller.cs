using System;
using System.Diagnostics;
using System.IO;
using Cyviza.Common.ProgressReporting;

namespace Cyviza.Common.Installation.WindowsInstaller
{
    /// <summary> Cyviza often uses ordinary EXE file to install. This class manages such installations. </summary>
    public class ExeSetupInstaller : IProductInstaller
    {
        /// <summary> Creates new ExeSetupInstaller with path to EXE file for install, 
        /// repair and remove actions. </summary>
        /// <param name="installerPath"> fully qualified path of installer. E.g.
        /// C:\Temp\Cyviza.QAL.Setup.exe </param>
        public ExeSetupInstaller(string installerPath, string installParameters, string repairParameters, string removeParameters)
        {
            InstallerPath = installerPath;
            _installParameters = installParameters;
            _repairParameters = repairParameters;
            _removeParameters = removeParameters;
        }

        public string InstallerPath { get; set; }

        public void Install()
        {
            runInstallationProcess(_installParameters);
        }

        public void Remove()
        {
            runInstallationProcess(_removeParameters);
        }

        public void Repair()
        {
            runInstallationProcess(_repairParameters);
        }

        /// <summary>
        /// Progress inside the setup cannot be observed. Only Started at 0 of 100 is raised,
        /// followed by either Finished at 100 of 100 or Failed.
        /// </summary>
        public bool CanReportProgress => false;

        public event MsiProgressChangedEventHandler ProgressChanged;

        /// <summary>
        /// Setup failures are never thrown to the caller. A start error, a failing exit code or any
        /// other exception is reported only through Failed, so callers must subscribe to notice
        /// errors. The call blocks until the setup process exits.
        /// </summary>
        private void runInstallationProcess(string arguments)
        {
            ProcessStartInfo processStartInfo = new ProcessStartInfo
            {
                Arguments = arguments,
                FileName = InstallerPath,
                WorkingDirectory = Path.GetDirectoryName(InstallerPath),
                RedirectStandardOutput = true,
                UseShellExecute = false
            };

            // Disposed when the method returns, after the exit code has been read.
            using var proc = new Process {StartInfo = processStartInfo};

            try
            {
                // Raised before Start, so Started fires even when the executable cannot be
                // launched. Failed follows in that case.
                OnStarted(new MsiProgressEventArgs(0, 100));

                // Start process
                proc.Start();

                // Read the setup's output, so that it cannot block on a full pipe
                proc.StandardOutput.ReadToEnd();

                // Wait for setup processing
                proc.WaitForExit();

                // 3010: done, the system has to be restarted (the setups run with /norestart)
                if (proc.ExitCode != 0 && proc.ExitCode != 3010)
                    throw new Exception($"{Path.GetFileName(InstallerPath)} {arguments} endete mit dem Fehlercode {proc.ExitCode}.");

                OnFinished(new MsiProgressEventArgs(100, 100));
            }
            catch (Exception e)
            {
                OnFailed(new FailedEventArgs(e));
            }
        }

        private readonly string _installParameters;
        private readonly string _repairParameters;
        private readonly string _removeParameters;

        public event FailedEventHandler Failed;

        /// <summary>
        /// With no subscriber, the failure goes unreported.
        /// </summary>
        protected void OnFailed(FailedEventArgs args)
        {
            if (Failed != null)
                Failed(this, args);
        }

        public event FinishedEventHandler Finished;

        protected void OnFinished(MsiProgressEventArgs args)
        {
            if (Finished != null)
                Finished(this, args);
        }

        public event StartedEventHandler Started;

        protected void OnStarted(MsiProgressEventArgs args)
        {
            if (Started != null)
                Started(this, args);
        }
    }
}
