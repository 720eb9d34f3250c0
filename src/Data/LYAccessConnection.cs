/*
 * Builds a Jet OLE DB connection string for an Access database file, with the password in the
 * database-password slot, and passes it with the user name to _CreateConnection as an Access
 * provider.
 */
using System.Data.Common;

namespace OpenApi.Data
{
    /// <summary>
    /// Access数据库连接对象
    /// </summary>
    public class LYAccessConnection : LYConnection
    {
        public LYAccessConnection(string dbName, string userName, string password)
        {
            string cs = string.Format(
                "Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0};User ID={1};Password=;Jet OLEDB:Database Password={2}",
                dbName,
                userName,
                password
            );

            _CreateConnection(userName, cs, LYProvider.Access);
        }

        public LYAccessConnection(string dbName) : this(dbName, string.Empty, string.Empty) { }
    }
}
