/*
 * Handler signature for progress events: a sender plus progress arguments.
 */
using Cyviza.Common.ProgressReporting;

namespace Cyviza.Common.IO
{
    public delegate void ProgressReportDelegate(object sender, ProgressEventArgs args);
}
