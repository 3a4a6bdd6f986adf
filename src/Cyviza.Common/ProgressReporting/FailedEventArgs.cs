using System;

namespace Cyviza.Common.ProgressReporting
{
    /// <summary>
    /// Reports the failure of an operation.
    /// </summary>
    public class FailedEventArgs : EventArgs
    {
        /// <summary>
        /// The exception is stored as given; null is not rejected.
        /// </summary>
        public FailedEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; private set; }
    }
}
