/*
 * Formats a transfer rate, a remaining time and a file size as display strings.
 */
using System;

namespace Cyviza.Common.Text
{
    public interface ITransferStringFormatter
    {
        string GetTransferRateString(Double transferRate);

        string GetTimeRemainingString(TimeSpan timeRemaining);

        string GetFileSizeString(Int64 fileSize);
    }
}
