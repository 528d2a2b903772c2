using Xunit;

namespace Elledex.Tests
{
    public class StartTests
    {
        [Fact]
        public void ListPrintsThePluginsThatInitLoaded()
        {
            var (exitCode, output) = AppRunner.Run("list");

            Assert.True(exitCode == 0, output);
            Assert.Contains("LisDataResolver\t00000000-f8a0-45af-976d-7d52e21ec847", output);
            Assert.Contains("LisDataTransfer\tMariaDB", output);
            Assert.Contains("InstrumentConnector\t", output);
        }
    }
}
