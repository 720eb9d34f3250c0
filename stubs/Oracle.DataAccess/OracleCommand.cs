// Stands in for Oracle's ODP.NET (Oracle.DataAccess.Client) and an Oracle server: the command hands
// the work on to MariaDB through MySqlConnector, with the session in sql_mode=ORACLE.
using System;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace Oracle.DataAccess.Client
{
    /// <summary>
    /// Oracle命令：":name"参数交给MariaDB时写作"@name"，数字标量以decimal返回（同Oracle的NUMBER）
    /// </summary>
    public sealed class OracleCommand : DbCommand
    {
        readonly MySqlCommand _Command = new MySqlCommand();

        OracleConnection _Connection;

        /// <summary>
        /// 读取本命令时登记的通知
        /// </summary>
        internal OracleDependency Dependency;

        public OracleCommand(string commandText, OracleConnection connection)
        {
            CommandText = commandText;
            Connection = connection;
            Notification = new OracleNotificationRequest();
        }

        /// <summary>
        /// 变更通知的请求
        /// </summary>
        public OracleNotificationRequest Notification { get; private set; }

        public override string CommandText { get; set; }

        public override int CommandTimeout
        {
            get { return _Command.CommandTimeout; }
            set { _Command.CommandTimeout = value; }
        }

        public override CommandType CommandType
        {
            get { return _Command.CommandType; }
            set { _Command.CommandType = value; }
        }

        public override bool DesignTimeVisible { get; set; }

        public override UpdateRowSource UpdatedRowSource { get; set; }

        protected override DbConnection DbConnection
        {
            get { return _Connection; }
            set
            {
                _Connection = (OracleConnection)value;
                _Command.Connection = _Connection == null ? null : _Connection.Connection;
            }
        }

        protected override DbParameterCollection DbParameterCollection { get { return _Command.Parameters; } }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _Command.Dispose();
            base.Dispose(disposing);
        }

        protected override DbTransaction DbTransaction
        {
            get { return _Command.Transaction; }
            set { _Command.Transaction = (MySqlTransaction)value; }
        }

        public override void Cancel()
        {
            _Command.Cancel();
        }

        public override void Prepare()
        {
        }

        protected override DbParameter CreateDbParameter()
        {
            return _Command.CreateParameter();
        }

        public override int ExecuteNonQuery()
        {
            _Translate();
            int result = _Command.ExecuteNonQuery();
            // This stub notifies only for writes run through an OracleCommand in this process,
            // right after the statement runs. With ODP.NET the server sends the notifications, for
            // changes that any session commits.
            OracleDependency.Notify(CommandText);
            return result;
        }

        public override object ExecuteScalar()
        {
            _Translate();
            object result = _Command.ExecuteScalar();
            bool number = result != null && result.GetType().IsPrimitive && !(result is bool) && !(result is char);
            return number ? Convert.ToDecimal(result) : result;
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            _Translate();
            DbDataReader reader = _Command.ExecuteReader(behavior);
            if (Dependency != null)
            {
                Dependency.Register(CommandText, Notification);
            }
            return reader;
        }

        /// <summary>
        /// 把Oracle的语句交给MariaDB：参数":name"写作"@name"；如Oracle一样，一条命令只有一个语句
        /// （PL/SQL块除外）；"Comment on Column"写作"alter table … modify … comment"
        /// </summary>
        void _Translate()
        {
            bool block = Regex.IsMatch(CommandText, @"^\s*(begin|declare)\b", RegexOptions.IgnoreCase);
            string text = Regex.Replace(CommandText, @"'(?:[^']|'')*'|""[^""]*""|:(\w+)|;", match =>
            {
                if (match.Value == ";" && !block)
                {
                    throw new InvalidOperationException("ORA-00911: invalid character");
                }
                // Each :name becomes @name, which MySqlConnector binds by name. ODP.NET binds by
                // position unless BindByName is set, but here the order in which parameters are
                // added does not matter.
                return match.Groups[1].Success ? "@" + match.Groups[1].Value : match.Value;
            });
            Match comment = Regex.Match(text, @"^\s*comment\s+on\s+column\s+""?(\w+)""?\.""?(\w+)""?\s+is\s+('(?:[^']|'')*')\s*$",
                RegexOptions.IgnoreCase);
            if (comment.Success)
            {
                using (MySqlCommand column = new MySqlCommand("select column_type, is_nullable from information_schema.columns where table_schema = database()"
                    + " and lower(table_name) = lower(@t) and lower(column_name) = lower(@c)", _Connection.Connection))
                {
                    column.Transaction = _Command.Transaction;
                    column.Parameters.AddWithValue("t", comment.Groups[1].Value);
                    column.Parameters.AddWithValue("c", comment.Groups[2].Value);
                    using (MySqlDataReader reader = column.ExecuteReader())
                    {
                        reader.Read();
                        text = string.Format(@"alter table ""{0}"" modify ""{1}"" {2}{3} comment {4}", comment.Groups[1].Value, comment.Groups[2].Value,
                            reader.GetString(0), reader.GetString(1) == "NO" ? " not null" : string.Empty, comment.Groups[3].Value);
                    }
                }
            }
            _Command.CommandText = text;
        }
    }
}
