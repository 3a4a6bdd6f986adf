/*
 * Accumulates the size and duration of each chunk of a transfer whose total length is known. From
 * these it derives totals, remaining bytes, rates and an estimated finish time. The totals cover
 * every chunk, while the recent rate and the time estimate use only a queue of the last
 * NoChunksToConsider chunks. TransferStatsRecorder feeds it through AddChunk.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Cyviza.Common.IO
{
    public class TransferStats
    {
        public TransferParameters Settings { get; private set; }
        public TimeSpan TotalTimeElapsed { get; private set; }
        public Int64 TotalBytesTransfered { get; internal set; }
        public Int64 TotalLength { get; private set; }
        private Queue<Chunk> _Chunks;

        public TransferStats(Int64 length)
            : this(length, TransferParameters.GetDefault())
        { }


        public TransferStats(Int64 length, TransferParameters settings)
        {
            Settings = settings;
            // The capacity is only an initial size; with default parameters it is zero and the
            // queue grows as needed.
            _Chunks = new Queue<Chunk>(settings.NoChunksToConsider);

            TotalTimeElapsed = TimeSpan.Zero;
            TotalLength = length;
        }

        public void AddChunk(Int32 chunkSize, TimeSpan transferedIn)
        {
            _Chunks.Enqueue(new Chunk(chunkSize, transferedIn));

            // Keeps at most NoChunksToConsider entries: with 3, a fourth chunk pushes out the
            // oldest. With 0, each chunk is dropped at once and the window stays empty.
            if (_Chunks.Count > Settings.NoChunksToConsider)
                _Chunks.Dequeue();

            TotalBytesTransfered += chunkSize;
            TotalTimeElapsed += transferedIn;
        }

        public Int64 BytesRemaining
        {
            get
            {                
                return TotalLength - TotalBytesTransfered;
            }
        }

        public Double TransferRateForConsideredChunks 
        {
            get
            {                
                Int32 bytesTransfered = 0;
                TimeSpan timeElapsed = TimeSpan.Zero;

                foreach (Chunk chunk in _Chunks)
                {
                    bytesTransfered += chunk.ChunkSize;
                    timeElapsed += chunk.TransferedIn;
                }

                // An empty window gives 0 divided by 0 seconds, which is NaN. Chunks of 1000 and
                // 3000 bytes taking 1 s each give 2000 bytes per second.
                return bytesTransfered / timeElapsed.TotalSeconds;
            }
        }

        public Double TotalTransferRate
        {
            get
            {
                // Zero elapsed time yields NaN or infinity, because double division does not
                // throw.
                return TotalBytesTransfered / TotalTimeElapsed.TotalSeconds;
            }

        }

        public TimeSpan TimeRemaining
        {
            get
            {
                double rate = this.TransferRateForConsideredChunks;

                // nothing transfered in the considered chunks yet: the time remaining is not known
                if (double.IsNaN(rate) || rate == 0)
                    return TimeSpan.MaxValue;

                // For example, 10000 bytes left at 2000 bytes per second gives 5 seconds.
                return TimeSpan.FromSeconds(this.BytesRemaining / rate);
            }
        }

        public DateTime TransferCompleteDate
        {
            get
            {
                TimeSpan timeRemaining = this.TimeRemaining;

                // MaxValue marks an unknown estimate and is passed through rather than added to
                // Now, because adding it would overflow and throw.
                return timeRemaining == TimeSpan.MaxValue ? DateTime.MaxValue : DateTime.Now + timeRemaining;
            }
        }
    }

    /// <summary>
    /// One window entry: the bytes sent and the time they took.
    /// </summary>
    internal struct Chunk
    {
        public Int32 ChunkSize { get; set; }
        public TimeSpan TransferedIn { get; set; }

        public Chunk(Int32 chunkSize, TimeSpan transferedIn) : this()
        {
            this.ChunkSize = chunkSize;
            this.TransferedIn = transferedIn;
        }

    }
}
