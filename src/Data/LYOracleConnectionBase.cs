/*
 * Builds Oracle connection strings for the subclasses and registers each one through
 * _CreateConnection under the user name. One overload takes a named data source. The other
 * composes a full descriptor from a host list and a service name and then passes it to the first.
 * Subclasses set _Provider before calling either overload, since both hand it on.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace OpenApi.Data
{
    /// <summary>
    /// Oracle连接基础
    /// </summary>
    public class LYOracleConnectionBase : LYConnection
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public LYOracleConnectionBase()
        { }

        /// <summary>
        /// 创建Oracle连接
        /// </summary>
        /// <param name="dataSource">Source Name</param>
        /// <param name="userName">用户名</param>
        /// <param name="password">密码</param>
        protected void _Create(string dataSource, string userName, string password)
        {
            // Writes the key as "User ID=", which LYOracle._GetDbUser finds because it matches
            // without regard to case.
            string connString = string.Format("Data Source={0};User ID={1};Password={2}",
                dataSource, userName, password);
            _CreateConnection(userName, connString, _Provider);
        }

        /// <summary>
        /// 创建Oracle连接
        /// </summary>
        /// <param name="hosts">Oracle服务器列表</param>
        /// <param name="sid">数据库实例</param>
        /// <param name="userName">用户名</param>
        /// <param name="password">密码</param>
        protected void _Create(List<LYOracleHost> hosts, string sid, string userName, string password)
        {
            StringBuilder addressList = new StringBuilder();
            addressList.Append("ADDRESS_LIST=");
            hosts.ForEach(host => {
                // LYOracleHost is a struct, so the lambda works on a copy. A port of 0 becomes
                // 1521 only in this string, and the caller's list keeps 0.
                if (host.Port==0)
                {
                    host.Port = 1521;
                }
                addressList.Append(string.Format("(ADDRESS=(PROTOCOL=TCP)(HOST={0})(PORT={1}))",
                    host.Name, host.Port));
            });
            // LOAD_BALANCE sits inside the address list, so connections are spread over the listed
            // hosts.
            addressList.Append("(LOAD_BALANCE = yes)");

            string connectData = string.Format("CONNECT_DATA=(SERVER=DEDICATED)(SERVICE_NAME={0})", sid);
            // The sid goes in as SERVICE_NAME. One host h with port 0 and sid s give
            // "(DESCRIPTION=(ADDRESS_LIST=(ADDRESS=(PROTOCOL=TCP)(HOST=h)(PORT=1521))(LOAD_BALANCE
            // = yes))(CONNECT_DATA=(SERVER=DEDICATED)(SERVICE_NAME=s)))".
            string data = string.Format("(DESCRIPTION=({0})({1}))", addressList, connectData);
            _Create(data, userName, password);
        }
    }
}
