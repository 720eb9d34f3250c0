// Stand-in for the SQL Server, Jet/ACE (Access, Excel) and Sybase engines, which cannot be had on
// these machines: a DbProviderFactory that hands the work on to SQLite through Mono.Data.Sqlite.
// Registered in app.config under the invariant name "SqliteEngine".
using System.Data.Common;

namespace SqliteEngine
{
    /// <summary>
    /// Creates the stand-in's connections, commands, parameters and data adapters.
    /// </summary>
    public sealed class SqliteEngineFactory : DbProviderFactory
    {
        /// <summary>
        /// The instance that DbProviderFactories hands out.
        /// </summary>
        public static readonly SqliteEngineFactory Instance = new SqliteEngineFactory();

        public override DbConnection CreateConnection()
        {
            return new SqliteEngineConnection();
        }

        public override DbCommand CreateCommand()
        {
            return new SqliteEngineCommand(null);
        }

        public override DbParameter CreateParameter()
        {
            return new Mono.Data.Sqlite.SqliteParameter();
        }

        public override DbDataAdapter CreateDataAdapter()
        {
            return new SqliteEngineDataAdapter();
        }
    }

    /// <summary>
    /// Fills data sets through the stand-in's commands.
    /// </summary>
    public sealed class SqliteEngineDataAdapter : DbDataAdapter
    {
    }
}
