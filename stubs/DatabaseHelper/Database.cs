// Stand-in for the suite's data-access library DatabaseHelper (not in this repository), whose
// server is SQL Server. It hands the SQL on to PostgreSQL at the server's address, port 5432,
// turning the SQL Server constructs that the suite's queries use into PostgreSQL's.
using System;
using System.Data;
using System.Text.RegularExpressions;
using Npgsql;

namespace DatabaseHelper
{
    public class Database
    {
        private string _posID;

        public string ConnectionString { get; private set; }

        public Database(string serverIP, string database, string user, string password)
        {
            ConnectionString = BuildConnectionString(serverIP, database, user, password);
            Open().Dispose();
        }

        /// <summary>
        /// Whether a connection to the database can be made.
        /// </summary>
        public static bool CheckConnection(string serverIP, string database, string user, string password)
        {
            try
            {
                using (var connection = new NpgsqlConnection(BuildConnectionString(serverIP, database, user, password)))
                {
                    connection.Open();
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The first column of the first row as text; empty when there is no row or the value is null.
        /// </summary>
        public string SelectOneValue(string sql)
        {
            using (var connection = Open())
            using (var command = new NpgsqlCommand(ToPostgreSql(sql), connection))
            {
                var value = command.ExecuteScalar();
                return value == null || value is DBNull ? string.Empty : value.ToString();
            }
        }

        public void ExecuteQuery(string sql)
        {
            using (var connection = Open())
            using (var command = new NpgsqlCommand(ToPostgreSql(sql), connection))
            {
                command.ExecuteNonQuery();
            }
        }

        public void SelectQuery(string sql, ref DataTable table)
        {
            using (var connection = Open())
            using (var adapter = new NpgsqlDataAdapter(ToPostgreSql(sql), connection))
            {
                adapter.Fill(table);
            }
        }

        /// <summary>
        /// Whether the POS table holds that POS with that type.
        /// </summary>
        public bool CheckPosType(string posID, int posType)
        {
            using (var connection = Open())
            using (var command = new NpgsqlCommand("SELECT COUNT(*) FROM POS WHERE POS_ID = @posID AND POS_TYPE = @posType", connection))
            {
                command.Parameters.AddWithValue("posID", posID ?? string.Empty);
                command.Parameters.AddWithValue("posType", posType);
                return Convert.ToInt32(command.ExecuteScalar()) > 0;
            }
        }

        /// <summary>
        /// Sets the POS that this connection works for.
        /// </summary>
        public void InitPOS(string posID)
        {
            _posID = posID;
        }

        /// <summary>
        /// Turns the SQL Server constructs that the suite's queries use into PostgreSQL's: TOP n
        /// into LIMIT n at the end of its own SELECT, ISNULL into COALESCE, getdate() into the local
        /// timestamp, DATEDIFF in minutes into the minute boundaries between the two, and + between
        /// two columns into joined text.
        /// </summary>
        private static string ToPostgreSql(string sql)
        {
            sql = Regex.Replace(sql, @"\bgetdate\(\s*\)", "LOCALTIMESTAMP", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bDATEDIFF\(\s*minute\s*,\s*([\w.]+)\s*,\s*([\w.]+)\s*\)",
                "(EXTRACT(EPOCH FROM date_trunc('minute', $2) - date_trunc('minute', $1)) / 60)", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bISNULL\(", "COALESCE(", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\b([A-Za-z_]\w*\.\w+)\s*\+\s*([A-Za-z_]\w*\.\w+)\b", "$1 || $2");
            Match top;
            while ((top = Regex.Match(sql, @"\bSELECT\s+TOP\s+(\d+)\s+", RegexOptions.IgnoreCase)).Success)
            {
                // The SELECT ends at the parenthesis that closes around it, or at the end.
                int start = top.Index + top.Length, end = start;
                for (int depth = 0; end < sql.Length; end++)
                {
                    if (sql[end] == '(')
                        depth++;
                    else if (sql[end] == ')' && depth-- == 0)
                        break;
                }
                sql = sql.Substring(0, top.Index) + "SELECT " + sql.Substring(start, end - start) + " LIMIT " + top.Groups[1].Value + sql.Substring(end);
            }
            return sql;
        }

        internal NpgsqlConnection Open()
        {
            var connection = new NpgsqlConnection(ConnectionString);
            connection.Open();
            return connection;
        }

        private static string BuildConnectionString(string serverIP, string database, string user, string password)
        {
            return new NpgsqlConnectionStringBuilder
            {
                Host = serverIP,
                Port = 5432,
                Database = database,
                Username = user,
                Password = password
            }.ConnectionString;
        }
    }
}
