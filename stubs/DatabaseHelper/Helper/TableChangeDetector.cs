// Stand-in for DatabaseHelper's table change detector. On SQL Server it uses query notifications;
// here a trigger on the table NOTIFYs the operation and a connection LISTENs for it.
using System;
using System.Data.SqlClient;
using System.Threading;
using Npgsql;

namespace DatabaseHelper.Helper
{
    public class TableChangeDetector
    {
        private readonly Database _database;
        private readonly string _tableName;

        /// <summary>
        /// Raised on each INSERT, UPDATE or DELETE statement on the table.
        /// </summary>
        public event Action<TableChangedArgs> TableChanged;

        /// <summary>
        /// Raised when the listening connection had to be made again, so that changes may have been missed.
        /// </summary>
        public event Action SqlReset;

        public TableChangeDetector(Database database, string tableName)
        {
            _database = database;
            _tableName = tableName.ToLowerInvariant();
        }

        public void Begin()
        {
            _database.ExecuteQuery(
                "CREATE OR REPLACE FUNCTION notify_table_change() RETURNS trigger AS $$ " +
                "BEGIN PERFORM pg_notify(lower(TG_TABLE_NAME), TG_OP); RETURN NULL; END $$ LANGUAGE plpgsql; " +
                "DROP TRIGGER IF EXISTS " + _tableName + "_changed ON " + _tableName + "; " +
                "CREATE TRIGGER " + _tableName + "_changed AFTER INSERT OR UPDATE OR DELETE ON " + _tableName +
                " FOR EACH STATEMENT EXECUTE PROCEDURE notify_table_change();");
            new Thread(Listen) { IsBackground = true }.Start();
        }

        private void Listen()
        {
            bool reconnecting = false;
            while (true)
            {
                try
                {
                    using (var connection = _database.Open())
                    {
                        connection.Notification += (sender, e) =>
                            TableChanged?.Invoke(new TableChangedArgs(e.Payload == "INSERT" ? SqlNotificationInfo.Insert
                                : e.Payload == "UPDATE" ? SqlNotificationInfo.Update : SqlNotificationInfo.Delete));
                        using (var command = new NpgsqlCommand("LISTEN " + _tableName, connection))
                        {
                            command.ExecuteNonQuery();
                        }
                        if (reconnecting)
                            SqlReset?.Invoke();
                        while (true)
                            connection.Wait();
                    }
                }
                catch
                {
                    reconnecting = true;
                    Thread.Sleep(1000);
                }
            }
        }

        public class TableChangedArgs
        {
            public SqlNotificationInfo SqlChangeType { get; private set; }

            internal TableChangedArgs(SqlNotificationInfo changeType)
            {
                SqlChangeType = changeType;
            }
        }
    }
}
