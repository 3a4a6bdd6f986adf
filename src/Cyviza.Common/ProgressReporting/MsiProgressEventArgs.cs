namespace Cyviza.Common.ProgressReporting
{
    /// <summary>
    /// Reports the progress of an installation as a number of completed steps.
    /// </summary>
    public class MsiProgressEventArgs : ProgressEventArgs
    {
        public MsiProgressEventArgs()
        {
        }

        public MsiProgressEventArgs(int current, int total)
        {
            // A total of zero gives 0 instead of infinity or NaN; 3 of 8 gives 37.5.
            PercentComplete = total == 0 ? 0 : current * 100.0 / total;
        }
    }
}
