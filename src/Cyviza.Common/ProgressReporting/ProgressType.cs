/*
 * Kind of operation a progress report belongs to; the default value is Undefined.
 */
namespace Cyviza.Common.ProgressReporting
{
    public enum ProgressType
    {
        Undefined,
        FileTransfer,
        Installation
    }
}
