/*
 * Tells whether any running process with a given name has a module with a given file name loaded.
 * It takes a Toolhelp module snapshot of each matching process through kernel32 and walks its
 * entries. Both the module name and the file name of the module path are compared ignoring case,
 * and the first match ends the search. Processes whose snapshot cannot be taken, or that throw,
 * are skipped, so false means no match among the processes that could be read.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace Cyviza.Common.Configuration.Diagnostics
{
    public class DllUsageChecker
    {
        private const uint TH32CS_SNAPMODULE = 0x00000008;
        /// <summary>
        /// Combined with the flag above so that a 64-bit caller also sees the 32-bit modules of a
        /// process.
        /// </summary>
        private const uint TH32CS_SNAPMODULE32 = 0x00000010;

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr CreateToolhelp32Snapshot(uint dwFlags, uint th32ProcessID);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool Module32First(IntPtr hSnapshot, ref MODULEENTRY32 lpme);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool Module32Next(IntPtr hSnapshot, ref MODULEENTRY32 lpme);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr hObject);

        public static bool IsDllLoadedInProcess(string dllName, string processName)
        {
            // The process name is given without extension, as Process names carry none.
            foreach (var process in Process.GetProcessesByName(processName))
            {
                var snapshot = IntPtr.Zero;
                try
                {
                    snapshot = CreateToolhelp32Snapshot(TH32CS_SNAPMODULE | TH32CS_SNAPMODULE32, (uint)process.Id);

                    if (snapshot == IntPtr.Zero)
                        continue;

                    var moduleEntry = new MODULEENTRY32();
                    // The Toolhelp API requires dwSize to be set to the struct size before
                    // Module32First, or the walk fails.
                    moduleEntry.dwSize = (uint)Marshal.SizeOf(typeof(MODULEENTRY32));

                    if (Module32First(snapshot, ref moduleEntry))
                    {
                        do
                        {
                            if (string.Equals(moduleEntry.szModule, dllName, StringComparison.OrdinalIgnoreCase)
                             || string.Equals(Path.GetFileName(moduleEntry.szExePath), dllName, StringComparison.OrdinalIgnoreCase))
                            {
                                return true;
                            }
                        }
                        while (Module32Next(snapshot, ref moduleEntry));
                    }
                }
                catch
                {
                    // Ignoriere Prozessfehler (z. B. keine Zugriffsrechte)
                }
                finally
                {
                    // Also runs on the early return and on continue, so every snapshot handle that
                    // was opened gets closed.
                    if (snapshot != IntPtr.Zero)
                        CloseHandle(snapshot);
                }
            }

            return false;
        }

        /// <summary>
        /// Sequential layout mirroring the native entry; the 256 and 260 sizes are the fixed
        /// character buffers for the module name and the module path.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct MODULEENTRY32
        {
            public UInt32 dwSize;
            public UInt32 th32ModuleID;
            public UInt32 th32ProcessID;
            public UInt32 GlblcntUsage;
            public UInt32 ProccntUsage;
            public IntPtr modBaseAddr;
            public UInt32 modBaseSize;
            public IntPtr hModule;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string szModule;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szExePath;
        }
    }
}
