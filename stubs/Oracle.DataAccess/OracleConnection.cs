// Stands in for Oracle's ODP.NET (Oracle.DataAccess.Client) and an Oracle server: the connection hands
// the work on to a MariaDB server through MySqlConnector, with the session in sql_mode=ORACLE.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace Oracle.DataAccess.Client
{
    /// <summary>
    /// Oracle连接：Data Source为TNS别名（在TNS_ADMIN或ORACLE_HOME/network/admin的tnsnames.ora中查找）
    /// 或DESCRIPTION（HOST、PORT、SID或SERVICE_NAME），SID即MariaDB的数据库
    /// </summary>
    public sealed class OracleConnection : DbConnection
    {
        /// <summary>
        /// 已建好Oracle字典视图与to_date函数的服务器及数据库
        /// </summary>
        static readonly HashSet<string> _Prepared = new HashSet<string>();

        /// <summary>
        /// Oracle的字典视图与函数，由替身在MariaDB中建立
        /// </summary>
        const string _Schema = @"create function if not exists to_date(t varchar(64), f varchar(64)) returns datetime deterministic
  return str_to_date(t, replace(replace(replace(replace(replace(replace(lower(f), 'yyyy', '%Y'), 'mm', '%m'), 'dd', '%d'), 'hh24', '%H'), 'mi', '%i'), 'ss', '%s'));
create or replace view All_Tables as select upper(substring_index(user(), '@', 1)) OWNER, upper(table_name) TABLE_NAME
  from information_schema.tables where table_schema = database() and table_type = 'BASE TABLE';
create or replace view user_sequences as select upper(table_name) SEQUENCE_NAME
  from information_schema.tables where table_schema = database() and table_type = 'SEQUENCE'";

        string _ConnectionString = string.Empty;

        internal readonly MySqlConnection Connection = new MySqlConnection();

        public OracleConnection() { }

        public OracleConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public override string ConnectionString
        {
            get { return _ConnectionString; }
            set { _ConnectionString = value ?? string.Empty; }
        }

        public override string Database { get { return Connection.Database; } }

        public override string DataSource
        {
            get { return Regex.Match(_ConnectionString, @"Data Source\s*=\s*([^;]*)", RegexOptions.IgnoreCase).Groups[1].Value.Trim(); }
        }

        /// <summary>
        /// Gives the MariaDB server's version string, not an Oracle version as ODP.NET would.
        /// </summary>
        public override string ServerVersion { get { return Connection.ServerVersion; } }

        public override ConnectionState State { get { return Connection.State; } }

        public override void ChangeDatabase(string databaseName)
        {
            Connection.ChangeDatabase(databaseName);
        }

        public override void Open()
        {
            string data = DataSource;
            if (!data.Contains("("))
            {
                data = _ReadTNS(data);
            }
            MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder();
            builder.Server = _Value(data, "HOST");
            builder.Port = uint.Parse(_Value(data, "PORT") ?? "1521");
            builder.Database = _Value(data, "SID") ?? _Value(data, "SERVICE_NAME");
            // Only Data Source, User Id and Password are read from the connection string. Other
            // keys that ODP.NET honors, such as pooling or timeout settings, are ignored here.
            builder.UserID = _Value(_ConnectionString, "User Id");
            builder.Password = _Value(_ConnectionString, "Password");
            Connection.ConnectionString = builder.ConnectionString;
            Connection.Open();
            lock (_Prepared)
            {
                if (_Prepared.Add(builder.Server + builder.Port + builder.Database))
                {
                    _Run(_Schema);
                }
            }
            _Run("set sql_mode = 'ORACLE,STRICT_ALL_TABLES'");
        }

        public override void Close()
        {
            Connection.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Connection.Dispose();
            }
            base.Dispose(disposing);
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            // Any isolation level is passed on to MariaDB and a MySqlTransaction comes back.
            // ODP.NET accepts only ReadCommitted and Serializable and returns an
            // OracleTransaction.
            return Connection.BeginTransaction(isolationLevel);
        }

        protected override DbCommand CreateDbCommand()
        {
            return new OracleCommand(null, this);
        }

        /// <summary>
        /// 服务器目录中的集合，限制值:r0为OWNER、:r1为TABLE_NAME；Users为服务器让本用户看到的用户
        /// </summary>
        static readonly Dictionary<string, string> _Collections = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "Tables", "select OWNER, TABLE_NAME from All_Tables where :r0 is null or OWNER = :r0" },
            { "Columns", "select upper(substring_index(user(), '@', 1)) OWNER, upper(table_name) TABLE_NAME, column_name COLUMN_NAME, ordinal_position ID,"
                + " upper(data_type) DATATYPE, character_maximum_length LENGTH, numeric_precision \"PRECISION\", numeric_scale SCALE,"
                + " decode(is_nullable, 'YES', 'Y', 'N') NULLABLE from information_schema.columns where table_schema = database()"
                + " and (:r0 is null or :r0 = upper(substring_index(user(), '@', 1))) and (:r1 is null or upper(table_name) = :r1)"
                + " order by table_name, ordinal_position" },
            { "Users", "select distinct upper(substring_index(substr(grantee, 2), '''', 1)) NAME from information_schema.user_privileges order by 1" },
        };

        /// <summary>
        /// Tables（OWNER、TABLE_NAME）、Columns（OWNER、TABLE_NAME、COLUMN_NAME、ID、DATATYPE、LENGTH、PRECISION、SCALE、NULLABLE）
        /// 与Users（NAME），读自服务器的目录
        /// </summary>
        public override DataTable GetSchema(string collectionName, string[] restrictionValues)
        {
            // Only Tables, Columns and Users are answered. Any other collection, including ones
            // ODP.NET provides such as Views, throws NotSupportedException.
            if (!_Collections.ContainsKey(collectionName))
            {
                throw new NotSupportedException(collectionName);
            }
            using (DbCommand command = CreateCommand())
            using (DbDataAdapter adapter = new OracleDataAdapter())
            {
                command.CommandText = _Collections[collectionName];
                // Only two restriction values are read. A third, which ODP.NET's Columns
                // collection takes as the column name, is ignored.
                for (int i = 0; i < 2; i++)
                {
                    DbParameter parameter = command.CreateParameter();
                    parameter.ParameterName = "r" + i;
                    parameter.Value = restrictionValues != null && restrictionValues.Length > i && restrictionValues[i] != null ? restrictionValues[i] : (object)DBNull.Value;
                    command.Parameters.Add(parameter);
                }
                adapter.SelectCommand = command;
                DataTable table = new DataTable(collectionName);
                adapter.Fill(table);
                return table;
            }
        }

        void _Run(string command)
        {
            using (MySqlCommand cmd = new MySqlCommand(command, Connection))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 在tnsnames.ora中查找别名的DESCRIPTION
        /// </summary>
        static string _ReadTNS(string alias)
        {
            string home = Environment.GetEnvironmentVariable("TNS_ADMIN");
            if (string.IsNullOrEmpty(home))
            {
                home = Path.Combine(Environment.GetEnvironmentVariable("ORACLE_HOME") ?? string.Empty, "network", "admin");
            }
            string path = Path.Combine(home, "tnsnames.ora");
            string text = File.Exists(path) ? File.ReadAllText(path) : string.Empty;
            Match match = Regex.Match(text, "^" + Regex.Escape(alias) + @"\s*=(.*?)(?=^\S|\z)",
                RegexOptions.Multiline | RegexOptions.Singleline | RegexOptions.IgnoreCase);
            if (!match.Success)
            {
                throw new InvalidOperationException("ORA-12154: TNS:could not resolve the connect identifier specified: " + alias);
            }
            return match.Groups[1].Value;
        }

        /// <summary>
        /// 取"key=value"的值，连接字符串以";"分隔，DESCRIPTION以括号分隔
        /// </summary>
        static string _Value(string text, string key)
        {
            Match match = Regex.Match(text, @"(?:^|[;(])\s*" + key + @"\s*=\s*([^;()]*?)\s*(?:[;)]|$)", RegexOptions.IgnoreCase);
            return match.Success ? match.Groups[1].Value : null;
        }
    }
}
