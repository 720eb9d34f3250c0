using System.Collections.Generic;

namespace OpenApi.Data
{
    /// <summary>
    /// 微软Oracle连接
    /// </summary>
    public class LYMSOracleConnection : LYOracleConnectionBase
    {
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="dataSource">DLL中配置的Source Name</param>
        /// <param name="userName">用户名</param>
        /// <param name="password">密码</param>
        public LYMSOracleConnection(string dataSource, string userName, string password)
        {
            // The provider must be set before _Create, because _Create passes _Provider on to
            // _CreateConnection.
            _Provider = LYProvider.MSOracle;
            _Create(dataSource, userName, password);
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="name">连接名称</param>
        /// <param name="connectionString">连接字符串</param>
        public LYMSOracleConnection(string name, string connectionString)
        {
            _Provider = LYProvider.MSOracle;
            // The connection string is passed through unchanged; the name only labels the
            // connection.
            _CreateConnection(name, connectionString, _Provider);
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="hosts">Oracle服务器列表</param>
        /// <param name="sid">数据库实例</param>
        /// <param name="userName">用户名</param>
        /// <param name="password">密码</param>
        public LYMSOracleConnection(List<LYOracleHost> hosts, string sid, string userName, string password)
        {
            // Each host whose port is 0 is given 1521 when the address list is built.
            _Provider = LYProvider.MSOracle;
            _Create(hosts, sid, userName, password);
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="host">主机名</param>
        /// <param name="port">端口</param>
        /// <param name="sid">数据库实例</param>
        /// <param name="userName">用户名</param>
        /// <param name="password">密码</param>
        public LYMSOracleConnection(string host, int port, string sid, string userName, string password)
            :this(new List<LYOracleHost>(){new LYOracleHost(host, port)}, sid, userName, password)
        {}

        /// <summary>
        /// 初始化默认端口为1521
        /// </summary>
        /// <param name="host">主机名</param>
        /// <param name="sid">数据库实例</param>
        /// <param name="userName">用户名</param>
        /// <param name="password">密码</param>
        public LYMSOracleConnection(string host, string sid, string userName, string password)
            :this(host, 1521, sid, userName, password)
        {}
    }
}
