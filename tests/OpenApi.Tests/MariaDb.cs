using System;
using System.Configuration;
using OpenApi.Data;

namespace OpenApi.Tests
{
    /// <summary>
    /// The MariaDB server that tests/services/mariadb.sh starts, reached through the OPENAPI_MYSQL_*
    /// variables it exports, which tests/run.sh also fills into the connection strings of app.config.
    /// </summary>
    internal static class MariaDb
    {
        public static string Get(string name)
        {
            return Environment.GetEnvironmentVariable("OPENAPI_MYSQL_" + name);
        }

        public static string ConnectionString
        {
            get { return ConfigurationManager.ConnectionStrings["mysql"].ConnectionString; }
        }

        /// <summary>
        /// Opens the test database by the name of its connection string in app.config.
        /// </summary>
        public static ILYDB Open()
        {
            return new LYConnection("mysql").CreateData();
        }
    }
}
