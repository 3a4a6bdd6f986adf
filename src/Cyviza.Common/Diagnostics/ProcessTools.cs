/*
 * Windows process queries. They report whether a named program runs, list processes with a known
 * executable path (optionally filtered by file name), and tell whether a file is held open by some
 * process. The listings read process ids and executable paths through WMI and turn each id into a
 * Process, skipping processes that exited in between. The lock check asks the Restart Manager for
 * the processes using a file, inside a session that is ended in every case, and runs under one
 * static lock. The licence check passes a fixed process name to DllUsageChecker.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Runtime.InteropServices;
using Cyviza.Common.Configuration.Diagnostics;
using Cyviza.Common.Extensions;

namespace Cyviza.Common.Diagnostics
{
    public class ProcessTools
    {
        private static NLog.Logger _log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Serializes IsFileLocked calls, so only one of them runs a Restart Manager query at a
        /// time.
        /// </summary>
        private static object _fileLockedCheckLock = new object();

        /// <summary>
        /// True if the given DLL is loaded in any process named CyvizaLicenceHandling.
        /// </summary>
        public static bool IsLicenceDllLoaded(string licenceDll)
        {
            return DllUsageChecker.IsDllLoadedInProcess(licenceDll, "CyvizaLicenceHandling");
        }

        /// <summary>
        /// Liefert für den angegebenen Dateinamen ohne Erweiterung zurück, ob der zugehörige Prozess läuft.
        /// </summary>
        /// <param name="fileName">Dateiname des zu überwachenden Programms - <b>ohne</b> Erweiterung. Beispiel: TohHandler, FbArchPDFManager usw.</param>
        /// <returns></returns>
        public static bool IsProgramRunning(string fileName)
        {
            try
            {
                // Any extension is stripped, since process names carry none; for example,
                // TohHandler.exe is looked up as TohHandler.
                return Process.GetProcessesByName(Path.GetFileNameWithoutExtension(fileName)).Length != 0;
            }
            catch (Exception ex)
            {
                _log.Debug(ex, $"Error checking if program {fileName} is running. Assuming not running.");
                // A failed query counts as not running rather than propagating.
                return false;
            }
        }

        /// <summary>
        /// Liefert eine Liste aller laufenden Prozesse mit bekanntem Programmpfad.
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<Process> GetRunningProcesses()
        {
            string WMIQuery = "SELECT ProcessId, ExecutablePath FROM Win32_Process";

            // The method is an iterator, so the searcher and the results are disposed when
            // enumeration finishes or the caller stops early.
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(WMIQuery))
            using (ManagementObjectCollection results = searcher.Get())
            {
                foreach (ManagementBaseObject record in results)
                {
                    string execPath = record.GetPropertyValue("ExecutablePath") as string;

                    // Processes whose executable path cannot be read return null or empty here and
                    // are left out.
                    if (!String.IsNullOrEmpty(execPath))
                    {
                        try
                        {
                            execPath = Path.GetFullPath(execPath).ToLower();
                        }
                        catch (ArgumentException ex)
                        {
                            // A path that GetFullPath rejects is logged, and that process is
                            // skipped.
                            _log.Warn(string.Format("Pfad nicht gültig: {0}", execPath), ex);
                            continue;
                        }
                        // WMI returns ProcessId as a boxed unsigned value, so Convert is used
                        // instead of a cast.
                        int procID = Convert.ToInt32(record.GetPropertyValue("ProcessId"));
                        var process = getRunningProcess(procID);
                        if (process != null)
                            yield return process;
                    }
                }
            }
        }

        /// <summary>
        /// Same walk as the overload above, but it keeps only processes whose executable name
        /// without extension matches that of fileName, ignoring case; for example, tool.exe matches
        /// C:\Apps\Tool.EXE.
        /// </summary>
        public static IEnumerable<Process> GetRunningProcesses(string fileName)
        {
            string WMIQuery = "SELECT ProcessId, ExecutablePath FROM Win32_Process";

            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(WMIQuery))
            using (ManagementObjectCollection results = searcher.Get())
            {
                foreach (ManagementBaseObject record in results)
                {
                    string execPath = record.GetPropertyValue("ExecutablePath") as string;

                    if (!String.IsNullOrEmpty(execPath))
                    {
                        try
                        {
                            execPath = Path.GetFullPath(execPath).ToLower();
                        }
                        catch (ArgumentException)
                        {
                            // Unlike the other overload, an invalid path is skipped here without
                            // logging.
                            continue;
                        }

                        // Both sides have their extensions removed, so fileName may be given with
                        // or without one.
                        if (Path.GetFileNameWithoutExtension(execPath).Equals(Path.GetFileNameWithoutExtension(fileName), StringComparison.OrdinalIgnoreCase))
                        {
                            int procID = Convert.ToInt32(record.GetPropertyValue("ProcessId"));
                            var process = getRunningProcess(procID);
                            if (process != null)
                                yield return process;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The process with the given id; null when it has exited since the query.
        /// </summary>
        private static Process getRunningProcess(int procID)
        {
            try
            {
                // The process may have exited after the WMI query, in which case GetProcessById
                // throws ArgumentException.
                return Process.GetProcessById(procID);
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        /// <summary>
        /// Checks if the given file is in use (locked, means it cannot be opened with write-access).
        /// </summary>
        /// <param name="filePath">Full path to the file.</param>
        /// <returns>true if the file is locked (>= one application has lock), false if not (free to open in write-mode).</returns>
        public static bool IsFileLocked(string filePath)
        {
            lock(_fileLockedCheckLock)
            {
                // True when at least one process is listed. Errors in the Restart Manager calls
                // surface as exceptions rather than a false result.
                return WhoIsLocking(filePath).Count > 0;
            }
        }

        #region Rstrtmgr handling
        /// <summary>
        /// Registers the files whose users the session should report; null arrays with zero counts
        /// register no applications or services.
        /// </summary>
        [DllImport("rstrtmgr.dll", CharSet = CharSet.Unicode)]
        private static extern int RmRegisterResources(uint pSessionHandle,
                                                      UInt32 nFiles,
                                                      string[] rgsFilenames,
                                                      uint nApplications,
                                                      [In]RM_UNIQUE_PROCESS[] rgApplications,
                                                      uint nServices,
                                                      string[] rgsServiceNames);

        /// <summary>
        /// Opens a session; a zero return means success, and any other value is a Win32 error code.
        /// </summary>
        [DllImport("rstrtmgr.dll", CharSet = CharSet.Auto)]
        private static extern int RmStartSession(out uint pSessionHandle, int dwSessionFlags, string strSessionKey);

        [DllImport("rstrtmgr.dll")]
        private static extern int RmEndSession(uint pSessionHandle);

        /// <summary>
        /// Called twice: first with no array to learn the needed count, then with an array of that
        /// size.
        /// </summary>
        [DllImport("rstrtmgr.dll")]
        private static extern int RmGetList(uint dwSessionHandle,
                                            out uint pnProcInfoNeeded,
                                            ref uint pnProcInfo,
                                            [In][Out] RM_PROCESS_INFO[] rgAffectedApps,
                                            ref uint lpdwRebootReasons);

        const int RmRebootReasonNone = 0;
        const int CCH_RM_MAX_APP_NAME = 255;
        /// <summary>
        /// Native name lengths; the struct fields add one for the terminating character.
        /// </summary>
        const int CCH_RM_MAX_SVC_NAME = 63;

        enum RM_APP_TYPE
        {
            RmUnknownApp = 0,
            RmMainWindow = 1,
            RmOtherWindow = 2,
            RmService = 3,
            RmExplorer = 4,
            RmConsole = 5,
            RmCritical = 1000
        }

        /// <summary>
        /// Identifies a process by id plus start time, so a reused id is not taken for the same
        /// process.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct RM_UNIQUE_PROCESS
        {
            public int dwProcessId;
            public System.Runtime.InteropServices.ComTypes.FILETIME ProcessStartTime;
        }

        /// <summary>
        /// Unicode layout mirroring the native process entry, with fixed name buffers sized from
        /// the constants above.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct RM_PROCESS_INFO
        {
            public RM_UNIQUE_PROCESS Process;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCH_RM_MAX_APP_NAME + 1)]
            public string strAppName;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCH_RM_MAX_SVC_NAME + 1)]
            public string strServiceShortName;

            public RM_APP_TYPE ApplicationType;
            public uint AppStatus;
            public uint TSSessionId;
            /// <summary>
            /// Marshalled as a 4-byte Win32 BOOL.
            /// </summary>
            [MarshalAs(UnmanagedType.Bool)]
            public bool bRestartable;
        }

        /// <summary>
        /// Returns the processes the Restart Manager reports as using path. An empty list means
        /// none, and each failing native step throws.
        /// </summary>
        static IList<Process> WhoIsLocking(string path)
        {
            uint handle;
            // Each call uses a fresh GUID string as its session key.
            string key = Guid.NewGuid().ToString();

            List<Process> processes = new List<Process>();

            int res = RmStartSession(out handle, 0, key);

            // No session exists when this fails, so nothing needs ending.
            if (res != 0)
            {
                throw new Exception("Could not begin restart session.  Unable to determine file locker.");
            }

            // The try starts only after the session is open, so the finally block ends only a real
            // session.
            try
            {
                uint procInfoNeeded = 0;
                uint procInfo = 0;
                uint lpdwRebootReasons = RmRebootReasonNone;

                string[] resources = { path };

                res = RmRegisterResources(handle, (UInt32)resources.Length, resources, 0, null, 0, null);

                if (res != 0)
                {
                    throw new Exception("Could not register resource.");
                }

                // Probe with no array: 0 means no process uses the file and the list stays empty;
                // 234 (ERROR_MORE_DATA) means procInfoNeeded holds the count to allocate.
                res = RmGetList(handle, out procInfoNeeded, ref procInfo, null, ref lpdwRebootReasons);

                if (res == 234)
                {
                    RM_PROCESS_INFO[] processInfo = new RM_PROCESS_INFO[procInfoNeeded];
                    // procInfo tells the second call how many entries the array can take.
                    procInfo = procInfoNeeded;

                    // If more users appear between the two calls, this call also fails with a
                    // nonzero result and throws below.
                    res = RmGetList(handle, out procInfoNeeded, ref procInfo, processInfo, ref lpdwRebootReasons);

                    if (res == 0)
                    {
                        // procInfo now holds the number of entries actually filled.
                        processes = new List<Process>((int)procInfo);

                        for (int i = 0; i < procInfo; i++)
                        {
                            try
                            {
                                // A process that exited in the meantime throws ArgumentException
                                // and is left out.
                                processes.Add(Process.GetProcessById(processInfo[i].Process.dwProcessId));
                            }
                            catch (ArgumentException) { } // catch the error -- in case the process is no longer running
                        }
                    }
                    else
                    {
                        throw new Exception("Could not list processes locking resource.");
                    }
                }
                else if (res != 0)
                {
                    throw new Exception("Could not list processes locking resource. Failed to get size of result.");
                }
            }
            finally
            {
                // Ends the session after both success and exceptions.
                RmEndSession(handle);
            }

            return processes;
        }

        #endregion
    }
}
