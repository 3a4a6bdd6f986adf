/*
 * Outcome of a WCF file transfer: completed or cancelled.
 */
namespace Cyviza.Common.WCF
{
    public enum FileTransferResult
    {
        Success,
        Cancelled
    }
}
