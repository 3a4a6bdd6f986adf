// Stand-in for the Windows registry (Microsoft.Win32.Registry), which .NET only has on Windows.
// Compiled into the projects that read the registry when they are not built on Windows; as a
// source type it wins over the framework's. A key is a folder below a root folder (the variable
// CYVIZA_REGISTRY_ROOT, else ~/.cyviza-registry), a value is a file holding its text, and the
// default value of a key is the file "(Default)". Names are matched case-insensitively.
using System;
using System.IO;
using System.Linq;

namespace Microsoft.Win32
{
    internal static class Registry
    {
        public static string RootFolder =>
            Environment.GetEnvironmentVariable("CYVIZA_REGISTRY_ROOT")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".cyviza-registry");

        /// <summary>Like the framework's: null when the key is missing, defaultValue when the value is.</summary>
        public static object GetValue(string keyName, string valueName, object defaultValue)
        {
            string key = RootFolder;
            foreach (var part in keyName.Split('\\', StringSplitOptions.RemoveEmptyEntries))
            {
                key = find(key, part, Directory.GetDirectories);
                if (key == null) return null;
            }
            var value = find(key, string.IsNullOrEmpty(valueName) ? "(Default)" : valueName, Directory.GetFiles);
            return value == null ? defaultValue : File.ReadAllText(value).TrimEnd('\r', '\n');
        }

        private static string find(string folder, string name, Func<string, string[]> list)
        {
            if (!Directory.Exists(folder)) return null;
            return list(folder).FirstOrDefault(p => string.Equals(Path.GetFileName(p), name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
