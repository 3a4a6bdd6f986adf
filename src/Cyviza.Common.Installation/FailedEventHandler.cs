using Cyviza.Common.ProgressReporting; 

namespace Cyviza.Common.Installation
{
    /// <summary>
    /// Represents the Failed event handler.
    /// </summary>
    /// <param name="sender">The event sender.</param>
    /// <param name="e">The event arguments.</param>
    public delegate void FailedEventHandler(object sender, FailedEventArgs e);
}
