/*
 * Checks the downloader's command-line handling through Downloader.Run, which returns the exit
 * code and the captured output.
 */
using Xunit;

namespace Cyviza.Tests
{
    public class UsageTests
    {
        [Fact]
        public void MissingOrUnknownOptionsPrintUsageAndErrorsAndExitWithInvalidParameter()
        {
            var (exitCode, output) = Downloader.Run(null);
            Assert.Equal(1, exitCode);
            Assert.Contains("Cyviza ControlCenter Downloader", output);
            Assert.Contains("/pass", output);
            Assert.Contains("Missing required option \"user\"", output);

            (exitCode, output) = Downloader.Run(null, "/user:a", "/pass:b", "/bogus:c");
            // With an unknown option, exit code 1 still results, and only the remaining missing
            // option "Target" is reported.
            Assert.Equal(1, exitCode);
            Assert.Contains("Missing required option \"Target\"", output);
            Assert.Contains("Unknown option \"bogus\"", output);
            Assert.DoesNotContain("Missing required option \"user\"", output);
        }
    }
}
