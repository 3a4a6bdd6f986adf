/*
 * Two-valued enum, where Local is the default value zero.
 */
namespace Cyviza.Common.Installation.Licencing.CodeMeter
{
    public enum Location
    {
        Local,
        LAN 
    }
}
