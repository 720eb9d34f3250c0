/*
 * Describes a database backend as three strings: a type label, an ADO.NET provider name, and the
 * full name of the library's database class. The static properties hand out a fresh description on
 * each read. FindByProviderName looks one up by reflecting over the class's properties and
 * comparing provider names.
 */
using System.Reflection;

namespace OpenApi.Data
{
    /// <summary>
    /// 数据库提供者描述
    /// </summary>
    public class LYProvider
    {
        /// <summary>
        /// 数据库类型
        /// </summary>
        public string DatabaseType { get; private set; }

        /// <summary>
        /// 提供者名称
        /// </summary>
        public string ProviderName { get; private set; }

        /// <summary>
        /// 数据库对象的类名
        /// </summary>
        public string ClassName { get; private set; }

        /// <summary>
        /// Each static property builds a new instance on every read, so two reads are equal in
        /// content but are different references. MSOracle and Oracle share the type and class and
        /// differ only in provider name.
        /// </summary>
        public static LYProvider MSOracle
        {
            get { return new LYProvider("Oracle", "System.Data.OracleClient", "OpenApi.Data.LYOracle"); }
        }

        public static LYProvider Oracle
        {
            get { return new LYProvider("Oracle", "Oracle.DataAccess.Client", "OpenApi.Data.LYOracle"); }
        }

        public static LYProvider SqlServer
        {
            get { return new LYProvider("SqlServer", "System.Data.SqlClient", "OpenApi.Data.LYSqlServer"); }
        }

        public static LYProvider Sybase
        {
            get { return new LYProvider("Sybase", "System.Data.OleDb", "OpenApi.Data.LYSybase"); }
        }

        public static LYProvider Sybase15
        {
            get { return new LYProvider("Sybase15", "System.Data.OleDb", "OpenApi.Data.LYSybase"); }
        }

        public static LYProvider Excel
        {
            // The Excel and Access entries spell the provider System.Data.OleDB, while the Sybase
            // ones use System.Data.OleDb. FindByProviderName compares exactly, so the two
            // spellings select different groups.
            get { return new LYProvider("Excel", "System.Data.OleDB", "OpenApi.Data.LYExcel"); }
        }

        public static LYProvider Excel2007
        {
            get { return new LYProvider("Excel2007", "System.Data.OleDB", "OpenApi.Data.LYExcel2007"); }
        }

        public static LYProvider Access
        {
            get { return new LYProvider("Access", "System.Data.OleDB", "OpenApi.Data.LYAccess"); }
        }

        public static LYProvider Access2007
        {
            get { return new LYProvider("Access2007", "System.Data.OleDB", "OpenApi.Data.LYAccess"); }
        }

        public static LYProvider MySql
        {
            get { return new LYProvider("MySql", "MySql.Data.MySqlClient", "OpenApi.Data.LYMySql"); }
        }

        /// <summary>
        /// 构造一个数据库提供者描述
        /// </summary>
        /// <param name="databaseType">数据库类型</param>
        /// <param name="providerName">提供者名称</param>
        /// <param name="className">数据库对象的类名</param>
        public LYProvider(string databaseType, string providerName, string className)
        {
            this.DatabaseType = databaseType;
            this.ProviderName = providerName;
            this.ClassName = className;
        }

        /// <summary>
        /// 根据提供者名称查找提供者描述，没有找到时返回 null
        /// </summary>
        /// <param name="name">提供者名称</param>
        public static LYProvider FindByProviderName(string name)
        {
            LYProvider found = null;

            // GetProperties also returns the instance properties; GetValue with a null target
            // throws for those, and the empty catch skips them. The first static property whose
            // provider name equals name wins. Several properties share a provider name, so
            // reflection order decides which one is returned.
            foreach (PropertyInfo property in typeof(LYProvider).GetProperties())
            {
                try
                {
                    LYProvider provider = property.GetValue(null, null) as LYProvider;
                    if (provider.ProviderName == name)
                    {
                        found = provider;
                        break;
                    }
                }
                catch
                {
                }
            }

            return found;
        }
    }
}
