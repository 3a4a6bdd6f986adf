/*
 * Contract for objects that can reload their state on request.
 */
namespace Cyviza.Common
{
    public interface IReloadable
    {        
        void Reload();
    }
}
