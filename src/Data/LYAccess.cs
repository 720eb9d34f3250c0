/*
 * Supplies the Access-specific SQL and schema handling for the LYDBBase data service. Column
 * definitions come from each field's CreateFieldTypeName, dates use Access functions and #...#
 * literals, and new row identities are read back with @@IDENTITY. GetTables, GetTableColumns,
 * Insert and Truncate each wrap their work in Open and Close on the shared LYConnection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using OpenApi;

namespace OpenApi.Data
{
    /// <summary>
    /// 提供对Access数据库操作服务类。
    /// </summary>
    public class LYAccess : LYDBBase
    {
        public LYAccess(LYConnection connection) 
            : base(connection)
        {
            SupportParameter = true;
            ParemeterChar = '@';
            Enclosed = "[]";
        }


        protected override string _GetDbUser()
        {
            string[] strs;
            // Capture group 1 is the text between "User ID=" (in any case) and the next semicolon,
            // which LYAccess2007Connection fills with the user name.
            Connection.ConnectionString.Match("User ID=(\\S*?);", RegexOptions.IgnoreCase, out strs);
            return strs[1];
        }

        protected override string _CreateTableDDL(string tableName, List<LYDBFieldBase> fields)
        {
            List<string> fieldCollection = new List<string>();
            fields.ForEach((f) => { fieldCollection.Add(f.CreateFieldTypeName()); });
            // Example: a nullable string field Title of size 50 and a non-null automatic field ID
            // on table Books give "Create Table Books (Title VarChar (50),ID Counter(1,1) not
            // null)".
            return string.Format("Create Table {0} ({1})", tableName, fieldCollection.Join(","));
        }

        protected override string _ParseDate(string command)
        {
            // Replaces every "{date}" placeholder with the Access date() function, so "where D <
            // {date}" becomes "where D < date()".
            return command.Replace("{date}", "date()");
        }

        /// <summary>
        /// 获取当前连接使用的数据库中所有表名称的集合。
        /// </summary>
        public override List<string> GetTables()
        {
            List<string> result = new List<string>();
            Open();
            // The fourth restriction is the table type, so only entries of type TABLE are listed
            // and views or system tables are left out.
            DataTable dtTables = Connection.GetSchema("Tables", new string[] { null, null, null, "TABLE" });
            foreach (DataRow row in dtTables.Rows)
            {
                result.Add((string)row["Table_Name"]);
            }
            Close();
            return result;
        }

        public override DataTable GetTableColumns(string tableName)
        {
            DataTable result = new DataTable();
            //语法：DataTable GetSchema(string collectionName, string[] restrictionValues)
            //功能：列结构：[0]:表配置目录无、[1]:表结构、[2]:表名称
            Open();
            result = Connection.GetSchema("Columns", new string[] { null, null, tableName.ToUpper() });
            Close();
            return result;
        }

        /// <summary>
        /// 执行插入命令并返回被新增的行的标识。
        /// </summary>
        /// <param name="command">Sql命令语句。</param>
        /// <returns></returns>
        public override int Insert(string command)
        {
            return Insert(command, null);
        }

        /// <summary>
        /// 执行插入命令并返回被新增的行的标识。
        /// </summary>
        /// <param name="command">Sql命令语句。</param>
        /// <param name="parameters">命令中使用的参数数组。</param>
        /// <returns></returns>
        public override int Insert(string command, DbParameter[] parameters)
        {
            // Opening here keeps one connection across the insert and the identity query, because
            // @@IDENTITY reports the last identity generated on that same connection.
            Open();
            Write(command, parameters);
            command = string.Format("select @@IDENTITY");
            int result = Scalar<int>(command);
            Close();
            return result;
        }

        public override bool Truncate(string tableName)
        {
            Open();
            string command = "delete from " + tableName;
            // The result of this delete, not of the alter, decides the return value: any result
            // other than -1 counts as success.
            int result = Write(command);
            // Resets the auto-number seed of a column named ID so that new rows start at 1 again.
            command = "alter table " + tableName + " alter column ID counter(1,1)";
            Write(command);
            Close();
            return result != -1;
        }

        public override ILYDB Clone()
        {
            return new LYAccess(Connection.Clone());
        }

        public override string DateTimeToString(DateTime value)
        {
            // Access date literals are wrapped in '#' and read month first, whatever the culture.
            return string.Format("#{0}#", value.ToString("MM/dd/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
        }

        public override string DateTimeToString(string fieldName)
        {
            return fieldName;
        }
        
        public override DateTime GetDate()
        {
            string command = "select Now()";
            return Scalar<DateTime>(command);
        }

        public override int GetNextSequence(string name)
        {
            throw new LYDBException("该方法没有定义!");
        }

    }
}
