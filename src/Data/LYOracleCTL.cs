/*
 * Writes SQL*Loader control files and runs Sqlldr.exe on them. A control file is either a header
 * pointing at external DataFiles, written in one call by CreateCTL(Encoding), or a header with
 * INFILE * and BEGINDATA followed by inline rows. For inline rows, BeginCreate opens _CTLWriter
 * and writes the header, AppendCTLData adds rows, and EndCreate closes the writer, in that order.
 * CreateCTL(DataTable) and CreateCTL<T> rebuild Fields from their data and then run that sequence
 * themselves. Execute runs the loader on FileName and turns a non-zero exit code, or a bad file,
 * into LYDBException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Data;
using OpenApi.Shell;
using OpenApi.IO;

namespace OpenApi.Data
{
    /// <summary>
    /// 创建Oracle控制文件(CTL)
    /// </summary>
    public class LYOracleCTL
    {
        /// <summary>
        /// Set by BeginCreate and required by both AppendCTLData overloads. EndCreate closes it but
        /// leaves it assigned, so rows can be added only between BeginCreate and EndCreate.
        /// </summary>
        StreamWriter _CTLWriter;

        /// <summary>
        /// 控制文件名
        /// </summary>
        public string FileName { get; private set; }

        /// <summary>
        /// 直接加载（大文件）
        /// </summary>
        public bool Direct { get; set; }

        /// <summary>
        /// 如果使用直接加载，该值有效，如果是True，则强制加载，不写日志
        /// </summary>
        public bool Unrecoverable { get; set; }

        /// <summary>
        /// 跳过行数
        /// </summary>
        public int Skip { get; set; }

        /// <summary>
        /// 加载方法
        /// </summary>
        public LYOracleCTLMethod LoadMethod { get; set; }

        /// <summary>
        /// 加载表名
        /// </summary>
        public string TableName { get; set; }

        /// <summary>
        /// 字段结束符
        /// </summary>
        public LYOracleCTLFieldTerminatedChar FieldTerminated { get; set; }

        /// <summary>
        /// 自定义字段结束符
        /// </summary>
        public char FieldTerminatedChar { get; set; }

        /// <summary>
        /// 封闭符
        /// </summary>
        public char EnclosedChar { get; set; }

        /// <summary>
        /// 数据文件列表
        /// </summary>
        public List<string> DataFiles { get; set; }

        /// <summary>
        /// 字段列表
        /// </summary>
        public List<LYOracleField> Fields;

        /// <summary>
        /// The defaults are a direct, unrecoverable load appending to the table, comma terminators
        /// and a double-quote enclosure. char.MinValue in FieldTerminatedChar means no custom
        /// terminator. The constructor is internal, so outside callers have to supply a table name
        /// or a table.
        /// </summary>
        internal LYOracleCTL(string fileName)
        {
            FileName = fileName;
            Direct = true;
            Unrecoverable = true;
            Skip = 0;
            LoadMethod = LYOracleCTLMethod.Append;
            TableName = string.Empty;
            FieldTerminated = LYOracleCTLFieldTerminatedChar.Comma;
            FieldTerminatedChar = char.MinValue;
            EnclosedChar = '"';
            DataFiles = new List<string>();
            Fields = new List<LYOracleField>();
        }

        /// <summary>
        /// 创建一个Oracle控制文件(CTL)
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <param name="tableName">表名</param>
        public LYOracleCTL(string fileName, string tableName)
            : this(fileName)
        {
            TableName = tableName;
        }

        /// <summary>
        /// 创建Oracle控制文件
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <param name="table">表实例类</param>
        public LYOracleCTL(string fileName, LYOracleTable table)
            :this(fileName, table.Name)
        {
            // Fields takes the table's own list, not a copy, so later additions through either
            // show in both. CreateCTL(DataTable) and CreateCTL<T> replace Fields with a new list.
            Fields = table.Fields;
        }

        /// <summary>
        /// 获取字段结束符字符串
        /// </summary>
        /// <returns>字段结束符字符串</returns>
        string _GetFieldTerminated()
        {
            // Gives the control-file spelling of the terminator: a tab as the hex literal X'09',
            // whitespace as the keyword WHITESPACE, and comma or a custom character in quotes. Any
            // enum value no case covers falls back to a bare comma.
            string result = ",";
            switch(FieldTerminated)
            {
            case LYOracleCTLFieldTerminatedChar.Tab:
                result = "X'09'";
                break;
            case LYOracleCTLFieldTerminatedChar.WriteSpace:
                result = "WHITESPACE";
                break;
            case LYOracleCTLFieldTerminatedChar.Comma:
                result = "','";
                break;
            case LYOracleCTLFieldTerminatedChar.Other:
                result = string.Format("'{0}'", FieldTerminatedChar);
                break;
            }
            return result;
        }

        /// <summary>
        /// 获取字段结束符字符
        /// </summary>
        /// <returns>字段结束符字符</returns>
        char _GetFieldTerminatedChar()
        {
            // Gives the character actually written between values in data rows. It must agree case
            // by case with _GetFieldTerminated; for example, Tab gives '\t' here and X'09' there.
            char result = ',';
            switch(FieldTerminated)
            {
            case LYOracleCTLFieldTerminatedChar.Tab:
                result = '\t';
                break;
            case LYOracleCTLFieldTerminatedChar.WriteSpace:
                result = ' ';
                break;
            case LYOracleCTLFieldTerminatedChar.Comma:
                result = ',';
                break;
            case LYOracleCTLFieldTerminatedChar.Other:
                result = FieldTerminatedChar;
                break;
            }
            return result;
        }

        /// <summary>
        /// 创建控制文件
        /// </summary>
        /// <param name="writer">文件写入器</param>
        /// <param name="hasData">是否包含数据开始符</param>
        void _CreateCTL(StreamWriter writer, bool hasData)
        {
            List<string> text = new List<string>();

            #region 结构说明
            /*
             * OPTIONS (DIRECT=TRUE)
             * load data
             * infile 'test1.dat'
             * append
             * into table demos
             * fields terminated by ","
             * trailing nullcols
             * (
             *  field1,
             *  field2
             * )
             */
            #endregion

            // OPTIONS carries DIRECT=TRUE for a direct load and SKIP=n when rows are skipped.
            string options = (Direct ? ",DIRECT=TRUE" : string.Empty) + (Skip != 0 ? ",SKIP=" + Skip : string.Empty);
            // Each option starts with a comma, which Substring(1) strips from the first. Direct
            // with Skip 2 gives ",DIRECT=TRUE,SKIP=2" and so OPTIONS(DIRECT=TRUE,SKIP=2). With no
            // direct load and Skip 0, the OPTIONS line is left out.
            if (options.Length > 0)
            {
                text.Add(string.Format("OPTIONS({0})", options.Substring(1)));
            }
            // UNRECOVERABLE is written only for a direct load, as the Unrecoverable property
            // requires.
            if (Direct && Unrecoverable)
            {
                text.Add("UNRECOVERABLE");
            }
            text.Add("LOAD DATA");
            // Each external data file gets its own INFILE line. With hasData, INFILE * is added so
            // the rows after BEGINDATA are read as well.
            foreach (var file in DataFiles)
            {
                text.Add(string.Format("INFILE '{0}'", file));
            }
            if (hasData)
            {
                text.Add("INFILE *");
            }
            // The load method is written as its enum name in upper case; for example, Append
            // becomes APPEND.
            text.Add(LoadMethod.ToString().ToUpper());
            text.Add(string.Format("INTO TABLE {0}", TableName));
            text.Add(string.Format("FIELDS TERMINATED BY {0}", _GetFieldTerminated()));
            // char.MinValue means no enclosure, and AppendCTLData then writes values bare.
            if (EnclosedChar != char.MinValue)
            {
                text.Add(string.Format("OPTIONALLY ENCLOSED BY '{0}'", EnclosedChar));
            }
            // TRAILING NULLCOLS loads fields missing at the end of a row as null instead of
            // rejecting the row.
            text.Add("TRAILING NULLCOLS");
            List<string> ctlFields=new List<string>();
            Fields.ForEach(field => {
                // Names are upper-cased and double-quoted, so they match Oracle's stored
                // upper-case column names exactly.
                string ctlField=string.Format("\"{0}\"", field.Name.ToUpper());
                if (field.Type.Equals(typeof(DateTime)))
                {//日期类型要加Date说明
                    // The mask matches the text _CellText writes for DateTime values, so inline
                    // dates parse with the same pattern.
                    ctlField=string.Format("{0} DATE 'yyyy-mm-dd hh24:mi:ss'", ctlField);
                }
                ctlFields.Add(ctlField);
            });
            // For example, fields Id and Created (DateTime) give ("ID","CREATED" DATE 'yyyy-mm-dd
            // hh24:mi:ss').
            text.Add(string.Format("({0})", ctlFields.Join(",")));
            if (hasData)
            {
                // BEGINDATA carries its own line break because the header lines are joined without
                // a trailing one. Without it, the first data row would not start on a new line.
                text.Add("BEGINDATA\r\n");
            }

            // With a null writer, the text is built and then discarded.
            if (writer != null)
            {
                writer.Write(text.Join("\r\n"));
            }
        }

        #region 一次性创建控制文件
        /// <summary>
        /// 创建控制文件
        /// </summary>
        /// <param name="encoding">编码</param>
        public void CreateCTL(Encoding encoding)
        {
            // The file is overwritten and only the header is written, so the data has to come from
            // DataFiles.
            StreamWriter writer = new StreamWriter(FileName, false, encoding);
            _CreateCTL(writer, false);
            writer.Close();
        }

        /// <summary>
        /// 创建控制文件
        /// </summary>
        public void CreateCTL()
        {
            CreateCTL(Encoding.Default);
        }

        /// <summary>
        /// 创建控制文件
        /// </summary>
        /// <param name="table">要保存的表</param>
        public void CreateCTL(DataTable table)
        {
            // Fields is rebuilt from the columns in column order, so the header matches the row
            // values taken by index below. TableName must already be set, since it is not taken
            // from the DataTable.
            Fields = new List<LYOracleField>();
            foreach (DataColumn column in table.Columns)
            {
                Fields.Add(new LYOracleField(column.ColumnName, column.DataType));
            }
            BeginCreate();
            foreach (DataRow row in table.Rows)
            {
                string[] cellValues = new string[table.Columns.Count];
                for (int i = 0; i < cellValues.Length; i++)
                {
                    // DBNull is written as an empty string.
                    cellValues[i] = _CellText(row[i]);
                }
                AppendCTLData(cellValues);
            }
            EndCreate();
        }

        /// <summary>
        /// 创建控制文件
        /// </summary>
        /// <typeparam name="T">DataEntity的子类</typeparam>
        /// <param name="entities">DataEntity的子类实例列表</param>
        public void CreateCTL<T>(List<T> entities) where T :class, ILYDataEntity
        {
            // The table name comes from T's LYTableBindAttribute and the fields from its
            // LYDataFieldAttribute entries. The same field list is walked for the header and for
            // every entity, so value order always equals column order.
            LYTableBindAttribute bindAttr = new LYTableBindAttribute();
            LYAttributeDictionary.GetClass<LYTableBindAttribute, T>(ref bindAttr);
            TableName = bindAttr.Name;

            Fields = new List<LYOracleField>();
            List<LYDataFieldAttribute> fields = new List<LYDataFieldAttribute>();
            LYAttributeDictionary.Get<LYDataFieldAttribute, T>(fields);
            foreach (var field in fields)
            {
                Fields.Add(new LYOracleField(field.Name, field.Type));
            }
            BeginCreate();
            entities.ForEach(entity =>
            {
                List<string> data = new List<string>();
                foreach (var field in fields)
                {
                    // A null property value comes back as DBNull and is written as an empty string.
                    data.Add(_CellText(field.GetValue(entity)));
                }
                AppendCTLData(data.ToArray());
            });
            EndCreate();
        }
        #endregion

        #region 分次创建数据
        /// <summary>
        /// 开始创建控制文件
        /// </summary>
        /// <param name="encoding">编码</param>
        public void BeginCreate(Encoding encoding)
        {
            // File.Create replaces any existing file. The writer stays open for AppendCTLData
            // until EndCreate.
            _CTLWriter = new StreamWriter(File.Create(FileName), encoding);
            _CreateCTL(_CTLWriter, true);
        }

        /// <summary>
        /// 开始创建控制文件
        /// </summary>
        public void BeginCreate()
        {
            BeginCreate(Encoding.Default);
        }

        /// <summary>
        /// 结束创建控制文件
        /// </summary>
        public void EndCreate()
        {
            // Does nothing when BeginCreate has not run.
            if (_CTLWriter != null)
            {
                _CTLWriter.Close();
            }
        }

        /// <summary>
        /// 增加数据行
        /// </summary>
        /// <param name="line">数据行</param>
        public void AppendCTLData(string line)
        {
            if (_CTLWriter == null)
            {
                throw new LYDBException("数据添加错误，请先使用BeginCreate创建文件！");
            }
            // The line is written as given, with no terminator or enclosure added, so it must
            // already follow the header's format.
            _CTLWriter.WriteLine(line);
        }

        /// <summary>
        /// 添加数据值
        /// </summary>
        /// <param name="data">数据值，系统会自动添加分隔符和封闭符</param>
        public void AppendCTLData(params string[] data)
        {
            if (_CTLWriter == null)
            {
                throw new LYDBException("数据添加错误，请先使用BeginCreate创建文件！");
            }

            // The terminator and enclosure come from the same properties the header used, so rows
            // and header agree.
            string fieldTerminatedChar = _GetFieldTerminatedChar().ToString();
            // An empty enclosure leaves values bare. Otherwise any enclosure character inside a
            // value is doubled first; with the default double quote, a"b becomes a""b.
            string enclosedChar = EnclosedChar == char.MinValue ? string.Empty : EnclosedChar.ToString();
            // The enclosure character is doubled inside values, as SQL*Loader reads it.
            _CTLWriter.WriteLine(Array.ConvertAll(data, value => enclosedChar.Length == 0 ? value : value.Replace(enclosedChar, enclosedChar + enclosedChar)).Join(fieldTerminatedChar, enclosedChar));
        }

        /// <summary>
        /// A value's text: dates in the control file's mask 'yyyy-mm-dd hh24:mi:ss', culture-free.
        /// </summary>
        static string _CellText(object value)
        {
            // DBNull.ToString() gives an empty string, so a missing value becomes an empty field,
            // which the loader reads as null.
            return value is DateTime date ? date.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) : value.ToString();
        }
        #endregion

        #region 执行Oracle命令
        /// <summary>
        /// 执行Oracle命令
        /// </summary>
        /// <param name="userid">用户名+密码+数据库实例</param>
        /// <param name="logPath">存放日志的目录，缺省为CTL所在目录</param>
        /// <param name="errors">错误，如果到达该数值自动中断</param>
        /// <param name="clearFile">是否清除Oracle执行后产生的控制文件和日志文件，默认为True</param>
        public void Execute(string userid, string logPath, int errors, bool clearFile)
        {
            // FileName must already exist, so CreateCTL, or BeginCreate followed by EndCreate, has
            // to run first.
            FileInfo file = new FileInfo(FileName);
            if (!file.Exists)
            {
                throw LYIOException.FileNotExists(FileName);
            }

            List<string> parameters = new List<string>();
            parameters.Add(string.Format("userid={0}", userid));
            parameters.Add(string.Format("control={0}", FileName));
            if (string.IsNullOrEmpty(logPath))
            {
                logPath = file.DirectoryName;
            }
            // The log and bad files are named after the full control file name. For load.ctl in
            // directory D, they are D/load.ctl.log and D/load.ctl.bad.
            string logFile = string.Format(@"{0}/{1}.log", logPath, file.Name);
            string badFile = string.Format(@"{0}/{1}.bad", logPath, file.Name);
            parameters.Add(string.Format("log={0}", logFile));
            parameters.Add(string.Format("bad={0}", badFile));
            // errors is passed only when it is non-zero. The shorter overloads pass int.MaxValue,
            // so the load is not stopped by a count of rejected rows.
            if (errors!=0)
            {
                parameters.Add(string.Format("errors={0}", errors));
            }
            // A bad file left by an earlier run is removed, so only this run's rejected rows count.
            File.Delete(badFile);
            // A failed run (exit code other than 0) or any bad file counts as a failure.
            if (LYShell.Run("Sqlldr.exe", parameters.Join(" ")) != 0 || File.Exists(badFile))
            {
                // The throw comes before the cleanup below, so the control, log and bad files are
                // left in place after a failure.
                throw new LYDBException("入库完成，但有出现错误！");
            }
            // With clearFile, the control file and the log are deleted, while files listed in
            // DataFiles stay in place.
            if (clearFile)
            {
                //清除所有的临时数据文件。
                File.Delete(FileName);
                File.Delete(logFile);
            }
        }

        /// <summary>
        /// 执行Oracle命令
        /// </summary>
        /// <param name="userid">用户名+密码+数据库实例</param>
        /// <param name="logPath">存放日志的目录，缺省为CTL所在目录</param>
        /// <param name="errors">错误，如果到达该数值自动中断</param>
        public void Execute(string userid, string logPath, int errors)
        {
            Execute(userid, logPath, errors, true);
        }

        /// <summary>
        /// 执行Oracle命令
        /// </summary>
        /// <param name="userid">用户名+密码+数据库实例</param>
        /// <param name="logPath">存放日志的目录，缺省为CTL所在目录</param>
        public void Execute(string userid, string logPath)
        {
            Execute(userid, logPath, int.MaxValue, true);
        }

        /// <summary>
        /// 执行Oracle命令
        /// </summary>
        /// <param name="userid">用户名+密码+数据库实例</param>
        public void Execute(string userid)
        {
            Execute(userid, null, int.MaxValue, true);
        }
        #endregion

        #region 静态函数
        /// <summary>
        /// 执行Oracle命令
        /// </summary>
        /// <param name="userid">用户名+密码+数据库实例</param>
        /// <param name="control">控制文件</param>
        /// <param name="data">存放数据的文件，如果真的控制文件中存在数据时，不需要提供，如果不存在则必须提供。</param>
        /// <param name="errors">错误，如果到达该数值自动中断</param>
        public static void Sqlldr(string userid, string control, string data, int errors)
        {
            // Unlike Execute, the static helpers check no files and ignore the exit code that
            // LYShell.Run returns.
            string paramString = string.Format("userid={0} control={1} data={2} errors={3}",
                userid, control, data, errors);
            LYShell.Run("Sqlldr.exe", paramString);
        }

        /// <summary>
        /// 执行Oracle命令
        /// </summary>
        /// <param name="userid">用户名+密码+数据库实例</param>
        /// <param name="control">控制文件</param>
        /// <param name="data">存放数据的文件，如果真的控制文件中存在数据时，不需要提供，如果不存在则必须提供。</param>
        public static void Sqlldr(string userid, string control, string data)
        {
            Sqlldr(userid, control, data, int.MaxValue);
        }

        /// <summary>
        /// 执行Oracle命令
        /// </summary>
        /// <param name="userid">用户名+密码+数据库实例</param>
        /// <param name="control">控制文件</param>
        /// <param name="errors">错误，如果到达该数值自动中断</param>
        public static void Sqlldr(string userid, string control, int errors)
        {
            // With no data= argument, the loader reads the data named inside the control file.
            string paramString = string.Format("userid={0} control={1} errors={2}",
                userid, control, errors);
            LYShell.Run("Sqlldr.exe", paramString);
        }

        /// <summary>
        /// 执行Oracle命令
        /// </summary>
        /// <param name="userid">用户名+密码+数据库实例</param>
        /// <param name="control">控制文件</param>
        public static void Sqlldr(string userid, string control)
        {
            Sqlldr(userid, control, int.MaxValue);
        }
        #endregion
    }
}
