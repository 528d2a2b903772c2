/*
 * Checks that "list" prints the resolver, transfer and connector plugins, both from the app folder
 * and from the temp folder with a stray text file among the plugins.
 */
using System.IO;
using Xunit;

namespace Elledex.Tests
{
    public class StartTests
    {
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ListPrintsThePluginsThatInitLoaded(bool fromAnotherDirectoryWithATextFileAmongThePlugins)
        {
            // In the true case, a text file is placed among the plugins so that listing must still
            // succeed when a non-plugin file is present.
            var textFile = Path.Combine(AppRunner.AppDir, "Plugins", "readme.txt");
            if (fromAnotherDirectoryWithATextFileAmongThePlugins)
            {
                File.WriteAllText(textFile, "plug-ins");
            }
            try
            {
                var (exitCode, output) = fromAnotherDirectoryWithATextFileAmongThePlugins ? AppRunner.RunIn(Path.GetTempPath(), "list") : AppRunner.Run("list");

                Assert.True(exitCode == 0, output);
                Assert.Contains("LisDataResolver\t00000000-f8a0-45af-976d-7d52e21ec847", output);
                Assert.Contains("LisDataTransfer\tMariaDB", output);
                Assert.Contains("InstrumentConnector\t", output);
            }
            finally
            {
                // File.Delete does not throw when the file is absent, so this cleanup also works
                // in the false case.
                File.Delete(textFile);
            }
        }
    }
}
