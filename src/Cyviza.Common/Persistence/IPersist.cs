/*
 * Contract for holding one instance of T that can be loaded and saved.
 */
namespace Cyviza.Common.Persistence
{
    public interface IPersist<T>
    {
        T Instance { get; set; }

        void Load();

        void Save();
    }
}
