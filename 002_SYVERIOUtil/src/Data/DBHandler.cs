/*
 * Wraps one open SQLite or SQL Server connection and runs parameterised statements on it. The
 * Create methods check the database name and call the private constructor. The constructor picks
 * the connection type, builds the connection string and opens the connection at once; the
 * finalizer closes it. InsertData and GetReader turn {n} placeholders into @pn parameters, make
 * sure the connection is usable, and try each command twice, reopening the connection between
 * tries. Errors are logged unless DisableLogging is set.
 */
using System;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;
using SYVERIO.Util.Log;
using System.Data.SqlClient;

namespace SYVERIO.Util.Data {
    public class DBHandler {
        private string _connectionString;
        private IDbConnection _conn;
        private DBHandler(DBType type, string server, string dbName, string user, string password) {
            if (dbName == null) {
                throw new Exception("NULL dbName received");
            }
            DBType = type;
            Server = server;
            Database = dbName;
            User = user;
            Password = password;
            DisableLogging = false;
            // SQL Server gets a SqlConnection and MySQL throws NotSupportedException; SQLite, or
            // any other value, gets a SqliteConnection.
            switch (type) {
                case DBType.SQLServer:
                    _conn = new SqlConnection(ConnectionString);
                    break;
                case DBType.MySQL:
                    throw new NotSupportedException();
                case DBType.SQLite:
                default:
                    _conn = new SqliteConnection(ConnectionString);
                    break;
            }

            // The connection is opened here, so a failure to open surfaces from Create.
            Open();
        }

        /// <summary>
        /// Force close the DB connection in case user forgot about that.
        /// </summary>
        ~DBHandler() {
            ForceClose();
        }


        public static DBHandler Create(string dbName) {
            return Create(DBType.SQLite, dbName);
        }

        public static DBHandler Create(DBType type, string dbname) {
            // Server, user and password are null, which leaves them out of the connection string.
            return Create(type, null, dbname, null, null);
        }

        public static DBHandler Create(DBType type, string server, string database, string user, string password) {
            if (database == null) {
                throw new ArgumentException("Database cannot be null");
            }
            return new DBHandler(type, server, database, user, password);
        }

        public DBType DBType { get; private set; }

        public string Server { get; private set; }

        public string Database { get; private set; }

        private string User { get; set; }

        private string Password { get; set; }

        #region Public Members
        /// <summary>
        /// Disable logging errors if they occur.
        /// </summary>
        public bool DisableLogging { get; set; }

        /// <summary>
        /// Format of connection string depends on database type.
        /// </summary>
        private string ConnectionString {
            get {
                if (_connectionString == null) {
                    switch (DBType) {
                        case DBType.SQLServer:
                        case DBType.MySQL:
                            // Each part is added only when it is set: Server "srv", Database "db",
                            // User "app" and no password give "Server=srv;Database=db;User
                            // ID=app;". The result is cached in _connectionString.
                            _connectionString = (Server == null ? "" : ("Server=" + Server + ";")) + "Database=" + Database + ";" +
                                                 (User == null ? "" : ("User ID=" + User + ";")) +
                                                 (Password == null ? "" : ("Password=" + Password + ";"));
                            break;
                        case DBType.SQLite:
                        default:
                            _connectionString = @"Data Source=" + Database;
                            break;
                    }
                }
                return _connectionString;
            }
        }


        // Open Connection
        private void Open() {
            // Only a fully Closed connection may be opened; any other state throws
            // DBConcurrencyException.
            if (_conn.State != ConnectionState.Closed) {
                throw new DBConcurrencyException("DB Connection already open and in state: " + _conn.State);
            }
            _conn.Open();
        }

        private void ForceClose() {
            if (_conn == null) {
                return;
            }
            // Close failures are logged rather than thrown, so a failed close does not stop the
            // reopen that follows in VerifyConnection.
            try {
                _conn.Close();
            } catch (Exception x) {
                if (!DisableLogging) {
                    Log.Log.Error("Unable to close Connection", x);
                }
            }
        }

        private void VerifyConnection() {
            // A Broken flag or a Closed state triggers a close followed by a reopen.
            if (_conn == null ||
                (_conn.State & ConnectionState.Broken) == ConnectionState.Broken ||
                _conn.State == ConnectionState.Closed) {
                ForceClose();
                Open();
            }
        }

        //
        // Insert Data
        //
        public int InsertData(string sql) {
            return InsertData(sql, null);
        }

        // Each {n} in sql, or '{n}' standing alone in quotes, becomes the parameter @pn, bound to args[n].
        public int InsertData(string sql, params object[] args) {
            // Placeholders are rewritten before the connection check and outside the tries, so a
            // FormatException from string.Format goes straight to the caller and is not retried.
            sql = ParameterizedSql(sql, args);
            VerifyConnection();

            int rows = 0;

            // first try
            try {

                // On success the row count is returned at once and the retry below is skipped.
                using (var command = CreateCommand(sql, args)) {
                    rows = command.ExecuteNonQuery();
                    return rows;
                }

            } catch (Exception x) {
                if (!DisableLogging) {
                    Log.Log.Error("Unable to insert data into " + Database + ", will try one more time.", x);
                }
            }

            VerifyConnection();

            // second attempt
            try {
                using (var command = CreateCommand(sql, args)) {
                    rows = command.ExecuteNonQuery();
                }
            } catch (Exception y) {
                if (!DisableLogging) {
                    Log.Log.Error("Unable to insert data into " + Database + ", giving up.", y);
                    Log.Log.Error(sql);
                }
            }

            // If both attempts fail the result is the initial 0, and no exception reaches the
            // caller.
            return rows;
        }

        //
        // Fetch Data
        //
        public IDataReader GetReader(string sql, params object[] args) {
            sql = ParameterizedSql(sql, args);
            VerifyConnection();
            IDataReader reader;

            // first try
            try {
                using (var command = CreateCommand(sql, args)) {
                    // The command is disposed when the using block ends, but the reader is not
                    // closed here, so the caller has to dispose it.
                    reader = command.ExecuteReader();
                    return reader;
                }
            } catch (Exception x) {
                if (!DisableLogging) {
                    Log.Log.Error("Unable to read data, will try one more time.", x);
                }
            }

            VerifyConnection();
            // second try, if one more failure - break
            try {
                using (var command = CreateCommand(sql, args)) {
                    reader = command.ExecuteReader();
                    return reader;
                }
            } catch (Exception y) {
                if (!DisableLogging) {
                    Log.Log.Error("Unable to read data, giving up.", y);
                    Log.Log.Error(sql);
                }
                // Unlike InsertData, a second failure here rethrows the exception.
                throw;
            }
        }

        private static string ParameterizedSql(string sql, object[] args) {
            if (args == null) {
                return sql;
            }
            // The regex removes quotes around a lone placeholder, then string.Format replaces each
            // {n} with @pn: "VALUES ('{0}', {1})" with two args becomes "VALUES (@p0, @p1)". Only
            // a null args array skips this; an empty array still goes through string.Format, so
            // any other braces in the SQL must be doubled.
            return string.Format(Regex.Replace(sql, @"'(\{\d+\})'", "$1"), Enumerable.Range(0, args.Length).Select(i => (object)("@p" + i)).ToArray());
        }

        private IDbCommand CreateCommand(string sql, object[] args) {
            var command = _conn.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; args != null && i < args.Length; i++) {
                var parameter = command.CreateParameter();
                parameter.ParameterName = "@p" + i;
                // Null arguments are bound as DBNull.Value, so the provider receives SQL NULL.
                parameter.Value = args[i] ?? DBNull.Value;
                command.Parameters.Add(parameter);
            }
            return command;
        }
        #endregion
    }
}
