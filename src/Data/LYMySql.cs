/*
 * Adapts LYDBBase to MySQL: '@' parameters, backtick quoting, sysdate() for {date}, and a
 * 1200-second timeout on every command built through _CreateCommand. Insert writes the row and
 * then reads @@Identity before Close, so the ID comes from the same session. Table, column and
 * existence lookups use DBName as the schema. GetNextSequence always throws LYDBException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Text.RegularExpressions;
using System.Data.Common;

namespace OpenApi.Data
{
    /// <summary>
    /// MySql操作类
    /// </summary>
    public class LYMySql : LYDBBase
    {
        /// <summary>
        /// 实例化
        /// </summary>
        /// <param name="connection">连接</param>
        public LYMySql(LYConnection connection)
            :base(connection)
        {
            // Parameters are named with '@', and identifiers are quoted with a backtick. This
            // matches the `NAME` clauses that LYMySqlField writes.
            SupportParameter = true;
            ParemeterChar = '@';
            Enclosed = "`";
        }

        /// <summary>
        /// 获取使用数据库的用户名
        /// </summary>
        /// <returns>用户名</returns>
        protected override string _GetDbUser()
        {
            string result=string.Empty;
            // The lazy group stops at the first semicolon after "User Id=", and the key may be
            // written in any case. For "Server=h;User Id=app;password=p;" the result is "app". A
            // string without that key, or with a space in the value, gives an empty name.
            Regex regex=new Regex("User Id=(\\S+?);", RegexOptions.IgnoreCase);
            Match match=regex.Match(Connection.ConnectionString);
            if (match.Value != string.Empty)
            {
                result = match.Groups[1].Value;
            }
            return result;
        }

        /// <summary>
        /// 创建一个转换语句
        /// </summary>
        /// <param name="command">语句</param>
        /// <param name="type">语句类型</param>
        /// <param name="parameters">语句参数</param>
        /// <returns>数据库转换语句组件</returns>
        protected override DbCommand _CreateCommand(string command, System.Data.CommandType type, DbParameter[] parameters)
        {
            // The base builds the command, and this override only raises CommandTimeout, which
            // counts seconds. 1200 seconds is 20 minutes.
            DbCommand result = base._CreateCommand(command, type, parameters);

            //解决语句运行超时的问题（编译仓储叶续表）
            result.CommandTimeout = 1200;
            return result;
        }

        /// <summary>
        /// 创建非公共表
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <param name="fields">字段列表</param>
        /// <returns>SQL语句</returns>
        protected override string _CreateTableDDL(string tableName, List<LYDBFieldBase> fields)
        {
            List<string> fieldCollection = new List<string>();
            // Column clauses come from each field's CreateFieldTypeName. A nullable String NAME of
            // size 50 and an automatic Int32 ID give "Create Table T (`NAME` VarChar(50),`ID` Int
            // Auto_Increment Primary Key)".
            fields.ForEach(f =>
            {
                fieldCollection.Add(f.CreateFieldTypeName());
            });
            return string.Format("Create Table {0} ({1})", tableName, fieldCollection.Join(","));
        }

        /// <summary>
        /// 转换时间格式命令
        /// </summary>
        /// <param name="command">SQL语句</param>
        /// <returns>转换后的SQL语句</returns>
        protected override string _ParseDate(string command)
        {
            // sysdate() gives the time at which the function runs, not the time the statement
            // started.
            return command.Replace("{date}", "sysdate()");
        }

        /// <summary>
        /// 插入记录并返回新创建的记录的ID
        /// </summary>
        /// <param name="command">插入语句</param>
        /// <returns>新创建的记录的ID</returns>
        public override int Insert(string command)
        {
            return Insert(command, null);
        }

        /// <summary>
        /// 插入记录并返回新创建的记录的ID
        /// </summary>
        /// <param name="command">插入语句</param>
        /// <param name="parameters">语句参数</param>
        /// <returns>新创建的记录的ID</returns>
        public override int Insert(string command, DbParameter[] parameters)
        {
            Open();
            Write(command, parameters);
            // @@Identity holds the last auto-increment value of the session. It is read after
            // Write and before Close, on the connection Open began.
            int id = Scalar<int>("select @@Identity");
            Close();
            return id;
        }

        /// <summary>
        /// 判断某个表格是否存在
        /// </summary>
        /// <param name="tableName">表格名称</param>
        /// <returns>是否存在</returns>
        public override bool TableExists(string tableName)
        {
            //不能使用Open和Close
            string command = "select Table_Name from Information_Schema.Tables where Table_Schema=@name and Table_Name=@tableName";
            // The schema is matched against DBName, and the table name is used exactly as given,
            // with no change of case.
            DbParameter[] parameters=new DbParameter[]{
                CreateParameter("name", DBName),
                CreateParameter("tableName", tableName)
            };
            return Exists(command, parameters);
        }

        /// <summary>
        /// 获取当前数据库的数据表列表
        /// </summary>
        /// <returns>表名列表</returns>
        public override List<string> GetTables()
        {
            // MySql's first restriction is the catalog; the database is the second.
            Open();
            DataTable tables = Connection.GetSchema("Tables", new string[] { null, DBName });
            Close();
            return tables.ToList<string>("TABLE_NAME");
        }

        /// <summary>
        /// 获取数据表结构
        /// </summary>
        /// <param name="tableName">表格名称</param>
        /// <returns>数据表结构数据集</returns>
        public override DataTable GetTableColumns(string tableName)
        {
            Open();
            // The Columns restrictions follow the same order as for Tables, with the table name
            // third.
            DataTable columns = Connection.GetSchema("Columns", new string[] { null, DBName, tableName });
            Close();
            return columns;
        }

        /// <summary>
        /// 克隆一个当前实例对象
        /// </summary>
        /// <returns>克隆的实例</returns>
        public override ILYDB Clone()
        {
            return new LYMySql(Connection.Clone());
        }

        /// <summary>
        /// 把时间类型数据转换成适合该DB的格式
        /// </summary>
        /// <param name="value">时间类型数据</param>
        /// <returns>适合该DB的格式数据</returns>
        public override string DateTimeToString(DateTime value)
        {
            // A fixed 24-hour pattern under the invariant culture keeps the digits and separators
            // independent of the current culture. The text is single-quoted for use as a literal.
            return string.Format("'{0}'", value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// 把时间类型字段数据转换成适合该DB的格式
        /// </summary>
        /// <param name="fieldName">时间类型字段名称</param>
        /// <returns>适合该DB的格式数据</returns>
        public override string DateTimeToString(string fieldName)
        {
            // The column name is returned unchanged.
            return fieldName;
        }

        /// <summary>
        /// 取时间
        /// </summary>
        /// <returns>当前时间</returns>
        public override DateTime GetDate()
        {
            // Reads the server's clock, not the client's.
            string command=string.Format("select sysdate()");
            return Scalar<DateTime>(command);
        }

        /// <summary>
        /// 从已知的序列中获取下一个ID
        /// </summary>
        /// <param name="name">序列名称</param>
        /// <returns>序列的下一个值</returns>
        public override int GetNextSequence(string name)
        {
            throw new LYDBException("该方法没有定义!");
        }
    }
}
