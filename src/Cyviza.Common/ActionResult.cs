/*
 * Three-way outcome of an action, keeping cancellation apart from failure.
 */
namespace Cyviza.Common
{
    public enum ActionResult
    {
        Success,
        Failure,
        Cancelled
    }
}
