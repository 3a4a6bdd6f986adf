// Stand-in for the CodeMeter runtime's .NET API (CodeMeter.Api): the licence device and its runtime are not here.
// Only the members that CmHelper calls; it answers as a machine without CodeMeter containers:
// CmAccess2 returns null and the last error is TargetNotFound.
namespace CodeMeter
{
    public class HCMSysEntry
    {
    }

    public enum CmAccessOption
    {
        Local
    }

    public enum CmGetInfoOption
    {
        LicenseInfo
    }

    public enum ErrorCodes2
    {
        NoError = 0,
        TargetNotFound = 200
    }

    public static class CmAccess
    {
        [System.Flags]
        public enum Option
        {
            None = 0,
            NoUserLimit = 0x100
        }
    }

    public class CmAccess2
    {
        public CmAccess.Option Ctrl { get; set; }
        public ushort BoxMask { get; set; }
        public uint SerialNumber { get; set; }
    }

    public static class CmBoxStatus
    {
        [System.Flags]
        public enum Flags
        {
            None = 0,
            InvalidCredentials = 1,
            Deactivated = 2,
            ConflictNoLink = 4
        }
    }

    public class CmCloudLicenseInfo
    {
        public CmBoxStatus.Flags Status { get; set; }
    }

    public class Api
    {
        private ErrorCodes2 _lastError = ErrorCodes2.NoError;

        public HCMSysEntry CmAccess2(CmAccessOption option, CmAccess2 accessData)
        {
            _lastError = ErrorCodes2.TargetNotFound;
            return null;
        }

        public object CmGetInfo(HCMSysEntry entry, CmGetInfoOption option)
        {
            _lastError = ErrorCodes2.TargetNotFound;
            return null;
        }

        public ErrorCodes2 CmGetLastErrorCode2() => _lastError;

        public string CmGetLastErrorText() => _lastError == ErrorCodes2.NoError ? string.Empty : "No CodeMeter container found.";

        public bool CmRelease(HCMSysEntry entry) => true;
    }
}
