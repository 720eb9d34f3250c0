/*
 * Adapts LYDBBase to Oracle: ':' parameters bound by name, double-quoted identifiers, sysdate for
 * {date}, and dates converted with to_date/to_char under one shared mask. When an insert statement
 * uses sequence.nextval, Insert reads that sequence's currval before closing and returns it as the
 * new ID. CreateTable runs the base DDL and then each column comment statement. RegistNotification
 * and UnregistNotification keep a single change-notification registration in two fields, on a
 * connection of their own. Static helpers locate TNSNames.ora and list the aliases it defines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Data;
using System.Data.Common;
using Oracle.DataAccess.Client;
using OpenApi.IO;

namespace OpenApi.Data
{
    /// <summary>
    /// Oracle数据库操作
    /// </summary>
    public class LYOracle : LYDBBase
    {
        /// <summary>
        /// 实例化
        /// </summary>
        /// <param name="connection">数据库连接</param>
        public LYOracle(LYConnection connection)
            :base(connection)
        {
            // Parameters use ':' as Oracle SQL does, and names are quoted with a double quote, the
            // form LYOracleField writes.
            SupportParameter = true;
            ParemeterChar = ':';
            Enclosed = "\"";
        }

        /// <summary>
        /// 根据执行插入的语句获取其真实表格信息
        /// </summary>
        /// <param name="commandString">执行插入的语句</param>
        /// <returns>插入产生的ID</returns>
        int _GetSerial(string commandString)
        {
            // Stays -1 when the statement names no sequence, and Insert then returns -1.
            int serial = -1;

            //返回最后执行的插入序列所取的值
            string[] matches;
            // The pattern runs on the lower-cased text and captures the name before .nextval,
            // including any schema prefix. For "insert into t values (app.seq_t.nextval, 'x')" the
            // capture is "app.seq_t".
            if (commandString.ToLower().Match("([a-z0-9_.]+).nextval", out matches) != string.Empty)
            {
                //oracle最后执行的一个会话序列
                commandString = string.Format("select {0}.currval from dual", matches[1]);
                // The NUMBER result is unboxed as decimal and then narrowed to int. A value
                // outside the int range throws OverflowException.
                serial = (int)(decimal)_CreateCommand(commandString, CommandType.Text, null).ExecuteScalar();
            }

            return serial;
        }

        /// <summary>
        /// 获取使用数据库的用户名
        /// </summary>
        /// <returns>用户名</returns>
        protected override string _GetDbUser()
        {
            string result=string.Empty;
            // The match ignores case, so it also finds "User ID=" as LYOracleConnectionBase writes
            // it. For "Data Source=x;User ID=app;Password=p" the result is "app".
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
        protected override DbCommand _CreateCommand(string command, CommandType type, DbParameter[] parameters)
        {
            // Each call gets a command of its own, as in LYDBBase, which joins a running transaction.
            DbCommand result = base._CreateCommand(command, type, parameters);

            //默认为false
            //如果此属性为 False （属性的默认值），则连接对象使用 SQL 语句中使用的位置参数传递参数值。
            //如果此属性为 True ，则驱动程序使用 OracleParameter 对象 ParameterName 属性中的名称绑定参数值，而不使用参数的位置。
            System.Reflection.PropertyInfo prop = result.GetType().GetProperty("BindByName");
            // Only a command type that has a BindByName property is changed. With it set,
            // parameters are matched by name, so their order in the array need not follow the
            // statement.
            if (prop != null)
            {
                prop.SetValue(result, true, null);
            }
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
            LYOracleTable table = new LYOracleTable(tableName);
            // Every field must be an LYOracleField, because the `as` cast puts null in the table's
            // list for any other field type.
            table.Fields = fields.ConvertAll<LYOracleField>(field => field as LYOracleField);
            return table.CreateDDL();
        }

        /// <summary>
        /// 创建数据表，字段注释在建表后逐条执行，同LYOracleTable.Create
        /// </summary>
        /// <param name="tableName">数据表名称</param>
        /// <param name="fields">数据表字段列表</param>
        /// <returns>返回true表示成功</returns>
        public override bool CreateTable(string tableName, List<LYDBFieldBase> fields)
        {
            bool result = base.CreateTable(tableName, fields);
            if (result)
            {
                // The comment statements are built by a second LYOracleTable over the same fields.
                // They run one by one, and only after the base call reports success, because a
                // column comment needs the table to exist.
                new LYOracleTable(tableName) { Fields = fields.ConvertAll(field => field as LYOracleField) }._CreateCommentDDL().ForEach(c => Execute(c));
            }
            return result;
        }

        /// <summary>
        /// 转换时间格式命令
        /// </summary>
        /// <param name="command">SQL语句</param>
        /// <returns>转换后的SQL语句</returns>
        protected override string _ParseDate(string command)
        {
            // Every {date} placeholder becomes sysdate, the server's current date and time.
            return command.Replace("{date}", "sysdate");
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
            //Close要写到Insert之后，因为Insert要用到数据连接。
            int serial = _GetSerial(command);
            Close();
            return serial;
        }

        /// <summary>
        /// 判断某个表格是否存在
        /// </summary>
        /// <param name="tableName">表格名称</param>
        /// <returns>是否存在</returns>
        public override bool TableExists(string tableName)
        {
            //不能使用Open和Close
            string command = "select Table_Name from All_Tables where Owner=:tableUser and Table_Name=:tableName";
            // Owner and table name are upper-cased because All_Tables holds unquoted names in
            // upper case.
            DbParameter[] parameters=new DbParameter[]{
                CreateParameter("tableUser", DbUser.ToUpper()),
                CreateParameter("tableName", tableName.ToUpper())
            };
            return Exists(command, parameters);
        }

        /// <summary>
        /// 如果序列不存在，创建新序列
        /// </summary>
        /// <param name="sequence">序列名</param>
        /// <returns>返回是否创建或已存在</returns>
        public override bool CreateSequence(string sequence)
        {
            string command = "select sequence_name from user_sequences where sequence_name=:seq";
            DbParameter[] parameters=new DbParameter[]{CreateParameter("seq", sequence.ToUpper())};
            // result stays 0 when the sequence already exists, so the method returns true. It
            // returns false only when create sequence throws.
            int result = 0;
            if (!Exists(command, parameters))
            {
                // The lookup uses the upper-cased name, while create sequence gets the name as
                // given. nocache stops values from being preallocated.
                command = string.Format("create sequence {0} nocache", sequence);
                try
                {
                    result = Execute(command);
                }
                catch
                {
                    result = -1;
                }
            }
            return result != -1;
        }

        /// <summary>
        /// 克隆一个当前实例对象
        /// </summary>
        /// <returns>克隆的实例</returns>
        public override ILYDB Clone()
        {
            // The copy is built on a cloned connection, and its constructor sets the same Oracle
            // dialect again.
            return new LYOracle(Connection.Clone());
        }

        /// <summary>
        /// 把时间类型数据转换成适合该DB的格式
        /// </summary>
        /// <param name="value">时间类型数据</param>
        /// <returns>适合该DB的格式数据</returns>
        public override string DateTimeToString(DateTime value)
        {
            // The .NET pattern yyyy-MM-dd HH:mm:ss and the Oracle mask yyyy-mm-dd hh24:mi:ss
            // describe the same text, so the literal parses back to the same second.
            return string.Format("to_date('{0}','yyyy-mm-dd hh24:mi:ss')", value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// 把时间类型字段数据转换成适合该DB的格式
        /// </summary>
        /// <param name="fieldName">时间类型字段名称</param>
        /// <returns>适合该DB的格式数据</returns>
        public override string DateTimeToString(string fieldName)
        {
            // Uses the same mask, so query results come back as text in the form the other
            // overload writes.
            return string.Format("to_char({0},'yyyy-mm-dd hh24:mi:ss')", fieldName);
        }

        /// <summary>
        /// 取时间
        /// </summary>
        /// <returns>当前时间</returns>
        public override DateTime GetDate()
        {
            // dual is Oracle's one-row table, so the scalar is a single server sysdate.
            string command="select sysdate from dual";
            return Scalar<DateTime>(command);
        }

        /// <summary>
        /// 从已知的序列中获取下一个ID
        /// </summary>
        /// <param name="name">序列名称</param>
        /// <returns>序列的下一个值</returns>
        public override int GetNextSequence(string name)
        {
            // Each call advances the sequence, and the name is placed in the statement text
            // unquoted.
            string command=string.Format("select {0}.nextval from dual", name);
            return Scalar<int>(command);
        }

        /// <summary>
        /// Holds the one active registration. While it is not null, RegistNotification refuses to
        /// register another.
        /// </summary>
        OracleDependency _Notice;
        /// <summary>
        /// A connection separate from Connection but built from the same connection string. The
        /// registration is made on it, and UnregistNotification removes it through it.
        /// </summary>
        OracleConnection _Connection;
        /// <summary>
        /// 注册通知
        /// </summary>
        /// <param name="port">注册端口</param>
        /// <param name="command">要查询的SQL语句</param>
        /// <param name="callback">注册成功后，当注册的语句与SQL语句匹配时执行的回调函数</param>
        public void RegistNotification(int port, string command, OnChangeEventHandler callback)
        {
            if (_Notice != null)
            {
                throw new LYDBException("通知已注册过，不能重复注册！");
            }

            // Port is static on OracleDependency, so this sets the listener port for the whole
            // process, not just for this registration.
            OracleDependency.Port = port;
            _Connection = new OracleConnection(Connection.ConnectionString);
            OracleCommand cmd = new OracleCommand(command, _Connection);
            _Notice = new OracleDependency(cmd);
            // Changes are tracked against the query's result rather than against every change to
            // its tables, and the ROWIDs of changed rows come with each notification.
            _Notice.QueryBasedNotification = true;
            _Notice.RowidInfo = OracleRowidInfo.Include;
            _Notice.OnChange += callback;
            // Create notification.
            cmd.Notification.IsNotifiedOnce = false;
            cmd.Notification.Timeout = 0;
            cmd.Notification.IsPersistent = true;//开启干侍

            _Connection.Open();
            try
            {
                // Executing the query is what creates the registration. The reader is disposed at
                // once because only the registration is needed, and the finally closes the
                // connection even when execution throws.
                using (cmd.ExecuteReader())
                { 
                }
            }
            finally
            {
                _Connection.Close();
            }
        }

        /// <summary>
        /// 注册通知
        /// </summary>
        /// <param name="command">要查询的SQL语句</param>
        /// <param name="callback">注册成功后，当注册的语句与SQL语句匹配时执行的回调函数</param>
        public void RegistNotification(string command, OnChangeEventHandler callback)
        {
            // Uses port 49500; UnregistNotification removes the registration.
            RegistNotification(49500, command, callback);
        }

        /// <summary>
        /// 取消已注册的通知
        /// </summary>
        public void UnregistNotification()
        {
            if (_Notice != null)
            {
                // Needs the connection that registered the notification, open while the registration
                // is removed. Clearing the fields lets a new notification be registered.
                _Connection.Open();
                try
                {
                    _Notice.RemoveRegistration(_Connection);
                }
                finally
                {
                    _Connection.Close();
                }
                _Notice = null;
                _Connection = null;
            }
        }

        #region 静态函数
        /// <summary>
        /// 获取Oracle TNS文件名，包含路径
        /// </summary>
        /// <returns>Oracle TNS文件名</returns>
        public static string GetTNSPath()
        {
            // The lookup order is TNS_ADMIN, used as the directory itself, then ORACLE_HOME, then
            // the Oracle_Home value under the registry's Oracle key. The last two get
            // \Network\Admin appended. With only ORACLE_HOME set to H, the result is
            // H\Network\Admin\TNSNames.ora.
            string home = Environment.GetEnvironmentVariable("TNS_ADMIN");
            if (string.IsNullOrEmpty(home))
            {
                home = Environment.GetEnvironmentVariable("ORACLE_HOME");
                if (string.IsNullOrEmpty(home))
                {
                    string regKey = @"LocalMachine/Software/Oracle";
                    var keys = LYRegistry.GetSubKeys(regKey);
                    // Only the first subkey is read, so when several Oracle entries exist, the
                    // first one listed decides the home.
                    regKey += "/" + keys[0];
                    home = LYRegistry.GetValue(regKey, "Oracle_Home");
                }
                home += @"\Network\Admin";
            }
            return home + @"\TNSNames.ora";
        }

        /// <summary>
        /// 用正则解析ora文件，读取数据库别名
        /// </summary>
        /// <param name="path">ora文件的全名</param>
        /// <returns>数据库别名</returns>
        public static List<string> ReadTNS(string path)
        {
            List<string> result = new List<string>();
            using (System.IO.StreamReader reader = new System.IO.StreamReader(path))
            {
                string file = reader.ReadToEnd();

                //匹配数据库名称
                Regex regex = new Regex(@"^([^\s=]+) *=[\s\S]+?\)", RegexOptions.Multiline);
                // A match must start at a line whose first character is neither whitespace nor
                // '=', so indented lines inside an entry are skipped. The lazy run up to the first
                // ')' only confirms that a definition follows. For "ORCL =" followed by an
                // indented (DESCRIPTION = ... block, the capture is ORCL.
                foreach (Match match in regex.Matches(file))
                {
                    result.Add(match.Groups[1].Value);
                }
            }

            return result;
        }

        /// <summary>
        /// 使用缺省路径获取Oracle TNS文件名
        /// </summary>
        public static List<string> ReadTNS()
        {
            // Reads from the path GetTNSPath works out.
            return ReadTNS(GetTNSPath());
        }
        #endregion
    }
}
