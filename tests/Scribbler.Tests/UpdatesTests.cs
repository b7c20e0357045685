using Atomic.Api;
using Scribbler.ApiCalls;
using Xunit;

namespace Scribbler.Tests
{
    public class UpdatesTests
    {
        [Fact]
        public void CheckForUpdatesAnswersFromTheStandInAndNullWhenItIsStopped()
        {
            ConstantValues.AtomicSribblerCurrentVersion = "4.4";
            var listener = VendorApi.Program.Start(5081);
            var answer = new Updates().CheckForUpdates();
            listener.Close();

            Assert.Equal("4.4", answer.LatestVersion);
            Assert.Null(new Updates().CheckForUpdates());
        }
    }
}
