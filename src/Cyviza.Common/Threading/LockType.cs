/*
 * Lock mode to request: read or write.
 */
namespace Cyviza.Common.Threading
{
    public enum LockType
    {
        Read,
        Write
    }
}
