using System;
using System.Runtime.Serialization;

namespace Cyviza.Common.ProgressReporting
{
    /// <summary>
    /// Reports the progress of an operation.
    /// </summary>
    [DataContract]
    public class ProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the completed part in percent (0..100).
        /// </summary>
        [DataMember]
        public double PercentComplete { get; set; }
    }
}
