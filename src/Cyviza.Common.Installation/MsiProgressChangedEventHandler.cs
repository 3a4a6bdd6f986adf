using Cyviza.Common.ProgressReporting; 

namespace Cyviza.Common.Installation
{
    /// <summary>
    /// Represents the ProgresChanged event handler.
    /// </summary>
    /// <param name="sender">The event sender.</param>
    /// <param name="e">The event arguments.</param>
    public delegate void MsiProgressChangedEventHandler(object sender, MsiProgressEventArgs e);
}
