using Cyviza.Common.ProgressReporting; 

namespace Cyviza.Common.Installation
{
    /// <summary>
    /// Represents the Started event handler.
    /// </summary>
    /// <param name="sender">The event sender.</param>
    /// <param name="e">The event arguments.</param>
    public delegate void StartedEventHandler(object sender, MsiProgressEventArgs e);
}
