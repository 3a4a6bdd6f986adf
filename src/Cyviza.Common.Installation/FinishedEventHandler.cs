using Cyviza.Common.ProgressReporting; 

namespace Cyviza.Common.Installation
{
    /// <summary>
    /// Represents the Finished event handler.
    /// </summary>
    /// <param name="sender">The event sender.</param>
    /// <param name="e">The event arguments.</param>
    public delegate void FinishedEventHandler(object sender, MsiProgressEventArgs e);
}
