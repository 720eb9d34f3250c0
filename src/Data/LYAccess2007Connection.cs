/*
 * Builds an ACE OLE DB 12.0 connection string for an Access 2007 file and hands it to LYConnection
 * with the Access2007 provider, naming the connection after the user.
 */
namespace OpenApi.Data
{
        /// <summary>
        /// Access 2007数据库连接提供类。
        /// </summary>        
        public class LYAccess2007Connection : LYConnection
        {
            /// <summary>
            /// 构造函数。
            /// </summary>
            /// <param name="dbName">连接数据库名与路径。</param>
            /// <param name="userName">登陆用户名。</param>
            /// <param name="password">登陆口令。</param>
            public LYAccess2007Connection(string dbName, string userName, string password)
            {
                // The given password goes only to the database password and the plain Password key
                // stays empty; the one-argument constructor also leaves User ID empty.
                string connectionString = string.Format("Provider=Microsoft.ACE.OLEDB.12.0;Data Source={0};User ID={1};Password={2};Jet OLEDB:Database Password={3};",
                    dbName, userName, "", password);
                _CreateConnection(userName, connectionString, LYProvider.Access2007);
            }

            /// <summary>
            /// 构造函数。
            /// </summary>
            /// <param name="dbName">连接数据库名与路径。</param>
            public LYAccess2007Connection(string dbName) :
                this(dbName, string.Empty, string.Empty)
            {
            }


        }
}
