/*
 * Event arguments carrying a TransferStats reference for progress handlers.
 */
using System;

namespace Cyviza.Common.IO
{
    public class TransferStatsEventArgs : EventArgs
    {
        public TransferStats Stats { get; set; }

        public TransferStatsEventArgs(TransferStats stats) : base()
        {
            this.Stats = stats;
        }
    }
}
