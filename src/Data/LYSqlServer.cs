/*
 * Adapts the library's database base class to SQL Server. LYSqlServer supplies the T-SQL pieces:
 * the '@' parameter prefix, the identity lookup, the sysobjects table check, schema queries and
 * date functions. LYSqlServerConnection builds the connection string and binds it to the SqlServer
 * provider. LYSqlServerField maps .NET types to SQL Server column types for CREATE TABLE, and
 * _CreateTableDDL collects those clauses. The login used by TableExists is read back out of the
 * connection string with a regular expression, so it depends on the uid=...; form the connection
 * class writes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using System.Text.RegularExpressions;

namespace OpenApi.Data
{
    /// <summary>
    /// SqlServer 数据库对象
    /// </summary>
    public class LYSqlServer : LYDBBase
    {

        /// <summary>
        /// 用指定的连接对象构造一个 LYSqlServer 对象
        /// </summary>
        /// <param name="connection">连接对象</param>
        public LYSqlServer(LYConnection connection)
            : base(connection)
        {
            SupportParameter = true;
            ParemeterChar = '@';
            Enclosed = "\"";
        }

        /// <summary>
        /// 获取数据库登陆用户名
        /// </summary>
        protected override string _GetDbUser()
        {
            string dbUser = string.Empty;
            // Lazily matches up to the first semicolon, so "Server=db;database=d;uid=sa;pwd=p;"
            // yields sa. Without a semicolon after the value nothing matches and the user stays
            // empty.
            Regex r = new Regex("uid=(\\S+?);", RegexOptions.IgnoreCase);
            Match m = r.Match(Connection.ConnectionString);
            if (m.Value != string.Empty)
                dbUser = m.Groups[1].Value;

            return dbUser;
        }

        /// <summary>
        /// 通过数据库特定的语法，创建数据表
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <param name="fields">字段集合</param>
        /// <returns>数据表的创建语句</returns>
        protected override string _CreateTableDDL(
            string tableName,
            List<LYDBFieldBase> fields)
        {
            List<string> fieldCollection = new List<string>();

            // Column clauses come from each field's CreateFieldTypeName and are joined with
            // commas.
            fields.ForEach(f => fieldCollection.Add(f.CreateFieldTypeName()));

            return string.Format("Create Table {0} ({1})",
                    tableName,
                    LYCollectionExtension.Join<string>(fieldCollection, ","));
        }

        /// <summary>
        /// 解析通过泛命令生成的特定数据库的用于获取当前时间的命令
        /// </summary>
        /// <param name="command">泛命令</param>
        /// <returns>特定数据库命令</returns>
        protected override string _ParseDate(string command)
        {
            // Replaces every {date} placeholder with getdate(), so "values ({date})" becomes
            // "values (getdate())".
            return command.Replace("{date}", "getdate()");
        }

        /// <summary>
        /// 执行插入语句
        /// </summary>
        /// <param name="command">需要执行的语句</param>
        /// <returns>新插入行的标识值</returns>
        public override int Insert(string command)
        {
            return Insert(command, null);
        }

        /// <summary>
        /// 执行插入语句
        /// </summary>
        /// <param name="command">需要执行的语句</param>
        /// <param name="parameters">命令参数</param>
        /// <returns>新插入行的标识值</returns>
        public override int Insert(string command, DbParameter[] parameters)
        {
            // The connection stays open across both statements, so @@Identity is read in the same
            // session as the insert.
            Open();
            Write(command, parameters);
            int id = this.Scalar<int>("select @@Identity");
            Close();
            return id;
        }

        /// <summary>
        /// 判断是否存在指定的表
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <returns>存在时返回 true</returns>
        public override bool TableExists(string tableName)
        {
            // Matches only user tables (type 'U') owned by the login read from the connection
            // string, so a table owned by another user reports false.
            string command = "select o.Name from sysobjects o, sysusers u where o.UID=u.UID and o.Type='U' and u.Name=@name and o.Name=@tableName";

            DbParameter[] parameters = new DbParameter[] {
                CreateParameter("name",DbUser), 
                CreateParameter("tableName",tableName)};

            return Exists(command, parameters);
        }

        /// <summary>
        /// 获取当前数据库的数据表列表
        /// </summary>
        /// <returns>表名列表</returns>
        public override List<string> GetTables()
        {
            // SqlClient's restrictions are catalog, owner, table and type: the catalog is the
            // database, any when the connection string names none.
            Open();
            DataTable tables = Connection.GetSchema("Tables", new string[] { DBName == string.Empty ? null : DBName });
            Close();
            return tables.ToList<string>("TABLE_NAME");
        }

        /// <summary>
        /// 获取数据表结构
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <returns>数据表结构数据集</returns>
        public override DataTable GetTableColumns(string tableName)
        {
            Open();
            // Restrictions are catalog, owner and table name. A null owner matches any owner.
            DataTable columns = Connection.GetSchema("Columns", new string[] { DBName == string.Empty ? null : DBName, null, tableName });
            Close();
            return columns;
        }

        /// <summary>
        /// 数据库克隆方法,可以通过当前数据库的复制自动构造一个全新的数据库
        /// </summary>
        public override ILYDB Clone()
        {
            // Builds a new object over a cloned connection rather than sharing this object's
            // connection.
            return new LYSqlServer(this.Connection.Clone());
        }


        /// <summary>
        /// 将日期格式转换成数据库特定的字符串,由使用者调用
        /// </summary>
        public override string DateTimeToString(DateTime value)
        {
            // ISO 8601 (the sortable format "s", culture-free), which SQL Server reads in any language.
            return string.Format("'{0:s}'", value);
        }

        /// <summary>
        /// 将 fieldName 所表示的日期字段格式化成字符串
        /// </summary>
        /// <param name="fieldName">日期字段名称</param>
        /// <returns>字符串格式化的 SQL 片断</returns>
        public override string DateTimeToString(string fieldName)
        {
            return string.Format("convert(varchar(30),{0},25)", fieldName);
        }

        /// <summary>
        /// 获取当前时间
        /// </summary>
        public override DateTime GetDate()
        {
            // Returns the server's clock, not the local one.
            string command = "select GetDate()";
            return this.Scalar<DateTime>(command);
        }

        /// <summary>
        /// 获取序列
        /// </summary>
        public override int GetNextSequence(string name)
        {
            // Every call throws LYDBException.
            throw new LYDBException("该方法没有定义!");
        }
    }

    /// <summary>
    /// SqlServer 连接对象
    /// </summary>
    public class LYSqlServerConnection : LYConnection
    {
        /// <summary>
        /// 根据数据源、用户名、口令. 完成 SqlServerConnection 对象实例化
        /// </summary>
        /// <param name="server">SqlServer 服务器名称</param>
        /// <param name="port">端口号</param>
        /// <param name="database">SqlServer 数据库名称</param>
        /// <param name="userName">用户名</param>
        /// <param name="password">口令</param>
        public LYSqlServerConnection(string server, int port,
            string database, string userName, string password)
        {
            // Port 0 leaves the port out; any other port follows the server after a comma, so
            // server db01 and port 1433 give Server=db01,1433. The shorter constructor always
            // passes 1433, so that form always writes a port.
            string portStr = port == 0 ? "" : string.Format(",{0}",port);

            string connectionString = string.Format("Server={0}{1};database={2};uid={3};pwd={4};",
                server, portStr, database, userName, password);

            // The uid=...; form written into this string is what _GetDbUser parses back.
            _CreateConnection(userName, connectionString, LYProvider.SqlServer);
        }

        /// <summary>
        /// 根据数据源、用户名、口令. 完成 SqlServerConnection 对象实例化，端口默认为 1433
        /// </summary>
        /// <param name="server">SqlServer 服务器名称</param>
        /// <param name="database">SqlServer 数据库名称</param>
        /// <param name="userName">用户名</param>
        /// <param name="password">口令</param>
        public LYSqlServerConnection(string server,
            string database, string userName, string password)
            : this(server, 1433, database, userName, password)
        { 
        }
    }

    /// <summary>
    /// SqlServer 的字段描述类，用于创建字段
    /// </summary>
    public class LYSqlServerField : LYDBFieldBase
    {
       internal LYSqlServerField(LYCreateAttribute field)
            : base(field)
        { }

       public LYSqlServerField(string name, Type type)
            : base(name, type)
        {
        }

        public LYSqlServerField(string name, Type type, int size)
            : base(name, type, size)
        {
        }

        public LYSqlServerField(string name, Type type, int size,
            int decimalSize, bool allowNull)
            : base(name, type, size, decimalSize, allowNull)
        {
        }

        public LYSqlServerField(string name, Type type, int size, bool allowNull)
            : base(name, type, size, allowNull)
        {
        }

        /// <summary>
        /// 生成字段类型子句
        /// </summary>
        /// <returns>字段类型子句</returns>
        internal override string CreateFieldTypeName()
        {
            string fieldType = string.Empty;
            // Maps on the CLR type's short name. A String over 8000 becomes Text, otherwise
            // VarChar, so Size 50 gives VarChar (50). Decimal uses Size as precision and Decimal
            // as scale, so 18 and 2 give Decimal(18,2). Unlisted types leave the type empty.
            switch (this.Type.Name)
            {
                case "String":
                    fieldType = this.Size > 8000 ?
                        "Text" : string.Format("VarChar ({0})", this.Size); break;
                case "Int16":
                    fieldType = "SmallInt"; break;
                case "Int32":
                    fieldType = "Int"; break;
                case "Int64":
                    fieldType = "BigInt"; break;
                case "Single":
                    fieldType = "Real"; break;
                case "Double":
                    fieldType = "Float"; break;
                case "Decimal":
                    fieldType = string.Format("Decimal({0},{1})", this.Size, this.Decimal); break;
                case "DateTime":
                    fieldType = "DateTime"; break;
                case "Byte[]":
                    fieldType = "Image"; break;
                case "Boolean":
                    fieldType = "Bit"; break;

            }

            // An automatic field becomes an Int identity starting at 1 with step 1, whatever its
            // CLR type. For example, field Id with nulls disallowed gives "Id Int IDENTITY(1,1)
            // not null".
            if (IsAutomatic)
                fieldType = "Int IDENTITY(1,1)";

            return string.Format("{0} {1}{2}",
                this.Name,
                fieldType,
               this.AllowNull ? string.Empty : " not null");
        }
    }
}
