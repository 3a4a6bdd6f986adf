/*
 * Tuning values for chunked transfer statistics. GetDefault returns an instance with every value
 * left at zero.
 */
using System;

namespace Cyviza.Common.IO
{
    public class TransferParameters
    {
        /// <summary>
        /// Size of the window of recent chunks that TransferStats averages to get its current rate.
        /// </summary>
        public Int32 NoChunksToConsider { get; set; }
        public Int32 DesiredTransferTimePerChunk { get; set; }
        public Int32 ChunkSizeResampleInterval { get; set; }
        public Int32 MaxChunkSize { get; set; }

        public static TransferParameters GetDefault()
        {
            TransferParameters settings = new TransferParameters();
                                   
            return settings;
        }

    }
}
