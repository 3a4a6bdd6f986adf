using System;
using System.IO;
using System.ServiceModel;
using Cyviza.Common.ProgressReporting;

namespace Cyviza.Common.WCF
{
    /// <summary>
    /// A file transfer as the streaming services return it: the file's name and length travel as headers,
    /// its bytes as the streamed body. <see cref="Receive"/> stores them in <see cref="LocalFile"/>.
    /// </summary>
    [MessageContract]
    public class WcfFileTransfer : IDisposable
    {
        [MessageHeader]
        public string RemoteFileName { get; set; }

        [MessageHeader]
        public long StreamLength { get; set; }

        [MessageBodyMember]
        public Stream TransferStream { get; set; }

        public string LocalFile { get; set; }

        /// <summary>
        /// When set, the bytes are received into a temporary file that replaces LocalFile once complete.
        /// </summary>
        public bool UseTempTransferBuffer { get; set; }

        public Action<ProgressEventArgs> ProgressCallback { get; set; }

        public void Receive()
        {
            // The folder of LocalFile is created first, so a caller can download into a new
            // subfolder without preparing it.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(LocalFile)));
            // With the buffer, an interrupted transfer leaves LocalFile as it was, and only the
            // ".part" file is incomplete.
            string target = UseTempTransferBuffer ? LocalFile + ".part" : LocalFile;

            using (var output = File.Create(target))
            {
                var buffer = new byte[81920];
                long received = 0;
                int lastPercent = -1;
                int read;
                do
                {
                    read = TransferStream.Read(buffer, 0, buffer.Length);
                    output.Write(buffer, 0, read);
                    received += read;

                    // 100 only once the stream has ended
                    int percent = read == 0 ? 100 : StreamLength > 0 ? (int)Math.Min(99, received * 100 / StreamLength) : 0;
                    // Only rises are reported, so each value fires at most once. For example, 150
                    // of 200 bytes gives 75, and a StreamLength of 0 reports 0 until the final
                    // 100.
                    if (percent > lastPercent)
                    {
                        lastPercent = percent;
                        ProgressCallback?.Invoke(new ProgressEventArgs { PercentComplete = percent });
                    }
                }
                while (read > 0);
            }

            if (UseTempTransferBuffer)
            {
                // The overwrite flag lets the finished file replace an existing LocalFile.
                File.Move(target, LocalFile, true);
            }
        }

        public void Dispose()
        {
            // Only the received stream is disposed; the written file stays.
            TransferStream?.Dispose();
        }
    }
}
