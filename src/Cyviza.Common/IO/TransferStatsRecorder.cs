/*
 * Times each chunk of a transfer with a stopwatch and records it into a TransferStats. Calls are
 * meant to alternate: BeginTransfer restarts timing, and EndTransfer stops it, adds a chunk with
 * the given byte count and returns the chunk's time.
 */
using System;
using System.Diagnostics;

namespace Cyviza.Common.IO
{
    public class TransferStatsRecorder
    {
        public TransferStats Stats { get; private set; }
        private Stopwatch _Watch { get; set; }

        public TransferStatsRecorder(Int64 length)
            : this(length, TransferParameters.GetDefault())
        { }

        public TransferStatsRecorder(Int64 length, TransferParameters settings)
        {
            Stats = new TransferStats(length, settings);
            _Watch = new Stopwatch();
        }

        public void BeginTransfer()
        {
            // Reset before Start, so each chunk's time excludes the time of earlier chunks.
            _Watch.Reset();
            _Watch.Start();
        }

        public TimeSpan EndTransfer(Int32 bytesTransfered)
        {
            _Watch.Stop();

            Stats.AddChunk(bytesTransfered, _Watch.Elapsed);

            return _Watch.Elapsed;
        }
    }
}
