/*
 * Contract pairing a current value with a previous one, for undo or commit.
 */
namespace Cyviza.Common
{
    public interface IUndoable<T>
    {
        T Current { get; set; }
        T Previous { get; }
        void Undo();
        void Commit();
        bool HasChanged { get; }
    }
}
