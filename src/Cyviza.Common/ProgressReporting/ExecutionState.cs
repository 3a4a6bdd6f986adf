/*
 * Execution stages reported with progress: in progress or beginning a script.
 */
namespace Cyviza.Common.ProgressReporting
{
    public enum ExecutionState
    {
        InProgress,
        BeginScript
    }
}
