/*
 * Direction that reported progress moves in: forward or backward.
 */
namespace Cyviza.Common.ProgressReporting
{
    public enum ProgressDirection
    {
        Forward,
        Backward
    }
}
