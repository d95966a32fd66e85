/*
 * Drives Coordinator's Upgrade and Client against the fixture's update server and a PostgreSQL
 * database on 127.0.0.1. Each Upgrade test first rewrites its own POS row through Query, so its
 * version starting point is known, then checks version comparison, which files Run copies and
 * which version it records. INI.ReadSection is checked on a string alone.
 */
using System;
using System.IO;
using Coordinator;
using Coordinator.Helpers;
using Npgsql;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Through the stand-in server and the stand-in database (PostgreSQL on 127.0.0.1), with an X
    /// display for the progress form.
    /// </summary>
    [Collection("server")]
    public class UpgradeTests
    {
        private static readonly DatabaseHelper.Database Database = new DatabaseHelper.Database("127.0.0.1", "POPSR",
            Coordinator.Properties.Settings.Default.DatabaseUser, Coordinator.Properties.Settings.Default.DatabasePassword);

        internal static object Query(string sql, params object[] values)
        {
            using (var connection = new NpgsqlConnection(Database.ConnectionString))
            using (var command = new NpgsqlCommand(sql, connection))
            {
                connection.Open();
                for (int i = 0; i < values.Length; i++)
                {
                    command.Parameters.AddWithValue("p" + i, values[i]);
                }
                return command.ExecuteScalar();
            }
        }

        private static Upgrade CreateUpgrade(string posID, string currentVersion)
        {
            // Delete before insert so a rerun doesn't hit the earlier row.
            Query("DELETE FROM POS WHERE POS_ID = @p0", posID);
            Query("INSERT INTO POS (POS_ID, POS_TYPE, CURRENTVERSION) VALUES (@p0, 4, @p1)", posID, currentVersion);
            return new Upgrade("127.0.0.1", "QDS", posID);
        }

        [Fact]
        public void InitRegistersThePOSWithTheServer()
        {
            var output = Console.Out;
            var server = new StringWriter();
            // Synchronized because the server writes from other threads; the loop below polls up
            // to 50 times 100 ms, about 5 seconds, for the registration line.
            Console.SetOut(TextWriter.Synchronized(server));
            try
            {
                Client.Init("127.0.0.1", "QDS", "905");
                for (int i = 0; i < 50 && !server.ToString().Contains("register 905"); i++)
                {
                    System.Threading.Thread.Sleep(100);
                }
            }
            finally
            {
                Console.SetOut(output);
            }
            Assert.Contains("register 905", server.ToString());
        }

        [Fact]
        public void CanRunCoordinatorOnlyWithANewerVersion()
        {
            Assert.True(CreateUpgrade("901", "1.0.0.1").CanRunCoordinator);
            Assert.False(CreateUpgrade("902", "1.0.0.3").CanRunCoordinator);
        }

        [Fact]
        public void RunAppliesTheNewerVersionsAndRecordsOnlyTheOnesAppliedInFull()
        {
            var baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // Removes copies from earlier runs so the checks below see only what this Run wrote.
            File.Delete(Path.Combine(baseDirectory, "qds_1002.txt"));
            File.Delete(Path.Combine(baseDirectory, "qds_1003.txt"));
            var upgrade = CreateUpgrade("903", "1.0.0.1");

            upgrade.Run();

            Assert.Equal("version 1002", File.ReadAllText(Path.Combine(baseDirectory, "qds_1002.txt")));
            Assert.Equal("version 1003", File.ReadAllText(Path.Combine(baseDirectory, "qds_1003.txt")));
            // other_1002.txt sits in the [OTHER] section, not QDS, so it must not be copied.
            Assert.False(File.Exists(Path.Combine(baseDirectory, "other_1002.txt")));
            Assert.False(File.Exists(Path.Combine(baseDirectory, "..", "outside_1003.txt")));
            // 1003 lists a file outside the folder, so only 1002 was applied in full.
            Assert.Equal("1.0.0.2", Query("SELECT CURRENTVERSION FROM POS WHERE POS_ID = @p0", "903"));
        }

        [Fact]
        public void HasSubscriptionIsRefusedByTheLicenceService()
        {
            Assert.False(CreateUpgrade("904", "1.0.0.1").HasSubscription("any-key"));
        }

        [Fact]
        public void ReadSectionReturnsOnlyTheLinesOfThatSection()
        {
            // The padded " q1.dll " must come back trimmed, and [B] ends the QDS section.
            var ini = string.Join(Environment.NewLine, "[A]", "a.dll", "[QDS]", " q1.dll ", "q2.dll", "[B]", "b.dll");
            Assert.Equal(new[] { "q1.dll", "q2.dll" }, INI.ReadSection(ini, "QDS"));
            Assert.Empty(INI.ReadSection(ini, "MISSING"));
        }
    }
}
