// Stand-in for WiX DTF's Microsoft.Deployment.WindowsInstaller.Database, which wraps msi.dll (Windows only).
// Reads an MSI package's Property table through `msiinfo export FILE Property` from Debian's msitools.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Microsoft.Deployment.WindowsInstaller
{
    public enum DatabaseOpenMode
    {
        ReadOnly
    }

    public class Database : IDisposable
    {
        private readonly Dictionary<string, string> _properties = new Dictionary<string, string>();

        public Database(string filePath, DatabaseOpenMode mode)
        {
            if (!File.Exists(filePath))
                throw new InstallerException("Cannot open database " + filePath);

            var startInfo = new ProcessStartInfo("msiinfo") { RedirectStandardOutput = true, RedirectStandardError = true };
            startInfo.ArgumentList.Add("export");
            startInfo.ArgumentList.Add(filePath);
            startInfo.ArgumentList.Add("Property");
            using (var msiinfo = Process.Start(startInfo))
            {
                var output = msiinfo.StandardOutput.ReadToEnd();
                var error = msiinfo.StandardError.ReadToEnd();
                msiinfo.WaitForExit();
                if (msiinfo.ExitCode != 0)
                    throw new InstallerException($"Cannot read database {filePath}: {error}");

                // the first three lines are the column names, the column types and the table name
                var lines = output.Split('\n');
                for (int i = 3; i < lines.Length; i++)
                {
                    var columns = lines[i].TrimEnd('\r').Split('\t', 2);
                    if (columns.Length == 2)
                        _properties[columns[0]] = columns[1];
                }
            }
        }

        /// <summary>The value of a property of the Property table, null when the table has none.</summary>
        public string ExecutePropertyQuery(string property)
        {
            return _properties.TryGetValue(property, out var value) ? value : null;
        }

        public void Dispose()
        {
        }
    }
}
