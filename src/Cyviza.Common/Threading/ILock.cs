/*
 * Lock contract with an optional timeout and a read or write mode.
 */
namespace Cyviza.Common.Threading
{
    public interface ILock
    {
        void Lock();

        void Lock(int timeout);

        void Lock(LockType lockType, int timeout);

        void Unlock();
    }
}
