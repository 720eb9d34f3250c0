namespace OpenApi.Data
{
    /// <summary>
    /// MySql数据库连接
    /// </summary>
    public class LYMySqlConnection : LYConnection
    {
        /// <summary>
        /// 创建对象
        /// </summary>
        /// <param name="server">服务器名或IP</param>
        /// <param name="port">端口</param>
        /// <param name="database">数据库名称</param>
        /// <param name="userName">用户名</param>
        /// <param name="password">密码</param>
        public LYMySqlConnection(string server, int port, string database, string userName, string password)
        {
            // Any port of zero or below falls back to the MySQL default, 3306.
            if (port <= 0)
            {
                port = 3306;
            }
            // Keep the trailing ';' after "User Id=": the user regex in LYMySql needs it to
            // capture the name.
            string connString = string.Format("Server={0};User Id={1};password={2};Database={3};Port={4};", 
                server, userName, password, database, port);
            // The user name serves as the connection's name.
            _CreateConnection(userName, connString, LYProvider.MySql);
        }

        /// <summary>
        /// 创建对象
        /// </summary>
        /// <param name="server">服务器名或IP</param>
        /// <param name="database">数据库名称</param>
        /// <param name="userName">用户名</param>
        /// <param name="password">密码</param>
        public LYMySqlConnection(string server, string database, string userName, string password)
            :this(server, 3306, database, userName, password)
        {}
    }
}
