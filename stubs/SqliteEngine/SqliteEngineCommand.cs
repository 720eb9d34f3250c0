// Stand-in for the SQL Server, Jet/ACE (Access, Excel) and Sybase engines (see SqliteEngineFactory):
// a command that rewrites what their SQL has and SQLite lacks, then runs it on SQLite.
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqliteEngine
{
    /// <summary>
    /// Runs a command on SQLite. SQLite already takes [name] quoting, @name parameters and sheet
    /// names such as [Sheet1$]; outside string literals the command text is rewritten for
    /// @@IDENTITY, GetDate() (Now() on Jet/ACE, which refuse GetDate()), convert(varchar(n), x, 25),
    /// IDENTITY(1,1) and Counter(1,1) keys, Jet's Number type, truncate table and Access #date#
    /// literals, and an Access counter reset runs on SQLite's sequence table.
    /// </summary>
    public sealed class SqliteEngineCommand : DbCommand
    {
        private static readonly Regex _Literals = new Regex("('(?:[^']|'')*')");
        private static readonly Regex _DateLiteral = new Regex("#([^#]+)#");
        private static readonly Regex _CounterReset = new Regex(
            @"^\s*alter\s+table\s+\[?(\w+)\]?\s+alter\s+column\s+\S+\s+counter\s*\(\s*1\s*,\s*1\s*\)\s*$", RegexOptions.IgnoreCase);
        private static readonly string[,] _Rewrites =
        {
            { @"@@identity\b", "last_insert_rowid()" },
            { @"\bconvert\s*\(\s*varchar\s*\(\s*\d+\s*\)\s*,\s*([^,]+?)\s*,\s*25\s*\)", "strftime('%Y-%m-%d %H:%M:%f',$1)" },
            { @"\b(?:int\s+identity|counter)\s*\(\s*1\s*,\s*1\s*\)", "integer primary key autoincrement" },
            // SQLite types a column of a type it doesn't know from its first row; Number is floating.
            { @"(?<=^\s*create\s+table\b.*[^(,\s]\s+)number\b", "double" },
            { @"^\s*truncate\s+table\b", "delete from" },
        };

        private readonly SqliteCommand _Command = new SqliteCommand();
        private SqliteEngineConnection _Connection;
        private DbTransaction _Transaction;

        internal SqliteEngineCommand(SqliteEngineConnection connection)
        {
            DbConnection = connection;
        }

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

        public override UpdateRowSource UpdatedRowSource
        {
            get { return _Command.UpdatedRowSource; }
            set { _Command.UpdatedRowSource = value; }
        }

        protected override DbConnection DbConnection
        {
            get { return _Connection; }
            set
            {
                _Connection = (SqliteEngineConnection)value;
                _Command.Connection = _Connection == null ? null : _Connection.Inner;
            }
        }

        protected override DbParameterCollection DbParameterCollection { get { return _Command.Parameters; } }

        protected override DbTransaction DbTransaction
        {
            get { return _Transaction; }
            set
            {
                _Transaction = value;
                _Command.Transaction = (SqliteTransaction)value;
            }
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
            Match reset = _CounterReset.Match(CommandText ?? string.Empty);
            if (reset.Success)
            {
                // Access restarts a counter with "alter column ID counter(1,1)"; SQLite keeps the
                // last value of each autoincrement key in sqlite_sequence.
                using (SqliteCommand command = new SqliteCommand("delete from sqlite_sequence where name=@name", _Connection.Inner))
                {
                    command.Transaction = _Command.Transaction;
                    command.Parameters.AddWithValue("@name", reset.Groups[1].Value);
                    return command.ExecuteNonQuery();
                }
            }
            _Command.CommandText = Translate(CommandText);
            return _Command.ExecuteNonQuery();
        }

        public override object ExecuteScalar()
        {
            _Command.CommandText = Translate(CommandText);
            return _Command.ExecuteScalar();
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            _Command.CommandText = Translate(CommandText);
            return _Command.ExecuteReader(behavior);
        }

        /// <summary>
        /// Rewrites the parts of the command outside its string literals.
        /// </summary>
        internal string Translate(string text)
        {
            string[] parts = _Literals.Split(text ?? string.Empty);
            for (int i = 0; i < parts.Length; i += 2)
            {
                for (int r = 0; r < _Rewrites.GetLength(0); r++)
                {
                    parts[i] = Regex.Replace(parts[i], _Rewrites[r, 0], _Rewrites[r, 1], RegexOptions.IgnoreCase);
                }
                // Jet and ACE have Now() and the others GetDate(); SQLite refuses the one the engine lacks.
                parts[i] = Regex.Replace(parts[i], _Connection.Jet ? @"\bnow\s*\(\s*\)" : @"\bgetdate\s*\(\s*\)",
                    "datetime('now','localtime')", RegexOptions.IgnoreCase);
                // Access writes a date as #value#, which Jet reads month first, whatever the machine's culture.
                parts[i] = _DateLiteral.Replace(parts[i], m => string.Format("'{0:yyyy-MM-dd HH:mm:ss}'",
                    DateTime.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture)));
            }
            return string.Concat(parts);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _Command.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
