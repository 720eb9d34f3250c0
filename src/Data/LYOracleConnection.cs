using System.Collections.Generic;
using Oracle.DataAccess.Client;

namespace OpenApi.Data
{
    /// <summary>
    /// Oracle连接
    /// </summary>
    public class LYOracleConnection : LYOracleConnectionBase
    {
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="dataSource">DLL中配置的Source Name</param>
        /// <param name="userName">用户名</param>
        /// <param name="password">密码</param>
        public LYOracleConnection(string dataSource, string userName, string password)
        {
            _Provider = LYProvider.Oracle;
            _Create(dataSource, userName, password);
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="name">连接名称</param>
        /// <param name="connectionString">连接字符串</param>
        public LYOracleConnection(string name, string connectionString)
        {
            _Provider = LYProvider.Oracle;
            _CreateConnection(name, connectionString, _Provider);
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="hosts">Oracle服务器列表</param>
        /// <param name="sid">数据库实例</param>
        /// <param name="userName">用户名</param>
        /// <param name="password">密码</param>
        public LYOracleConnection(List<LYOracleHost> hosts, string sid, string userName, string password)
        {
            _Provider = LYProvider.Oracle;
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
        public LYOracleConnection(string host, int port, string sid, string userName, string password)
            :this(new List<LYOracleHost>(){new LYOracleHost(host, port)}, sid, userName, password)
        {}

        /// <summary>
        /// 初始化默认端口为1521
        /// </summary>
        /// <param name="host">主机名</param>
        /// <param name="sid">数据库实例</param>
        /// <param name="userName">用户名</param>
        /// <param name="password">密码</param>
        public LYOracleConnection(string host, string sid, string userName, string password)
            :this(host, 1521, sid, userName, password)
        {}
    }
}
