/*
 * Supplies the shared database access that provider subclasses complete with user lookup, date
 * rewriting, table DDL, date formatting, sequences, inserts and cloning. Every query and write
 * gets a new DbCommand from _CreateCommand, which attaches the running transaction once
 * BeginTransaction has stored it in _TransactionCommand. While TranscationRunning is true, Open
 * and Close leave the connection alone, so many calls share one open connection until
 * EndTransaction commits or rolls back and closes it. Provider errors are rethrown as
 * LYDBException with the command and parameters, and Write raises Log after each attempt.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using static OpenApi.Security.LYCrypto;

namespace OpenApi.Data
{
  /// <summary>
  /// 数据库接口类
  /// </summary>
  public abstract class LYDBBase : ILYDB
  {
    #region 字段
    /// <summary>
    /// Non-null only between BeginTransaction and EndTransaction; it is used only to carry the open
    /// transaction, which _CreateCommand copies onto each new command.
    /// </summary>
    protected DbCommand _TransactionCommand;
    #endregion

    #region 属性
    /// <summary>
    /// 获取或设置数据库链接
    /// </summary>
    public LYConnection Connection { get; set; }
    /// <summary>
    /// 获取数据库访问用户
    /// </summary>
    public string DbUser { get; private set; }
    /// <summary>
    /// 获取数据库名
    /// </summary>
    public string DBName { get; private set; }
    /// <summary>
    /// 是否支持传值参数
    /// </summary>
    public bool SupportParameter { get; protected set; }
    /// <summary>
    /// 参数标识符
    /// </summary>
    public char ParemeterChar { get; protected set; }
    /// <summary>
    /// 获取或设置数据库对象名称保护标识符
    /// </summary>
    public string Enclosed { get; protected set; }
    /// <summary>
    /// 获取数据库对象名称保护起始标识符
    /// </summary>
    public string EnclosedStart
    {
      get
      {
        // Empty when Enclosed is null or empty; otherwise the first character, so the default
        // double quote yields a double quote.
        string value = string.Empty;
        if (!string.IsNullOrEmpty(Enclosed))
        {
          value = Enclosed.Substring(0, 1);
        }
        return value;
      }
    }
    /// <summary>
    /// 获取数据库对象名称保护结束标识符
    /// </summary>
    public string EnclosedStop
    {
      get
      {
        string value = string.Empty;
        if (!string.IsNullOrEmpty(Enclosed))
        {
          // A two-character Enclosed such as "[]" gives "]", while a single character such as the
          // default double quote is reused as both start and stop.
          value = Enclosed.Length > 1 ? Enclosed.Substring(1, 1) : EnclosedStart;
        }
        return value;
      }
    }
    /// <summary>
    /// 获取事务执行状态
    /// </summary>
    public bool TranscationRunning { get; protected set; }
    #endregion

    #region 事件
    /// <summary>
    /// 日志事件
    /// </summary>
    public event LYSqlLogEventHandler Log;
    #endregion

    #region 方法
    /// <summary>
    /// 初始化数据库接口类实例
    /// </summary>
    /// <param name="connection">数据库链接</param>
    public LYDBBase(LYConnection connection)
    {
      // Connection is assigned first because _GetDBName reads its connection string; _GetDbUser is
      // abstract and runs from this base constructor, before any subclass constructor body has
      // run.
      Connection = connection;
      DbUser = _GetDbUser();
      DBName = _GetDBName();
      // Defaults mean no parameter support and double-quote identifier quoting; subclasses can
      // change them through the protected setters.
      SupportParameter = false;
      ParemeterChar = '\0';
      Enclosed = "\"";
      TranscationRunning = false;
    }
    /// <summary>
    /// 获取数据库访问用户，若不支持则返回string.Empty
    /// </summary>
    /// <returns>返回数据库访问用户</returns>
    protected abstract string _GetDbUser();
    /// <summary>
    /// 解析命令中的日期时间字符串
    /// </summary>
    /// <param name="command">命令</param>
    /// <returns>返回解析后的命令</returns>
    protected abstract string _ParseDate(string command);
    /// <summary>
    /// 获取数据库名
    /// </summary>
    /// <returns>返回数据库名</returns>
    protected virtual string _GetDBName()
    {
      string name = string.Empty;
      // Takes the text after Database= up to the next semicolon, ignoring case, so
      // "Server=s;Database=Sales;" yields Sales; a Database entry with no semicolon after it, or
      // containing whitespace, does not match and the name stays empty.
      Regex reg = new Regex(@"Database=(\S+?);", RegexOptions.IgnoreCase);
      Match m = reg.Match(Connection.ConnectionString);
      if (m.Value != string.Empty)
      {
        name = m.Groups[1].Value;
      }
      return name;
    }
    /// <summary>
    /// 创建命令对象
    /// </summary>
    /// <param name="command">数据库命令</param>
    /// <param name="type">命令类型</param>
    /// <param name="parameters">参数列表</param>
    /// <returns>返回新的命令对象</returns>
    protected virtual DbCommand _CreateCommand(string command, CommandType type, DbParameter[] parameters)
    {
      // Null or empty parameter arrays pass on any provider; a non-empty array is rejected unless
      // SupportParameter was set.
      if (!SupportParameter && parameters != null && parameters.Length > 0)
      {
        throw new LYDBException("数据库不支持参数形式！");
      }
      // Each call gets a command of its own, which the caller disposes; in a transaction it joins it.
      DbCommand cmd = Connection.CreateCommand();
      if (_TransactionCommand != null)
      {
        cmd.Transaction = _TransactionCommand.Transaction;
      }
      cmd.CommandType = type;
      cmd.CommandText = command;
      cmd.Parameters.Clear();
      // The caller's DbParameter instances are added as they are; CreateParameter(DbParameter[])
      // produces new instances with the same names and values.
      if (parameters != null && parameters.Length > 0)
      {
        cmd.Parameters.AddRange(parameters);
      }
      return cmd;
    }
    /// <summary>
    /// 获取所有用户
    /// </summary>
    /// <returns>返回用户列表</returns>
    public virtual List<string> GetAllUser()
    {
      List<string> users = new List<string>();
      // Reads the provider's Users schema collection and keeps its Name column.
      Open();
      DataTable table = Connection.GetSchema("Users");
      users = table.ToList<string>("Name");
      Close();
      return users;
    }
    /// <summary>
    /// 获取数据表列表
    /// </summary>
    /// <returns>返回表名列表</returns>
    public virtual List<string> GetTables()
    {
      List<string> tables = new List<string>();
      Open();
      DataTable dbTables;
      // The upper-cased user is passed as the first restriction of the Tables collection; which
      // column that restriction filters depends on the provider, and without a user every table
      // the schema reports is listed.
      if (DbUser != string.Empty)
      {
        dbTables = Connection.GetSchema("Tables", new string[] { DbUser.ToUpper() });
      }
      else
      {
        dbTables = Connection.GetSchema("Tables");
      }
      foreach (DataRow row in dbTables.Rows)
      {
        tables.Add((string)row["Table_Name"]);
      }
      Close();
      return tables;
    }
    /// <summary>
    /// 检查数据库中是否存在指定的数据表
    /// </summary>
    /// <param name="tableName">数据表名</param>
    /// <returns>返回true表示存在</returns>
    public virtual bool TableExists(string tableName)
    {
      // Matching is exact and case-sensitive against the schema's names, and each call re-reads
      // the whole table list.
      return GetTables().Exists(name => name == tableName);
    }
    /// <summary>
    /// 获取数据表结构
    /// </summary>
    /// <param name="tableName">数据表名</param>
    /// <returns>返回数据表结构数据集</returns>
    public virtual DataTable GetTableColumns(string tableName)
    {
      Open();
      DataTable columns;
      // Both values are upper-cased; without a user the first restriction is null, which GetSchema
      // treats as unrestricted, and only the table name filters.
      if (DbUser != string.Empty)
      {
        columns = Connection.GetSchema("Columns", new string[] { DbUser.ToUpper(), tableName.ToUpper() });
      }
      else
      {
        columns = Connection.GetSchema("Columns", new string[] { null, tableName.ToUpper() });
      }
      Close();
      return columns;
    }
    /// <summary>
    /// 打开数据库链接
    /// </summary>
    public void Open()
    {
      // EndTransaction clears TranscationRunning before calling Close so that its close actually
      // reaches the connection.
      if (!TranscationRunning)
      {
        Connection.Open();
      }
    }
    /// <summary>
    /// 关闭数据库链接
    /// </summary>
    public void Close()
    {
      if (!TranscationRunning)
      {
        Connection.Close();
      }
    }
    /// <summary>
    /// 创建参数对象
    /// </summary>
    /// <param name="field">业务数据特性</param>
    /// <param name="value">值</param>
    /// <returns>返回参数对象</returns>
    public DbParameter CreateParameter(LYDMLAttribute field, object value)
    {
      return CreateParameter(field.DataField.Name, field.DataField.InternalGetDbType(), value);
    }
    /// <summary>
    /// 创建参数对象
    /// </summary>
    /// <param name="name">参数名</param>
    /// <param name="value">参数值</param>
    /// <returns>返回参数对象</returns>
    public DbParameter CreateParameter(string name, object value)
    {
      // (DbType)(-1) marks "no type given", so the three-argument overload leaves DbType at the
      // provider's default.
      return CreateParameter(name, (DbType)(-1), value);
    }
    /// <summary>
    /// The parameter comes from a command of this connection so it has the provider's parameter
    /// type. Only strings longer than 3000 characters get Size 6000: a 3001-character string gets
    /// 6000, a 3000-character one leaves Size unset.
    /// </summary>
    public DbParameter CreateParameter(string name, DbType type, object value)
    {
      DbParameter parameter = Connection.CreateCommand().CreateParameter();
      parameter.ParameterName = name;
      if (type != (DbType)(-1))
      {
        parameter.DbType = type;
      }
      parameter.Value = value;
      int size = 0;
      if (value is string)
      {
        size = ((string)value).Length > 3000 ? 6000 : 0;
      }
      if (size != 0)
      {
        parameter.Size = size;
      }
      return parameter;
    }
    /// <summary>
    /// 创建参数对象列表
    /// </summary>
    /// <param name="parameters">参数数组</param>
    /// <returns>返回参数对象列表</returns>
    public DbParameter[] CreateParameter(DbParameter[] parameters)
    {
      // Only name and value are copied, so the new parameters have the provider's default DbType
      // and Direction, and Size only through the string-length rule.
      DbParameter[] newParameters = new DbParameter[parameters.Length];
      for (int i = 0; i < parameters.Length; i++)
      {
        newParameters[i] = CreateParameter(parameters[i].ParameterName, parameters[i].Value);
      }
      return newParameters;
    }
    /// <summary>
    /// Renders a value as an inline SQL literal, choosing by the simple name of the type argument,
    /// not the value's runtime type. Null and DBNull become null; String wraps in single quotes and
    /// doubles embedded quotes, so O'Brien becomes 'O''Brien', and a non-string value gives '';
    /// DateTime goes through the provider's DateTimeToString; anything else, including a Nullable`1
    /// type name, uses ToString.
    /// </summary>
    public string GetValueString(object value, Type type)
    {
      string result = string.Empty;
      if (value == null || value.Equals(DBNull.Value))
      {
        result = "null";
      }
      else
      {
        switch (type.Name)
        {
          case "String":
            result = string.Format("'{0}'", (value as string ?? string.Empty).Replace("'", "''"));
            break;
          case "DateTime":
            result = DateTimeToString((DateTime)value);
            break;
          default:
            result = value.ToString();
            break;
        }
      }
      return result;
    }
    /// <summary>
    /// 创建一个已执行查询的读取对象
    /// </summary>
    /// <param name="command">数据库命令</param>
    /// <returns>返回数据读取对象</returns>
    public LYDataReader CreateReader(string command)
    {
      return CreateReader(command, null);
    }
    /// <summary>
    /// 创建一个已执行查询的读取对象
    /// </summary>
    /// <param name="command">数据库命令</param>
    /// <param name="parameters">数据库命令对象参数列表</param>
    /// <returns>返回数据读取对象</returns>
    public LYDataReader CreateReader(string command, DbParameter[] parameters)
    {
      LYDataReader reader = null;
      Open();
      DbCommand cmd = _CreateCommand(command, CommandType.Text, parameters);
      // On success the connection stays open for the returned reader, whose Dispose closes it;
      // only on failure is it closed here before rethrowing.
      try
      {
        DbDataReader dbreader = cmd.ExecuteReader();
        reader = new LYDataReader(Connection, dbreader);
      }
      catch (Exception e)
      {
        Close();
        throw new LYDBException(e.Message, this, command, parameters);
      }
      return reader;
    }
    /// <summary>
    /// 读取数据
    /// </summary>
    /// <param name="command">数据库命令</param>
    /// <param name="parameters">数据库命令对象参数列表</param>
    /// <param name="ds">返回数据集对象</param>
    /// <returns>如果存在数据则返回正常读取完成状态</returns>
    public bool Read(string command, DbParameter[] parameters, DataSet ds)
    {
      if (ds.Tables.Count > 0) { ds.Tables.Clear(); }
      // No Open is called: DbDataAdapter.Fill opens a closed connection and closes it afterwards,
      // and leaves an already open one, such as during a transaction, open.
      using (DbDataAdapter adapter = Connection.CreateDataAdapter())
      {
        try
        {
          using (DbCommand cmd = _CreateCommand(command, CommandType.Text, parameters))
          {
            adapter.SelectCommand = cmd;
            adapter.Fill(ds);
          }
        }
        catch (Exception e)
        {
          throw new LYDBException(e.Message, this, command, parameters);
        }
      }
      return ds.Tables[0].Rows.Count > 0;
    }
    public bool Read(string command, DataSet ds)
    {
      return Read(command, null, ds);
    }
    /// <summary>
    /// When there are no rows a new DataTable with no columns is returned instead of the filled
    /// one.
    /// </summary>
    public DataTable Read(string command, DbParameter[] parameters)
    {
      DataTable dt = new DataTable();
      DataSet ds = new DataSet();
      if (Read(command, parameters, ds))
      {
        dt = ds.Tables[0];
      }
      return dt;
    }
    /// <summary>
    /// 数据库读取查询
    /// </summary>
    /// <param name="command">数据库命令</param>
    /// <returns>返回数据集</returns>
    public DataTable Read(string command)
    {
      return Read(command, new DbParameter[0]);
    }
    /// <summary>
    /// 获取单值
    /// </summary>
    /// <param name="command">数据库命令</param>
    /// <returns>返回查询得到的单个值</returns>
    public string Scalar(string command)
    {
      return Scalar(command, null);
    }
    /// <summary>
    /// 获取单值
    /// </summary>
    /// <param name="command">数据库命令</param>
    /// <param name="parameters">数据库命令对象参数列表</param>
    /// <returns>返回查询得到的单个值</returns>
    public string Scalar(string command, DbParameter[] parameters)
    {
      // Gives the first column of the first row as text, or an empty string when there is no row;
      // a DBNull result also becomes empty through DBNull's ToString.
      string value = string.Empty;
      using (DbCommand cmd = _CreateCommand(command, CommandType.Text, parameters))
      {
        Open();
        try
        {
          object o = cmd.ExecuteScalar();
          if (o != null)
          {
            value = o.ToString();
          }
        }
        catch (Exception e)
        {
          throw new LYDBException(e.Message, this, command, parameters);
        }
        finally
        {
          Close();
        }
      }
      return value;
    }
    /// <summary>
    /// 获取单值
    /// </summary>
    /// <typeparam name="T">返回数据类型</typeparam>
    /// <param name="command">数据库命令</param>
    /// <returns>返回查询得到的单个值</returns>
    public T Scalar<T>(string command)
    {
      return Scalar<T>(command, null);
    }
    /// <summary>
    /// 获取单值
    /// </summary>
    /// <typeparam name="T">返回数据类型</typeparam>
    /// <param name="command">数据库命令</param>
    /// <param name="parameters">数据库命令对象参数列表</param>
    /// <returns>返回查询得到的单个值</returns>
    public T Scalar<T>(string command, DbParameter[] parameters)
    {
      return Scalar<T>(command, parameters, default(T));
    }
    /// <summary>
    /// 获取单值
    /// </summary>
    /// <typeparam name="T">返回数据类型</typeparam>
    /// <param name="command">数据库命令</param>
    /// <param name="parameters">数据库命令对象参数列表</param>
    /// <param name="defaultValue">查询得不到值时返回的默认值</param>
    /// <returns>返回查询得到的单个值</returns>
    public T Scalar<T>(string command, DbParameter[] parameters, T defaultValue)
    {
      // defaultValue is kept when the result is null or DBNull.
      T value = defaultValue;
      using (DbCommand cmd = _CreateCommand(command, CommandType.Text, parameters))
      {
        Open();
        try
        {
          object o = cmd.ExecuteScalar();
          if (o != null && o != DBNull.Value)
          {
            // Types are compared by simple name; on a mismatch Convert.ChangeType targets T, or X
            // for a Nullable<X>. For example a long 5 with T int converts to int 5, and any T int?
            // goes through ChangeType because its name is Nullable`1.
            if (o.GetType().Name != typeof(T).Name)
            {
              value = (T)Convert.ChangeType(o, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
            }
            else
            {
              value = (T)o;
            }
          }
        }
        catch (Exception e)
        {
          throw new LYDBException(e.Message, this, command, parameters);
        }
        finally
        {
          Close();
        }
      }
      return value;
    }
    /// <summary>
    /// 写数据
    /// </summary>
    /// <param name="command">数据库命令</param>
    /// <returns>返回写入操作影响的行数</returns>
    public int Write(string command)
    {
      // Unlike the overload with parameters, this one does not open the connection, rewrite dates
      // or raise Log, and provider exceptions surface unwrapped; the connection must already be
      // open.
      DbCommand cmd = _CreateCommand(command, CommandType.Text, null);
      return cmd.ExecuteNonQuery();
    }
    /// <summary>
    /// 写数据
    /// </summary>
    /// <param name="command">数据库命令</param>
    /// <param name="parameters">数据库命令对象参数列表</param>
    /// <returns>返回写入操作影响的行数</returns>
    public int Write(string command, DbParameter[] parameters)
    {
      int result = -1;
      // The log entry takes the command before _ParseDate rewrites it, so Log sees the original
      // text while the exception carries the rewritten one.
      LYSqlLogEventArgs log = new LYSqlLogEventArgs(DbUser, command, parameters);
      command = _ParseDate(command);
      using (DbCommand cmd = _CreateCommand(command, CommandType.Text, parameters))
      {
        try
        {
          result = cmd.ExecuteNonQuery();
          log.ResultCount = result;
          log.Success = true;
        }
        catch (Exception e)
        {
          log.Success = false;
          log.ExceptionMessage = e.InnerException == null ? e.Message : e.InnerException.Message;
          throw new LYDBException(log.ExceptionMessage, this, command, parameters);
        }
        finally
        {
          // Fires on success and failure alike, with the result of Clone() as sender rather than
          // this instance.
          if (Log != null) { Log(Clone(), log); }
        }
      }
      return result;
    }
    /// <summary>
    /// 执行命令
    /// </summary>
    /// <param name="command">数据库命令</param>
    /// <returns>返回写入进数据库的数据行数。如果操作没有影响任何行数,则返回-1</returns>
    public int Execute(string command)
    {
      return Execute(command, null);
    }
    /// <summary>
    /// 执行命令
    /// </summary>
    /// <param name="command">数据库命令</param>
    /// <param name="parameters">数据库命令对象参数列表</param>
    /// <returns>返回写入进数据库的数据行数。如果操作没有影响任何行数,则返回-1</returns>
    public int Execute(string command, DbParameter[] parameters)
    {
      // Brackets Write with Open and Close, so outside a transaction each call opens and closes
      // the connection. ExecuteNonQuery reports -1 for statements other than inserts, updates and
      // deletes, which the bool helpers below compare against.
      int result = -1;
      Open();
      try
      {
        result = Write(command, parameters);
      }
      catch (LYDBException e)
      {
        throw e;
      }
      finally
      {
        Close();
      }
      return result;
    }
    public bool TryExecute(string command, DbParameter[] parameters)
    {
      // Any exception, not only LYDBException, becomes false with no error detail returned.
      bool result = true;
      try
      {
        Execute(command, parameters);
      }
      catch
      {
        result = false;
      }
      return result;
    }
    public bool TryExecute(string command)
    {
      return TryExecute(command, null);
    }
    /// <summary>
    /// 开始事务
    /// </summary>
    public void BeginTransaction()
    {
      // Open runs while TranscationRunning is still false so it takes effect; after the flag is
      // set, Open and Close do nothing until EndTransaction.
      Open();
      _TransactionCommand = Connection.CreateCommand();
      _TransactionCommand.Transaction = Connection.BeginTransaction();
      TranscationRunning = true;
    }
    /// <summary>
    /// 结束事务
    /// </summary>
    /// <param name="commit">为false时回滚事务</param>
    public void EndTransaction(bool commit = true)
    {
      try
      {
        if (commit) _TransactionCommand.Transaction.Commit(); else _TransactionCommand.Transaction.Rollback();
      }
      catch (Exception e)
      {
        // A failed commit is followed by a rollback attempt before the error is rethrown with the
        // transaction command's text.
        _TransactionCommand.Transaction.Rollback();
        throw new LYDBException(e.Message, this, _TransactionCommand.CommandText);
      }
      finally
      {
        // Runs on every path: _TransactionCommand is dropped so later commands stop joining the
        // finished transaction, and the flag is cleared before Close.
        _TransactionCommand = null;
        TranscationRunning = false;
        Close();
      }
    }
    /// <summary>
    /// 执行一个存储过程
    /// </summary>
    /// <param name="storedProc">存储过程名</param>
    /// <param name="parameters">参数</param>
    /// <returns>返回带有内容的参数集合</returns>
    public DbParameterCollection ExecuteProc(string storedProc, DbParameter[] parameters)
    {
      DbParameterCollection lParam = null;
      using (DbCommand cmd = _CreateCommand(storedProc, CommandType.StoredProcedure, parameters))
      {
        Open();
        try
        {
          cmd.ExecuteNonQuery();
          // The command's own parameter collection is returned, so output and return-value
          // parameters hold what the procedure set; errors here are not wrapped in LYDBException.
          lParam = cmd.Parameters;
        }
        finally
        {
          Close();
        }
      }
      return lParam;
    }
    /// <summary>
    /// 创建序列
    /// </summary>
    /// <param name="sequence">序列名称</param>
    /// <returns>返回true表示成功</returns>
    public virtual bool CreateSequence(string sequence)
    {
      // Reports no sequence support unless a subclass overrides it.
      return false;
    }
    /// <summary>
    /// 重命名数据表
    /// </summary>
    /// <param name="oldName">原数据表名</param>
    /// <param name="newName">新数据表名</param>
    public void Rename(string oldName, string newName)
    {
      // Names go into the statement as given, without Enclosed quoting.
      string command = string.Format("alter table {0} rename to {1}", oldName, newName);
      Execute(command);
    }
    /// <summary>
    /// 创建数据表
    /// </summary>
    /// <param name="tableName">数据表名称</param>
    /// <param name="fields">数据表字段列表</param>
    /// <returns>返回true表示成功</returns>
    public virtual bool CreateTable(string tableName, List<LYDBFieldBase> fields)
    {
      int result = -1;
      // An existing table skips creation and reports false; otherwise the result is true when
      // Execute returned anything other than -1.
      if (!TableExists(tableName))
      {
        string command = _CreateTableDDL(tableName, fields);
        result = Execute(command);
      }
      return result != -1;
    }
    /// <summary>
    /// 创建数据库对象DDL语句
    /// </summary>
    /// <param name="tableName">数据表名称</param>
    /// <param name="fields">数据表字段列表</param>
    /// <returns>返回数据库对象DDL语句</returns>
    protected abstract string _CreateTableDDL(string tableName, List<LYDBFieldBase> fields);
    public virtual bool Truncate(string tableName)
    {
      string command = string.Format("truncate table {0}", tableName);
      return Execute(command) != -1;
    }
    /// <summary>
    /// 清除指定数据库对象
    /// </summary>
    /// <param name="typeName">数据库对象类型</param>
    /// <param name="name">数据库对象名称</param>
    /// <returns>返回true表示成功</returns>
    public virtual bool Drop(string typeName, string name)
    {
      // Arguments are inserted as given, so Drop("Table", "t1") runs drop Table t1.
      string command = string.Format("drop {0} {1}", typeName, name);
      return Execute(command) != -1;
    }
    /// <summary>
    /// 清除指定数据表
    /// </summary>
    /// <param name="name">数据表名称</param>
    /// <returns>返回true表示成功</returns>
    public virtual bool DropTable(string name)
    {
      return Drop("Table", name);
    }
    /// <summary>
    /// 根据数据查询命令检查数据是否存在
    /// </summary>
    /// <param name="command">数据查询命令</param>
    /// <returns>如果数据存在则返回true</returns>
    public bool Exists(string command)
    {
      return Exists(command, null);
    }
    /// <summary>
    /// 根据数据查询命令检查数据是否存在
    /// </summary>
    /// <param name="command">数据查询命令</param>
    /// <param name="parameters">数据库命令参数列表</param>
    /// <returns>如果数据存在则返回true</returns>
    public bool Exists(string command, DbParameter[] parameters)
    {
      bool result = false;
      // Disposing the reader closes both the data reader and the connection that CreateReader left
      // open.
      using (LYDataReader reader = CreateReader(command, parameters))
      {
        result = reader.Read();
      }
      return result;
    }
    /// <summary>
    /// 获取读取字段的不重复数据集合
    /// </summary>
    /// <param name="tableName">数据表名</param>
    /// <param name="name">字段名</param>
    /// <param name="where">查询条件生成器</param>
    /// <param name="parameters">数据库命令参数列表</param>
    /// <returns>返回不重复数据集合</returns>
    public DataTable Distinct(string tableName, string name, string where, DbParameter[] parameters)
    {
      // Callers pass a bare condition: Distinct("orders", "city", "amount > 0") runs select
      // distinct city from orders where amount > 0 order by city.
      if (!string.IsNullOrEmpty(where))
      {
        where = "where " + where;
      }
      string command = string.Format("select distinct {0} from {1} {2} order by {0}", name, tableName, where);
      return Read(command, parameters);
    }
    /// <summary>
    /// 获取读取字段的不重复数据集合
    /// </summary>
    /// <param name="tableName">数据表名</param>
    /// <param name="name">字段名</param>
    /// <param name="where">查询条件生成器</param>
    /// <returns>返回不重复数据集合</returns>
    public DataTable Distinct(string tableName, string name, string where)
    {
      return Distinct(tableName, name, where, null);
    }
    /// <summary>
    /// 获取读取字段的不重复数据集合
    /// </summary>
    /// <param name="tableName">数据表名</param>
    /// <param name="name">字段名</param>
    /// <returns>返回不重复数据集合</returns>
    public DataTable Distinct(string tableName, string name)
    {
      return Distinct(tableName, name, string.Empty, null);
    }
    /// <summary>
    /// 为数据表创建索引
    /// </summary>
    /// <param name="tableName">数据表名</param>
    /// <param name="fields">索引字段</param>
    public void CreateIndex(string tableName, string fields)
    {
      // Fields a,b on table t give t_a_b, and idx_ is prefixed to form idx_t_a_b; names longer
      // than 20 characters are replaced by MD5.Encrypt of the name first.
      string items = fields.Split(',').Join("_");
      string indexName = string.Format("{0}_{1}", tableName, items);
      if (indexName.Length > 20)
      {
        indexName = MD5.Encrypt(indexName, 64);
      }
      string command = string.Format("create index idx_{0} on {1} ({2})", indexName, tableName, fields);
      Execute(command);
    }
    /// <summary>
    /// 创建新的数据库接口副本
    /// </summary>
    /// <returns>返回新的数据库接口副本</returns>
    /// <remarks>主要用于日志存储函数，避免占用链接数</remarks>
    public abstract ILYDB Clone();
    /// <summary>
    /// 日期时间转字符串
    /// </summary>
    /// <param name="value">日期</param>
    /// <returns>返回指定类型的日期字符串</returns>
    public abstract string DateTimeToString(DateTime value);
    /// <summary>
    /// 日期时间转字符串
    /// </summary>
    /// <param name="fieldName">字段名称</param>
    /// <returns>返回指定类型的日期字符串</returns>
    public abstract string DateTimeToString(string fieldName);

    #endregion

    #region 抽象方法
    /// <summary>
    /// 同步数据库服务器时间到本地
    /// </summary>
    /// <returns>返回数据库服务器时间</returns>
    public abstract DateTime GetDate();
    /// <summary>
    /// 获取指定序列下一个值
    /// </summary>
    /// <param name="name">序列名称</param>
    /// <returns>返回序列下一个值</returns>
    public abstract int GetNextSequence(string name);

    #endregion

    #region 新增方法
    public abstract int Insert(string command);
    public abstract int Insert(string command, DbParameter[] parameters);
    /// <summary>
    /// 获取直接继承 LYDBBase 的数据库类型，例如 LYSybase 为 LYSqlServer，LYDataEntity 按它查找字段类型
    /// </summary>
    public System.Type GetBaseType()
    {
      System.Type type = GetType();
      // Climbs until the parent is LYDBBase; a class deriving directly from LYDBBase returns
      // itself.
      while (type.BaseType != typeof(LYDBBase))
        type = type.BaseType;
      return type;
    }
    #endregion
  }
}
