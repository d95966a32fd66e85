/*
 * Checks the parts of QueueDisplay that need no WPF: the serverIP.ini write and read round trip in
 * ServerConfiguration, and how ServingCheck.Text picks the check number or the table name from a
 * global setting.
 */
using System;
using System.IO;
using QueueDisplay.Helpers;
using QueueDisplay.Model;
using QueueDisplay.Properties;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The parts of QueueDisplay that run without WPF.
    /// </summary>
    public class QueueDisplayTests
    {
        [Fact]
        public void ServerConfigurationIsReadOnlyWhenItHasExactlyTwoLines()
        {
            ServerConfiguration.WriteServerConfig("12", "127.0.0.1");
            Assert.Equal(Tuple.Create("12", "127.0.0.1"), ServerConfiguration.ReadServerConfig());

            // A third line makes the file invalid, so ReadServerConfig must give null rather than
            // the first two lines.
            File.WriteAllLines("serverIP.ini", new[] { "12", "127.0.0.1", "extra" });
            Assert.Null(ServerConfiguration.ReadServerConfig());

            ServerConfiguration.DeleteServerConfig();
            Assert.Null(ServerConfiguration.ReadServerConfig());
        }

        [Fact]
        public void CheckTextShowsTheTableNameOnlyForDineInWhenSet()
        {
            var dineIn = new ServingCheck { BusiType = "D", CheckNo = "00012", TableName = "T5" };
            var takeOut = new ServingCheck { BusiType = "T", CheckNo = "00013", TableName = "T6" };

            // Settings.Default is shared state; take-out checks keep their number even with the
            // flag on.
            Settings.Default.TableNameInstead = true;
            Assert.Equal("T5", dineIn.Text);
            Assert.Equal("00013", takeOut.Text);

            Settings.Default.TableNameInstead = false;
            Assert.Equal("00012", dineIn.Text);
        }
    }
}
