using Microsoft.Win32;

namespace Cyviza.Common.Configuration
{
    public enum PersistLayer
    {
        // NOTE: These correspond to HKEY_CURRENT_USER respectively
        // HKEY_LOCAL_MACHINE from winreg.h
        // #define HKEY_CLASSES_ROOT           (( HKEY ) (ULONG_PTR)((LONG)0x80000000) )
        // #define HKEY_CURRENT_USER           (( HKEY ) (ULONG_PTR)((LONG)0x80000001) )
        // #define HKEY_LOCAL_MACHINE          (( HKEY ) (ULONG_PTR)((LONG)0x80000002) )
        CurrentUser = (int)RegistryHive.CurrentUser,
        /// <summary>
        /// Values equal the RegistryHive members, so a layer casts straight to RegistryHive; keep
        /// them aligned.
        /// </summary>
        LocalMachine = (int)RegistryHive.LocalMachine
    }
}
