// Stands in for Oracle's ODP.NET (Oracle.DataAccess.Client) and an Oracle server: the factory that
// DbProviderFactories finds under the invariant "Oracle.DataAccess.Client" hands out the stand-in's
// connections, commands, parameters and data adapters, which pass the work on to MariaDB.
using System.Data.Common;

namespace Oracle.DataAccess.Client
{
    /// <summary>
    /// Oracle数据提供者工厂
    /// </summary>
    public sealed class OracleClientFactory : DbProviderFactory
    {
        public static readonly OracleClientFactory Instance = new OracleClientFactory();

        public override DbConnection CreateConnection()
        {
            return new OracleConnection();
        }

        public override DbCommand CreateCommand()
        {
            return new OracleCommand(null, null);
        }

        public override DbParameter CreateParameter()
        {
            return CreateCommand().CreateParameter();
        }

        public override DbDataAdapter CreateDataAdapter()
        {
            return new OracleDataAdapter();
        }
    }

    /// <summary>
    /// Oracle数据适配器：由SelectCommand（OracleCommand）读取
    /// </summary>
    public sealed class OracleDataAdapter : DbDataAdapter
    {
    }
}
