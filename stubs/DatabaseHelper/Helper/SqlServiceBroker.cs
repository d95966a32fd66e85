// Stand-in for DatabaseHelper's Service Broker helper. SQL Server needs its broker enabled and a
// dependency listener started before query notifications arrive; PostgreSQL's LISTEN and NOTIFY,
// which TableChangeDetector uses, need neither, so both calls only check the connection.
using Npgsql;

namespace DatabaseHelper.Helper
{
    public static class SqlServiceBroker
    {
        public static void SetStatus(Database database, bool enabled)
        {
            database.Open().Dispose();
        }

        public static void StartSqlDepandency(string connectionString, string queue)
        {
            using (var connection = new NpgsqlConnection(connectionString))
            {
                connection.Open();
            }
        }
    }
}
