/*
 * Holds static debugging switches for the installer; both public flags start as false, and any
 * code may change them at run time.
 */
namespace Cyviza.Common.Installation
{
    public static class Debugging
    {
        public static bool MSI_LOGGING_ENABLED = false;

        public static bool MSI_ATTACH_TO_PROGRESS_EVENT = false;

        public static bool USE_LOCAL_WCF_DEBUG_SERVER
        {
            get
            {
                return false;
            }
            set
            {
                _isDebugging = value;
            }
        }
        private static bool _isDebugging = false;
    }
}
