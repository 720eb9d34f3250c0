using System.Data.OleDb;
using System.Data.Common;
using System.Text.RegularExpressions;
namespace OpenApi.Data
{
    /// <summary>
    /// Sybase 数据库对象，Sybase ASE 与 SqlServer 同用 Transact-SQL
    /// </summary>
    public class LYSybase : LYSqlServer
    {
        /// <summary>
        /// 用指定的连接对象构造一个 LYSybase 对象
        /// </summary>
        /// <param name="connection">连接对象</param>
        public LYSybase(LYConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// 获取数据库登陆用户名
        /// </summary>
        protected override string _GetDbUser()
        {
            // The Sybase connection strings name the user as "User id=...;".
            Match m = new Regex("User id=(\\S*?);", RegexOptions.IgnoreCase).Match(Connection.ConnectionString);
            return m.Success ? m.Groups[1].Value : string.Empty;
        }

        /// <summary>
        /// 数据库克隆方法,可以通过当前数据库的复制自动构造一个全新的数据库
        /// </summary>
        public override ILYDB Clone()
        {
            return new LYSybase(this.Connection.Clone());
        }
    }

    /// <summary>
    /// 基于OLEDB的15版本以上的连接对象,如果连接12 以下的版本,可使用 LYSybaseConnection 对象
    /// </summary>
    public class LYSybase15Connection : LYConnection
    {
        /// <summary>
        /// 根据服务器名称、端口、数据库名称、用户名、口令. 完成 SybaseConnection 对象实例化
        /// 不需要配置其他Sybase的配置选项
        /// </summary>
        ///<param name="serverName">Sybase 服务器名称</param>
        ///<param name="port">端口号</param>
        ///<param name="dbName">Sybase 数据库名称</param>
        ///<param name="userName">用户名</param>
        ///<param name="password">口令</param>
        public LYSybase15Connection(string serverName, int port,
        string dbName, string userName, string password)
        {
            // A port of 0 leaves it off. Otherwise it is appended after the server name, separated
            // by a comma.
            string portStr = port == 0 ? "" :  string.Format(",{0}", port);

            // The provider and charset are fixed in the connection string.
            string connStr = string.Format("Provider=ASEOLEDB;Charset=cp850;Server Name={0}{1};Initial Catalog={2};User id={3};Password={4};",
                                             serverName, portStr, dbName, userName, password);

            _CreateConnection(userName, connStr, LYProvider.Sybase15);
        }

        /// <summary>
        /// 根据服务器名称、数据库名称、用户名、口令. 完成 SybaseConnection 对象实例化
        /// 不需要配置其他Sybase的配置选项，端口默认为 5000
        /// </summary>
        ///<param name="serverName">Sybase 服务器名称</param>
        ///<param name="dbName">Sybase 数据库名称</param>
        ///<param name="userName">用户名</param>
        ///<param name="password">口令</param>
        public LYSybase15Connection(string serverName, 
        string dbName,string userName, string password)
            :this(serverName, 5000, dbName, userName, password)
        { 
        }
    }

    /// <summary>
    /// 基于 Sybase.ASEOLEDBProvider 的12版本以下的连接对象
    /// </summary>
    public class LYSybaseConnection : LYConnection
    {
        /// <summary>
        /// 根据数据源、用户名、口令. 完成 SybaseConnection 对象实例化
        /// 不需要配置其他Sybase的配置选项
        /// </summary>
        ///<param name="dataSource">Sybase 数据库数据源</param>
        ///<param name="userName">用户名</param>
        ///<param name="password">口令</param>
        public LYSybaseConnection(string dataSource, string userName, string password)//不依赖sybase配置驱动方式
        {
            // This connects through a configured data source name, so it uses no server or port.
            string connStr = string.Format(
                "Provider=Sybase.ASEOLEDBProvider.2;Data Source={0};Persist Security Info=True;User ID={1};Password={2};",
                dataSource, userName, password);

            _CreateConnection(userName, connStr, LYProvider.Sybase);
        }

        /// <summary>
        /// 根据服务器名称、端口、数据库名称、用户名、口令. 完成 SybaseConnection 对象实例化
        /// 不需要配置其他Sybase的配置选项
        /// </summary>
        ///<param name="serverName">Sybase 服务器名称</param>
        ///<param name="port">端口号</param>
        ///<param name="dbName">Sybase 数据库名称</param>
        ///<param name="userName">用户名</param>
        ///<param name="password">口令</param>
        public LYSybaseConnection(string serverName, int port,
            string dbName, string userName, string password)
        {
            string portStr = port == 0 ? "" :  string.Format(",{0}", port);

            // Same format as the 15 version, but using the older provider name, and with no
            // Charset set.
            string connStr = string.Format(
                "Provider=Sybase.ASEOLEDBProvider.2;Server Name={0}{1};Initial Catalog={2};User id={3};Password={4};",
                serverName, portStr, dbName, userName, password);

            _CreateConnection(userName, connStr, LYProvider.Sybase);
        }

        /// <summary>
        /// 根据服务器名称、数据库名称、用户名、口令. 完成 SybaseConnection 对象实例化
        /// 端口默认为 5000
        /// </summary>
        ///<param name="serverName">Sybase 服务器名称</param>
        ///<param name="dbName">Sybase 数据库名称</param>
        ///<param name="userName">用户名</param>
        ///<param name="password">口令</param>
        public LYSybaseConnection(string serverName,
        string dbName, string userName, string password)
            :this(serverName, 5000, dbName, userName, password)
        { 
        }
    }
}
