/*
 * Defines the WCF message contracts passed to and from the control center service, a callback that
 * ignores progress reports, and ServiceSecurityHelper. That helper works through advapi32: it
 * opens the service control manager and the named service, reads the service's DACL in two calls,
 * first for its size and then its data, and turns it into SDDL text. When Built-in Users lack the
 * RP and WP rights, it appends an entry granting them and writes the DACL back. Every failure is
 * logged with its Win32 error code and returns false.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

using Cyviza.Common.Installation.Licencing.CodeMeter;
using Cyviza.Common.Installation.Prerequisites;
using Cyviza.Common.ProgressReporting;

using NLog;
using System.Diagnostics;
using System.Security.AccessControl;

namespace Cyviza.Common.Installation.ControlCenterService
{
    [MessageContract]
    public class CmCloudContainerStatusMessage
    {
        [MessageHeader]
        public CmCloudContainerStatus CloudContainerStatus { get; set; }
    }

    /// <summary>
    /// Client-side callback whose ReportProgress discards every report, so a caller of the duplex
    /// service receives no progress.
    /// </summary>
    public class DummyCallbackImpl : IControlCenterServiceCallback
    {
        public void ReportProgress(ProgressEventArgs progress)
        {
        }
    }

    [MessageContract]
    public class StringMessage
    {
        /// <summary>
        /// A message built without text carries an empty string rather than null.
        /// </summary>
        public StringMessage()
        {
            Message = string.Empty;
        }
        /// <summary>
        /// Stores the text as given, including null.
        /// </summary>
        public StringMessage(string message)
        {
            Message = message;
        }

        [MessageBodyMember]
        public string Message { get; set; }
    }

    [MessageContract]
    public class PrerequisiteItemMessage
    {
        public PrerequisiteItemMessage()
        {
        }

        public PrerequisiteItemMessage(PrerequisiteItem item)
        {
            Item = item;
        }
        /// <summary>
        /// The item goes in a header and the body stays empty; the parameterless constructor leaves
        /// Item null.
        /// </summary>
        [MessageHeader]
        public PrerequisiteItem Item { get; set; }
    }

    public class ServiceSecurityHelper
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        #region Native API Constants and P/Invoke

        // Constants for access rights
        private const uint SC_MANAGER_ALL_ACCESS = 0xF003F;
        /// <summary>
        /// All-access rights on both the manager and the service; opening with them generally needs
        /// an elevated process.
        /// </summary>
        private const uint SERVICE_ALL_ACCESS = 0xF01FF;

        // Constants for SDDL conversion
        private const uint SDDL_REVISION_1 = 1;
        private const uint OWNER_SECURITY_INFORMATION = 0x00000001;
        private const uint GROUP_SECURITY_INFORMATION = 0x00000002;
        private const uint DACL_SECURITY_INFORMATION = 0x00000004;
        /// <summary>
        /// Only the DACL flag is passed when writing, so the owner, group and audit parts of the
        /// service's descriptor stay as they are.
        /// </summary>
        private const uint SECURITY_INFO_TO_SET = DACL_SECURITY_INFORMATION;
        private const uint DACL_ONLY = 0x00000004;

        // Imports from ADVAPI32.dll and KERNEL32.dll
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr OpenSCManager(string lpMachineName, string lpDatabaseName, uint dwDesiredAccess);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr OpenService(IntPtr hSCManager, string lpServiceName, uint dwDesiredAccess);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool QueryServiceObjectSecurity(IntPtr hService, uint dwSecurityInformation,
            IntPtr lpSecurityDescriptor, uint cbBufSize, out uint pcbBytesNeeded);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool ConvertSecurityDescriptorToStringSecurityDescriptor(IntPtr SecurityDescriptor,
            uint RequestedStringSDRevision, uint SecurityInformation,
            out IntPtr StringSecurityDescriptor, out uint StringSecurityDescriptorLen);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool ConvertStringSecurityDescriptorToSecurityDescriptor(string StringSecurityDescriptor,
            uint StringSDRevision, out IntPtr SecurityDescriptor, out uint SecurityDescriptorSize);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool SetServiceObjectSecurity(IntPtr hService, uint dwSecurityInformation, IntPtr lpSecurityDescriptor);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr LocalFree(IntPtr hMem);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool CloseServiceHandle(IntPtr hSCObject);
        #endregion

        /// <summary>
        /// Grants the Built-in Users (BU) group permission to start and stop the specified service.
        /// </summary>
        /// <param name="serviceName">The name of the service.</param>
        /// <returns>True if the permission was successfully granted or already exists; otherwise false.</returns>
        public static bool GrantServiceStartAndStopPermissionIfNeeded(string serviceName)
        {
            // Null names mean the local machine and its active services database.
            IntPtr scManager = OpenSCManager(null, null, SC_MANAGER_ALL_ACCESS);
            if (scManager == IntPtr.Zero)
            {
                _logger.Error("OpenSCManager failed: " + Marshal.GetLastWin32Error());
                return false;
            }

            // On this and every later failure, each handle opened and each buffer allocated so far
            // is released before returning false.
            IntPtr service = OpenService(scManager, serviceName, SERVICE_ALL_ACCESS);
            if (service == IntPtr.Zero)
            {
                _logger.Error("OpenService failed: " + Marshal.GetLastWin32Error());
                CloseServiceHandle(scManager);
                return false;
            }

            // Query the size of the security descriptor.
            uint bytesNeeded = 0;
            // Called with no buffer so that it fails and reports the needed size in bytesNeeded;
            // the check below treats any other error as failure.
            QueryServiceObjectSecurity(service, DACL_SECURITY_INFORMATION, IntPtr.Zero, 0, out bytesNeeded);
            if (Marshal.GetLastWin32Error() != 122) // ERROR_INSUFFICIENT_BUFFER = 122
            {
                _logger.Error("QueryServiceObjectSecurity failed to get size: " + Marshal.GetLastWin32Error());
                CloseServiceHandle(service);
                CloseServiceHandle(scManager);
                return false;
            }

            // Allocate memory and retrieve the security descriptor.
            IntPtr pSecurityDescriptor = Marshal.AllocHGlobal((int)bytesNeeded);
            // The buffer comes from AllocHGlobal, so it is released with FreeHGlobal on every
            // path.
            if (!QueryServiceObjectSecurity(service, DACL_SECURITY_INFORMATION, pSecurityDescriptor, bytesNeeded, out bytesNeeded))
            {
                _logger.Error("QueryServiceObjectSecurity failed: " + Marshal.GetLastWin32Error());
                Marshal.FreeHGlobal(pSecurityDescriptor);
                CloseServiceHandle(service);
                CloseServiceHandle(scManager);
                return false;
            }

            // Convert the security descriptor (only the DACL portion) into its SDDL string.
            IntPtr pStringSD;
            uint strSDLen;
            // The API allocates the SDDL string itself; it is released with LocalFree, not
            // FreeHGlobal.
            if (!ConvertSecurityDescriptorToStringSecurityDescriptor(pSecurityDescriptor, SDDL_REVISION_1, DACL_SECURITY_INFORMATION,
                out pStringSD, out strSDLen))
            {
                _logger.Error("ConvertSecurityDescriptorToStringSecurityDescriptor failed: " + Marshal.GetLastWin32Error());
                Marshal.FreeHGlobal(pSecurityDescriptor);
                CloseServiceHandle(service);
                CloseServiceHandle(scManager);
                return false;
            }

            // The string is copied into managed memory before both native buffers are released.
            string sddl = Marshal.PtrToStringUni(pStringSD);
            // Clean up the native string memory.
            LocalFree(pStringSD);
            Marshal.FreeHGlobal(pSecurityDescriptor);

            // Log the SDDL before modification.
            _logger.Debug("Current DACL SDDL: " + sddl);

            // Ensure the SDDL contains the DACL marker "D:".
            if (!sddl.StartsWith("D:"))
            {
                // A bare D: has no entries and no closing parenthesis, so the insert below falls
                // back to appending and the result is D:(A;;RPWP;;;BU).
                sddl = "D:";
            }

            // Check if BU already has both RP and WP permissions.
            // We check for both combined (e.g., "RPWP;;;BU") or for separate entries.
            bool hasCombined = sddl.Contains("RPWP;;;BU");
            // Plain substring tests on the SDDL text: D:(A;;RP;;;BU)(A;;WP;;;BU) passes the
            // separate test and D:(A;;RPWP;;;BU) the combined one. In service access rights RP
            // maps to SERVICE_START and WP to SERVICE_STOP.
            bool hasSeparate = sddl.Contains("RP;;;BU") && sddl.Contains("WP;;;BU");

            if (hasCombined || hasSeparate)
            {
                _logger.Debug("BU already has start and stop service permissions. No modification needed.");

                // Clean up and exit without modifying.
                CloseServiceHandle(service);
                CloseServiceHandle(scManager);
                // True here means the rights were already present and nothing was written.
                return true;
            }
            else
            {
                // Append permission for BU: Access Allowed, no flags, RP+ WP, for Built-in Users, no object specific GUID.
                string newEntry = "(A;;RPWP;;;BU)";

                // Insert our new entry after the last ')' so that the new AceList doesn't become fragmented.
                int lastParen = sddl.LastIndexOf(")");
                if (lastParen >= 0)
                {
                    // For example D:(A;;CCLC;;;SY) becomes D:(A;;CCLC;;;SY)(A;;RPWP;;;BU), with
                    // the new entry after the existing ones.
                    sddl = sddl.Insert(lastParen + 1, newEntry);
                }
                else
                {
                    // Fallback if no ')' is found, though normally there is one.
                    sddl += newEntry;
                }

                // Log the SDDL after modification.
                _logger.Debug("New DACL SDDL to apply: " + sddl);

                // Convert the modified SDDL back into a binary security descriptor.
                IntPtr pModifiedSD;
                uint modifiedSDSize;
                // Yields a self-relative descriptor allocated by the API, which is released with
                // LocalFree below.
                if (!ConvertStringSecurityDescriptorToSecurityDescriptor(sddl, SDDL_REVISION_1, out pModifiedSD, out modifiedSDSize))
                {
                    _logger.Error("ConvertStringSecurityDescriptorToSecurityDescriptor failed: " + Marshal.GetLastWin32Error());
                    CloseServiceHandle(service);
                    CloseServiceHandle(scManager);
                    return false;
                }

                // Apply the modified DACL back to the service.
                bool success = SetServiceObjectSecurity(service, SECURITY_INFO_TO_SET, pModifiedSD);

                // The descriptor and handles are released whether or not the write succeeded, and
                // the write result becomes the return value.
                if (!success)
                {
                    _logger.Error("SetServiceObjectSecurity failed: " + Marshal.GetLastWin32Error());
                }
                else
                {
                    _logger.Debug("Service DACL updated successfully.");
                }

                // Clean up allocated security descriptors.
                LocalFree(pModifiedSD);
                CloseServiceHandle(service);
                CloseServiceHandle(scManager);

                return success;
            }
        }
    }

    [MessageContract]
    public class SuccessStateMessage
    {
        /// <summary>
        /// Both members travel as headers; only FalseMessage sets Message.
        /// </summary>
        [MessageHeader]
        public bool Successful { get; set; }
        [MessageHeader]
        public string Message { get; set; }

        /// <summary>
        /// A success carries no text, so Message stays null.
        /// </summary>
        public static SuccessStateMessage TrueMessage()
        {
            return new SuccessStateMessage { Successful = true };
        }
        /// <summary>
        /// A failure carries the caller's reason in Message.
        /// </summary>
        public static SuccessStateMessage FalseMessage(string message)
        {
            return new SuccessStateMessage { Successful = false, Message = message };
        }
    }
}
