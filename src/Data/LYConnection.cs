/*
 * Wraps a DbConnection created through a DbProviderFactory, taking the connection string from an
 * explicit string, the application config or the registry. Each creation path ends by setting the
 * provider, factory, connection, ConnectionString and Name, and everything else relies on them:
 * commands and transactions come from the connection, adapters from the factory, and CreateData
 * builds the provider's data class around this object. Open applies the stored ConnectionString
 * again each time, and Clone builds an independent connection from the same settings.
 */
using System;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Configuration;
using System.Linq;
using OpenApi.IO;
using System.Text.RegularExpressions;
using OpenApi;
using OpenApi.Security;

namespace OpenApi.Data
{
    /// <summary>
    /// 创建数据库连接类；
    /// </summary>
    public class LYConnection
    {
        protected LYProvider _Provider;                             //数据库引擎
        /// <summary>
        /// Null until one of the _Create methods succeeds; _CreateConnection(string) checks it to
        /// learn whether the config or registry lookup found anything, and Open, Close and
        /// CreateCommand need it to be set.
        /// </summary>
        protected DbConnection _Connection;                          //连接对象
        protected DbProviderFactory _Factory;                        //工厂对象


        /// <summary>
        /// 获取连接数据库的数据库类型（Microsoft SQL Server、Oracle、SQLite等）。
        /// </summary>
        public string DataBaseType { get { return _Provider == null ? string.Empty : _Provider.DatabaseType; } }
        /// <summary>
        /// 获取连接数据库的名称。
        /// </summary>
        public string Name { get; private set; }
        /// <summary>
        /// 获取到数据库的连接字符串。
        /// </summary>
        public string ConnectionString { get; private set; }
        
        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <remarks>为方便而提供； 功能未定义。</remarks>
        internal LYConnection()
        {
        }

        /// <summary>
        /// 返回数据库连接实例。
        /// </summary>
        /// <param name="registerPath">Win32系统中存放工程需要数据的注册信息的父节点路径。其格式如:"CurrentUser\\Software\\Api\\OpenApi\\DB\\"。</param>
        /// <param name="name">数据库名称。</param>
        /// <remarks>方法继承自 System.Data.IDbConnection。</remarks>
        public LYConnection(string registerPath, string name)
        {
            // If the registry key is missing, nothing is set and no exception is raised here,
            // unlike the single-name constructor.
            _CreateConnectionFromRegister(registerPath, name);
        }

        /// <summary>
        /// 返回数据库连接实例。
        /// </summary>
        /// <param name="connectionName">数据库配置中连接name号（如：“add name="ConnectionString"”）。</param>
        public LYConnection(string connectionName)
        {
            _CreateConnection(connectionName);
        }

        /// <summary>
        /// 返回数据库连接实例。
        /// </summary>
        /// <param name="name">连接名称。</param>
        /// <param name="connectionString">连接字符串。</param>
        /// <param name="provider">数据库服务类型。</param>
        public LYConnection(string name, string connectionString, LYProvider provider)
        {
            _CreateConnection(name, connectionString, provider);
        }

        /// <summary>
        /// 创建连接实例，首先从配置文件中创建，如果不成功则从注册表中创建，否则报错。
        /// </summary>
        /// <param name="name">连接名称。</param>
        protected void _CreateConnection(string name)
        {
            // The config file is tried first, then the registry under the default path; an
            // exception is thrown only when both leave the connection unset.
            _CreateConnectionFromConfig(name);
            if (_Connection == null)
            {
                _CreateConnectionFromRegister(string.Empty, name);
            }
            if (_Connection == null)
            {
                throw new LYDBException(string.Format("连接节点名称[{0}]不存在！", name));
            }
        }

        /// <summary>
        /// 创建连接实例。
        /// </summary>
        /// <param name="name">连接名称。</param>
        /// <param name="connectionString">连接字符串。</param>
        /// <param name="provider">数据库服务类型。</param>
        /// <remarks>该方法如果成功，那么已经返回一个可用的连接实例。</remarks>
        protected void _CreateConnection(string name, string connectionString, LYProvider provider)
        {
            // A string containing "IsEncrypt=...;" is a wrapper whose real connection string is
            // everything after "conn=", so a wrapper without "conn=" is rejected. Matching is
            // case-sensitive, and strings without the marker are used as they are.
            Regex regex = new Regex(@"IsEncrypt=(.+?);");
            Match match = regex.Match(connectionString);
            if (match.Value != string.Empty)
            {
                bool isEncrypt = match.Groups[1].Value.Convert<bool>();
                regex = new Regex(@"conn=(.+)");
                match = regex.Match(connectionString);
                if (match.Value != string.Empty)
                {
                    // Removes an IsEncrypt=0; or IsEncrypt=1; that follows conn=, so "conn=Data
                    // Source=a.mdb;IsEncrypt=0;" yields "Data Source=a.mdb;". When the IsEncrypt
                    // value converts to true, the remainder is then AES-decrypted.
                    connectionString = match.Groups[1].Value.RegexReplace(@"IsEncrypt=[01];", string.Empty);
                    if (isEncrypt)
                    {
                        connectionString = LYCrypto.AES.Decrypt(connectionString);
                    }
                }
                else
                {
                    throw new LYDBException("连接字符串格式错误！");
                }
            }
            _Provider = provider;
            // GetFactory looks the provider up by its registered invariant name and throws if none
            // is registered; the factory is kept for CreateDataAdapter.
            _Factory = DbProviderFactories.GetFactory(_Provider.ProviderName);
            _Connection = _Factory.CreateConnection();
            // The processed, possibly decrypted string is stored both here and on the provider
            // object; Open applies this stored copy again before each opening.
            ConnectionString = _Connection.ConnectionString = connectionString;
            Name = name;
        }

        /// <summary>
        /// 从Config配置文件中返回数据库连接实例。
        /// </summary>
        /// <param name="connectionName">数据库配置中连接name号（如：“add name="ConnectionString"”）。</param>
        protected void _CreateConnectionFromConfig(string connectionName)
        {
            ConnectionStringSettingsCollection connStrs = ConfigurationManager.ConnectionStrings;
            if (connStrs.Count > 0)
            {
                ConnectionStringSettings connSetting;
                // An empty name selects the first connection string of the application's own config,
                // not one it inherits from machine.config.
                if (string.IsNullOrEmpty(connectionName))
                {
                    connSetting = connStrs.Cast<ConnectionStringSettings>().FirstOrDefault(s => s.ElementInformation.IsPresent);
                }
                else
                {
                    // The indexer returns null for an unknown name, so a missing entry sets
                    // nothing and leaves the fallback to the caller.
                    connSetting = connStrs[connectionName];
                }
                if (connSetting != null)
                {
                    // The provider comes from the entry's providerName attribute, and the entry's
                    // own name becomes the connection name.
                    LYProvider provider = LYProvider.FindByProviderName(connSetting.ProviderName);
                    _CreateConnection(connSetting.Name, connSetting.ConnectionString, provider);
                }
            }
        }

        /// <summary>
        /// 从注册表中返回数据库连接实例。
        /// </summary>
        /// <param name="registerPath">Win32系统中存放工程需要数据的注册信息的父节点路径。其格式如:"CurrentUser\\Software\\Api\\OpenApi\\DB\\"。</param>
        /// <param name="name">数据库名称。</param>
        /// <remarks>程序执行将会存在异常；不做异常处理。</remarks>
        protected void _CreateConnectionFromRegister(string registerPath, string name)
        {
            if (string.IsNullOrEmpty(registerPath))
            {
                registerPath = @"CurrentUser\Software\Api\OpenApi\DB\";
            }
            // The key is the path followed by the name, so the default path plus "Main" opens
            // CurrentUser\Software\Api\OpenApi\DB\Main.
            LYRegistry dbRegistry = LYRegistry.OpenPath(registerPath + name);
            if (dbRegistry != null)
            {
                string connectionString = dbRegistry.GetValue("ConnectionString");
                // Here encryption is flagged by a separate IsEncrypt value rather than inside the
                // string, and the IsEncrypt/conn= wrapper parsing of the three-argument
                // _CreateConnection is not applied.
                bool isEncrypt = dbRegistry.GetValue("IsEncrypt").Convert<bool>();
                if (isEncrypt)
                {
                    connectionString = LYCrypto.AES.Decrypt(connectionString);
                }
                string providerName = dbRegistry.GetValue("ProviderName");
                _Provider = LYProvider.FindByProviderName(providerName);
                _Factory = DbProviderFactories.GetFactory(_Provider.ProviderName);
                _Connection = _Factory.CreateConnection();
                ConnectionString = _Connection.ConnectionString = connectionString;
                Name = name;
            }
        }

        /// <summary>
        /// 指定可对数据源执行操作的DbDataAdapter。
        /// </summary>
        /// <remarks>方法继承自 System.Data.IDbDataAdapter。</remarks>
        internal DbDataAdapter CreateDataAdapter()
        {
            return _Factory.CreateDataAdapter();
        }

        /// <summary>
        /// 指定可对数据源执行操作的DbCommand。
        /// </summary>
        internal DbCommand CreateCommand()
        {
            return _Connection.CreateCommand();
        }

        /// <summary>
        /// 开启一个数据库事务。
        /// </summary>
        internal DbTransaction BeginTransaction()
        {
            // DbConnection.BeginTransaction requires the connection to be open already.
            return _Connection.BeginTransaction();
        }

        /// <summary>
        /// 获取连接对象的数据结构框架（Schema）。
        /// </summary>
        /// <param name="collectionName">结构集合名称，如Table，end用来表示结束符。</param>
        /// <returns></returns>
        /// <remarks>结果为结构集合元系据，如Table：TABLE_CATALOG、TABLE_SCHEMA、TABLE_NAME、
        /// TABLE_TYPE、DESCRIPTION、TABLE_PROPID、DATE_CREATED、DATE_MODIFIED。</remarks>
        internal DataTable GetSchema(string collectionName)
        {
            // Null restrictions return the whole collection without filtering.
            return GetSchema(collectionName, null);
        }

        /// <summary>
        /// 获取连接对象的数据结构框架（Schema）。
        /// </summary>
        /// <param name="collectionName">结构集合名称，如Table，end用来表示结束符。</param>
        /// <param name="restrictionValues">数据结构集合约束字符串;使用null表示省略时的内容。</param>
        /// <returns></returns>
        /// <remarks>结果为结构集合元系据，如Table：TABLE_CATALOG、TABLE_SCHEMA、TABLE_NAME、
        /// TABLE_TYPE、DESCRIPTION、TABLE_PROPID、DATE_CREATED、DATE_MODIFIED。</remarks>
        internal DataTable GetSchema(string collectionName, string[] restrictionValues)
        {
            return _Connection.GetSchema(collectionName, restrictionValues);
        }

        /// <summary>
        /// 打开数据库的连接，使数据库服务处于操作占用状态。
        /// </summary>
        public void Open()
        {
            // The state check makes repeated Open calls harmless and avoids assigning
            // ConnectionString to an open connection, which providers reject.
            if (_Connection.State != ConnectionState.Open)
            {
                _Connection.ConnectionString = ConnectionString;
                _Connection.Open();
            }
        }

        /// <summary>
        /// 关闭数据库的连接，使数据库服务独立工作。
        /// </summary>
        public void Close()
        {
            // Open and Close calls are not counted, so a method that opens and closes, such as
            // LYAccess.GetTables, leaves the connection closed even if its caller had opened it.
            if (_Connection.State != ConnectionState.Closed)
            {
                _Connection.Close();
            }
        }

        /// <summary>
        /// 利用LYProvider，创建数据库操作服务。
        /// </summary>
        /// <returns>data实例。</returns>
        public ILYDB CreateData()
        {
            // ClassName must resolve through Type.GetType, which needs an assembly-qualified name
            // for types outside the calling assembly and mscorlib. The type needs a constructor
            // taking an LYConnection, as LYAccess has, and an unresolved name yields null.
            Type type = Type.GetType(_Provider.ClassName);
            if (type != null)
            {
                return (ILYDB)Activator.CreateInstance(type, this);
            }
            return null;
        }

        /// <summary>
        /// 相对于已有的连接构建新的连接。
        /// </summary>
        /// <returns></returns>
        public LYConnection Clone()
        {
            // The copy gets its own closed DbConnection built from the same name, processed string
            // and provider, so it shares no open state with this one.
            return new LYConnection(Name, ConnectionString, _Provider);
        }
    }
}
