// Stand-in for the SQL Server, Jet/ACE (Access, Excel) and Sybase engines (see SqliteEngineFactory):
// a connection to the SQLite file named by "Data Source", with the catalog views the callers read.
using System;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqliteEngine
{
    /// <summary>
    /// Opens the SQLite file that "Data Source" names; a Jet or ACE Provider gives Jet's SQL, the
    /// other keys of the string (uid, User ID, Password, Extended Properties) are kept for the
    /// callers, and the user is the owner of every table.
    /// </summary>
    public sealed class SqliteEngineConnection : DbConnection
    {
        private readonly SqliteConnection _Connection = new SqliteConnection();
        private string _ConnectionString = string.Empty;
        private string _User = string.Empty;

        internal SqliteConnection Inner { get { return _Connection; } }

        internal bool Jet { get; private set; }

        public override string ConnectionString
        {
            get { return _ConnectionString; }
            set
            {
                DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
                builder.ConnectionString = value ?? string.Empty;
                object dataSource, user, provider;
                builder.TryGetValue("Data Source", out dataSource);
                builder.TryGetValue("Provider", out provider);
                Jet = Regex.IsMatch((provider ?? string.Empty).ToString(), @"^Microsoft\.(Jet|ACE)\.OLEDB", RegexOptions.IgnoreCase);
                if (!builder.TryGetValue("uid", out user))
                {
                    builder.TryGetValue("User ID", out user);
                }
                DbConnectionStringBuilder sqlite = new DbConnectionStringBuilder();
                sqlite["Data Source"] = dataSource ?? string.Empty;
                _Connection.ConnectionString = sqlite.ConnectionString;
                _User = (user ?? string.Empty).ToString();
                _ConnectionString = value ?? string.Empty;
            }
        }

        public override string Database { get { return "main"; } }

        public override string DataSource { get { return _Connection.DataSource; } }

        public override string ServerVersion { get { return _Connection.ServerVersion; } }

        public override ConnectionState State { get { return _Connection.State; } }

        public override void ChangeDatabase(string databaseName)
        {
            _Connection.ChangeDatabase(databaseName);
        }

        /// <summary>
        /// Opens the file and lays the Transact-SQL catalog over it for this connection:
        /// sysobjects lists the tables, owned by the one user in sysusers.
        /// </summary>
        public override void Open()
        {
            _Connection.Open();
            using (SqliteCommand command = _Connection.CreateCommand())
            {
                command.CommandText = "create temp view sysobjects as select name as Name, 'U' as Type, 1 as UID "
                    + "from main.sqlite_master where type='table' and name not like 'sqlite\\_%' escape '\\';"
                    + "create temp table sysusers (UID int, Name varchar(128));"
                    + "insert into sysusers values (1, @name)";
                command.Parameters.AddWithValue("@name", _User);
                command.ExecuteNonQuery();
            }
        }

        public override void Close()
        {
            _Connection.Close();
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            return _Connection.BeginTransaction(isolationLevel);
        }

        protected override DbCommand CreateDbCommand()
        {
            return new SqliteEngineCommand(this);
        }

        /// <summary>
        /// Answers "Tables" as the OLE DB and SQL Server providers do: TABLE_CATALOG, TABLE_SCHEMA
        /// (the owner), TABLE_NAME and TABLE_TYPE ("TABLE"), restricted in that order; other
        /// collections are SQLite's own.
        /// </summary>
        public override DataTable GetSchema(string collectionName, string[] restrictionValues)
        {
            if (!string.Equals(collectionName, "Tables", StringComparison.OrdinalIgnoreCase))
            {
                return _Connection.GetSchema(collectionName, restrictionValues);
            }
            DataTable tables = new DataTable("Tables");
            foreach (string column in new[] { "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", "TABLE_TYPE" })
            {
                tables.Columns.Add(column);
            }
            using (SqliteCommand command = _Connection.CreateCommand())
            {
                command.CommandText = "select name from sqlite_master where type='table' and name not like 'sqlite\\_%' escape '\\' order by name";
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        object[] row = { Database, _User, reader.GetString(0), "TABLE" };
                        bool match = true;
                        for (int i = 0; restrictionValues != null && i < restrictionValues.Length && i < row.Length; i++)
                        {
                            match &= restrictionValues[i] == null
                                || string.Equals(restrictionValues[i], (string)row[i], StringComparison.OrdinalIgnoreCase);
                        }
                        if (match)
                        {
                            tables.Rows.Add(row);
                        }
                    }
                }
            }
            return tables;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _Connection.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
