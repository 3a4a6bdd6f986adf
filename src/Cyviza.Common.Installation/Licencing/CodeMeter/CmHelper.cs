/*
 * Locates the CodeMeter runtime tools once, in the static constructor, and wraps two ways of
 * working with CodeMeter. Cloud credentials are imported and deleted by running cmu.exe
 * synchronously and handing back its exit code. Cloud container status comes from the CodeMeter
 * API: the method opens an access handle for one container, reads its licence info and maps the
 * status flags to a CmCloudContainerStatus. That handle is released in a finally block on every
 * path. StartCmControlCenter only launches CodeMeterCC.exe and does not wait for it.
 */
namespace Cyviza.Common.Installation.Licencing.CodeMeter
{
    using System;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using NLog;
    using global::CodeMeter;

    /// <summary>
    /// Contains helpers for CodeMeter interaction
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Intentionally")]
    public static class CmHelper
    {
        private static readonly ILogger _log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Path to cmu.exe
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2104:DoNotDeclareReadOnlyMutableReferenceTypes", Justification = "Intentional")]
        private static readonly string CMU32Path;

        /// <summary>
        /// Path to CodeMeterCC.exe
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2104:DoNotDeclareReadOnlyMutableReferenceTypes", Justification = "Intentional")]
        private static readonly string CmControlCenterPath;

        /// <summary>
        /// Initializes the <see cref="CmHelper"/> class.
        /// </summary>
        static CmHelper()
        {
            // Both paths are fixed when the type is first used, under the Program Files folder as
            // Environment reports it for the running process; the methods below never check that
            // the executables exist.
            CMU32Path = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + @"\CodeMeter\Runtime\bin\cmu.exe";
            CmControlCenterPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + @"\CodeMeter\Runtime\bin\CodeMeterCC.exe";
        }

        /// <summary>
        /// Imports the cloud container credentials provided by the specified file
        /// </summary>
        /// <param name="credentialFile">Path to the credential file</param>
        /// <returns>cmu.exe exit code</returns>
        public static int InstallCmCloudCredentialFile(string credentialFile)
        {
            // A missing file raises FileNotFoundException here, before cmu.exe is started, instead
            // of showing up as a cmu.exe exit code.
            if (!File.Exists(credentialFile))
            {
                throw new FileNotFoundException("The specified credential file does not exist.", credentialFile);
            }

            using (var proc = new Process())
            {
                // The credential path is wrapped in double quotes so that a path containing spaces
                // reaches cmu.exe as a single argument; CreateNoWindow keeps the console window
                // hidden.
                var pInfo = new ProcessStartInfo(CMU32Path, "--import --file \"" + credentialFile + "\"") { CreateNoWindow = true };
                proc.StartInfo = pInfo;
                proc.Start();
                // The call blocks until cmu.exe finishes, because ExitCode can only be read after
                // the process has exited; the using block then disposes the process object.
                proc.WaitForExit();
                return proc.ExitCode;
            }
        }

        /// <summary>
        /// Gets the status of the specified cloud container <see cref="CmContainerInfo"/>
        /// </summary>
        /// <param name="containerInfo">cloud container to query</param>
        /// <returns>Container status</returns>
        public static CmCloudContainerStatus GetCloudContainerStatus(CmContainerInfo containerInfo)
        {
            _log.Debug("Entering GetCloudContainerStatus");
            global::CodeMeter.Api cmApi = new global::CodeMeter.Api();
            HCMSysEntry cmContainer = null;

            try
            {
                // The ArgumentException is thrown inside the try, so the catch below logs it and
                // the caller receives OtherError rather than an exception.
                if (containerInfo.ContainerType != CmContainerType.Cloud)
                {
                    throw new ArgumentException(
                        "The specified container " + containerInfo.UniqueSerial + " is not a cloud container.",
                        "containerInfo");
                }

                CmAccess2 accessData = new CmAccess2();
                accessData.Ctrl |= CmAccess.Option.NoUserLimit; // Access without user limit
                // The box mask, taken from the container type, and the serial number together
                // select the one container to open.
                accessData.BoxMask = (ushort)containerInfo.ContainerType;
                accessData.SerialNumber = containerInfo.Serial;
                _log.Debug("Querying CmAccess2");
                cmContainer = cmApi.CmAccess2(CmAccessOption.Local, accessData);

                // A null handle means the access failed. Only TargetNotFound maps to
                // ContainerNotFound; any other error code is thrown with its text and then turned
                // into OtherError by the catch.
                if (cmContainer == null)
                {
                    _log.Debug("Error occured");
                    var error = cmApi.CmGetLastErrorCode2();
                    _log.Debug($"Error occured: {error}");
                    if (error == ErrorCodes2.TargetNotFound)
                    {
                        return CmCloudContainerStatus.ContainerNotFound;
                    }

                    string lastError = cmApi.CmGetLastErrorText();
                    throw new Exception(String.Format("CmAccess2 returned {0}: {1}", error, lastError));
                }

                _log.Debug("Query successful");

                // The result of CmGetInfo is cast to CmCloudLicenseInfo, and a null result is
                // treated as a failure below.
                CmCloudLicenseInfo cloudLicenseInfo = (CmCloudLicenseInfo)cmApi.CmGetInfo(cmContainer, CmGetInfoOption.LicenseInfo);

                if (cloudLicenseInfo == null)
                {
                    _log.Debug("Info is null");
                    var ececode = cmApi.CmGetLastErrorCode2();
                    _log.Debug($"Error occured: {ececode}");
                    var text = cmApi.CmGetLastErrorText();
                    _log.Debug("Error occured: " + text);
                    throw new Exception($"CmGetInfo {ececode}: {text}");
                }

                _log.Debug("Info queried successfully");

                // The flags are tested in order, so InvalidCredentials takes precedence over
                // Deactivated when both are set; ConflictNoLink maps to Connected, and a status
                // with none of the three flags yields OtherError.
                if (cloudLicenseInfo.Status.HasFlag(CmBoxStatus.Flags.InvalidCredentials))
                {
                    return CmCloudContainerStatus.InvalidCredentials;
                }

                if (cloudLicenseInfo.Status.HasFlag(CmBoxStatus.Flags.Deactivated))
                {
                    return CmCloudContainerStatus.Deactivated;
                }

                if (cloudLicenseInfo.Status.HasFlag(CmBoxStatus.Flags.ConflictNoLink))
                {
                    return CmCloudContainerStatus.Connected;
                }

                return CmCloudContainerStatus.OtherError;
            }
            catch (Exception ex)
            {
                // Every exception raised in the try is logged with the container's unique serial
                // and reported as OtherError.
                _log.Error(ex, "Fehler beim Abrufen des Status von Container " + containerInfo.UniqueSerial);
                return CmCloudContainerStatus.OtherError;
            }
            finally
            {
                _log.Debug("Entering finally clause");
                // The handle is released only if CmAccess2 returned one, and this runs after each
                // return inside the try as well as after the catch.
                if (cmContainer != null)
                {
                    _log.Debug("Releasing handle");
                    cmApi.CmRelease(cmContainer);
                    _log.Debug("Handle released");
                    cmContainer = null;
                    cmApi = null;
                }
            }
        }

        /// <summary>
        /// Starts the CodeMeter control center (CodeMeterCC.exe)
        /// </summary>
        public static void StartCmControlCenter()
        {
            // The started process is not kept or awaited, so the caller gets no exit code.
            Process.Start(CmControlCenterPath);
        }

        /// <summary>
        /// Removes the cloud container with the provided unique serial
        /// </summary>
        /// <param name="uniqueSerial">unique cloud container serial</param>
        /// <returns>cmu.exe exit code</returns>
        public static int RemoveCmCloudContainer(string uniqueSerial)
        {
            using (var proc = new Process())
            {
                // Double quotes are removed from the serial before it is wrapped in quotes, so it
                // stays one argument; a null serial turns into an empty quoted argument.
                var pInfo = new ProcessStartInfo(CMU32Path, "--delete-cmcloud-credentials --serial \"" + uniqueSerial?.Replace("\"", string.Empty) + "\"") { CreateNoWindow = true };
                proc.StartInfo = pInfo;
                proc.Start();
                proc.WaitForExit();
                return proc.ExitCode;
            }
        }
    }
}
