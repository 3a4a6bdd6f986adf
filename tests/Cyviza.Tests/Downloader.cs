/*
 * Starts the Downloader assembly under dotnet with the given arguments, adding the given
 * environment variables to the child's environment, waits for it to exit, and returns its exit
 * code with standard output followed by standard error.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Cyviza.Tests
{
    /// <summary> Runs the built Downloader as a process, as its user starts it. </summary>
    internal static class Downloader
    {
        public static (int ExitCode, string Output) Run(IDictionary<string, string> environment, params string[] args)
        {
            var startInfo = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
            startInfo.ArgumentList.Add(Path.Combine(System.AppContext.BaseDirectory, "Cyviza.ControlCenter.Downloader.dll"));
            foreach (var arg in args)
                startInfo.ArgumentList.Add(arg);
            // A null environment is treated as empty, so only the arguments are passed on.
            foreach (var variable in environment ?? new Dictionary<string, string>())
                startInfo.Environment[variable.Key] = variable.Value;

            using (var process = Process.Start(startInfo))
            {
                // Standard error is drained in the background while standard output is read to the
                // end, so neither pipe can fill up and block the child; the error text is appended
                // after the output.
                var error = process.StandardError.ReadToEndAsync();
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return (process.ExitCode, output + error.Result);
            }
        }
    }
}
