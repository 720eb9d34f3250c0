/*
 * Adapts the shared LYDBBase operations to an Excel workbook. The constructor fixes the dialect:
 * no statement parameters and bracket quoting for names. Schema lookups open the connection, call
 * GetSchema and close it again. Insert runs the statement without reading back a key, so it always
 * reports -1. Truncate issues a Drop Table statement, while DropTable and GetNextSequence always
 * throw LYDBException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.OleDb;
using System.Data;
using System.Data.Common;
using OpenApi;

namespace OpenApi.Data
{
    /// <summary>
    /// Excel操作描述类
    /// </summary>
    public class LYExcel : LYDBBase
    {
        /// <summary>
        /// 实例化
        /// </summary>
        /// <param name="connection">连接</param>
        public LYExcel(LYConnection connection)
            :base(connection)
        {
            // With parameters off, values have to travel inside the statement text itself.
            SupportParameter = false;
            // The other adapters quote with a single character; this string holds an opening and a
            // closing bracket.
            Enclosed = "[]";
        }

        /// <summary>
        /// 获取使用数据库的用户名
        /// </summary>
        /// <returns>用户名</returns>
        protected override string _GetDbUser()
        {
            // No user is read from the connection, so the name is always empty.
            return string.Empty;
        }

        /// <summary>
        /// 创建非公共表
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <param name="fields">字段列表</param>
        /// <returns>SQL语句</returns>
        protected override string _CreateTableDDL(string tableName, List<LYDBFieldBase> fields)
        {
            List<string> fieldCollection=new List<string>();
            // Each field contributes the clause from its own CreateFieldTypeName, and the clauses
            // are joined with commas. With LYExcelField, a nullable string A and a not-null Int32
            // B give "Create Table T (A Text,B Number not null)".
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
            // Every {date} placeholder becomes now(), which the provider evaluates.
            return command.Replace("{date}", "now()");
        }

        /// <summary>
        /// 获取表格列表
        /// </summary>
        /// <returns>表格列表</returns>
        public override List<string> GetTables()
        {
            List<string> result=new List<string>();
            Open();
            // The four restrictions are catalog, schema, table name and table type. Only the type
            // is filled, with TABLE, so other kinds of schema object are left out.
            DataTable tables = Connection.GetSchema("Tables", new string[]{ null, null, null, "TABLE" });
            foreach (DataRow row in tables.Rows)
            {
                result.Add((string)row["Table_Name"]);
            }
            Close();
            return result;
        }

        /// <summary>
        /// 获取表格列信息
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <returns>表格列信息</returns>
        public override DataTable GetTableColumns(string tableName)
        {
            Open();
            // The table name goes in as the third restriction and is upper-cased first. Catalog
            // and schema stay open.
            DataTable columns= Connection.GetSchema("Columns", new string[]{null, null, tableName.ToUpper()});
            Close();
            return columns;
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
            // The statement runs between Open and Close, and no generated key is queried, so the
            // result is -1 whatever was inserted.
            Write(command);
            Close();
            return -1;
        }

        /// <summary>
        /// 清空表格
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <returns>是否成功</returns>
        public override bool Truncate(string tableName)
        {
            // Emptying is done with a Drop Table statement, and true comes back without a look at
            // Execute's result.
            Execute(string.Format("Drop Table {0}", tableName));
            return true;
        }

        /// <summary>
        /// 移除表格
        /// </summary>
        /// <param name="name">名称</param>
        /// <returns>是否成功</returns>
        public override bool DropTable(string name)
        {
            throw new LYDBException("Excel不支持移除表格！");
        }

        /// <summary>
        /// 克隆一个当前实例对象
        /// </summary>
        /// <returns>克隆的实例</returns>
        public override ILYDB Clone()
        {
            // The copy gets its own connection from Connection.Clone(), and its constructor sets
            // the same dialect again.
            return new LYExcel(Connection.Clone());
        }

        /// <summary>
        /// 把时间类型数据转换成适合该DB的格式
        /// </summary>
        /// <param name="value">时间类型数据</param>
        /// <returns>适合该DB的格式数据</returns>
        public override string DateTimeToString(DateTime value)
        {
            // DateTime.ToString() uses the current culture, so the quoted text follows the
            // thread's regional settings.
            return string.Format("'{0}'", value.ToString());
        }

        /// <summary>
        /// 把时间类型字段数据转换成适合该DB的格式
        /// </summary>
        /// <param name="fieldName">时间类型字段名称</param>
        /// <returns>适合该DB的格式数据</returns>
        public override string DateTimeToString(string fieldName)
        {
            // Field names pass through unchanged.
            return fieldName;
        }

        /// <summary>
        /// 取时间
        /// </summary>
        /// <returns>当前时间</returns>
        public override DateTime GetDate()
        {
            // The select has no FROM clause, and Scalar turns the provider's Now() result into a
            // DateTime.
            string command = string.Format("select Now()");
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
