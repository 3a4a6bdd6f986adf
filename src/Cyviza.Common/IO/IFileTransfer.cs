using Cyviza.Common.ProgressReporting;

namespace Cyviza.Common.IO
{
    /// <summary>
    /// Represents an abstract file transfer.
    /// </summary>
    public interface IFileTransfer
    {
        #region Methods

        /// <summary>
        /// Starts the receiving of the file.
        /// </summary>
        void Receive();

        /// <summary>
        /// Start the sending of the file.
        /// </summary>
        void Send();

        #endregion

        #region Properties

        /// <summary>
        /// Abstract way to ask for the cancellation of the file transfer.
        /// </summary>
        bool CancellationPending { get; set; }

        #endregion

        #region Events

        /// <summary>
        /// Event for reporting FileTransfer's progress (if bytes transfered).
        /// </summary>
        event ProgressReportDelegate BytesTransfered;

        /// <summary>
        /// Event for reporting FileTransfer's progress (if percentage changed).
        /// </summary>
        event ProgressReportDelegate PercentageChanged;

        /// <summary>
        /// Event for signaling the end of the transfer.
        /// </summary>
        event ProgressReportDelegate Finished;

        #endregion

        #region Option Properties

        /// <summary>
        /// Specifies the reporting interval for percentage progress reports.
        /// </summary>
        int ProgressPercentageReportingInterval { get; set; }

        /// <summary>
        /// Specifies how many bytes must have been transfered between two progress reports for the ProgressEventArgs to be fired.
        /// </summary>
        int BytesTransferedReportingInterval { get; set; }

        /// <summary>
        /// Gets/sets the local file path.
        /// </summary>
        string LocalFile { get; set; }

        #endregion
    }
}
