/*
 * Carries a database error message along with the interface, command text and parameters in use,
 * so CreateCommandString can rebuild the failing statement for display. The static helpers raise
 * the exception for common missing-input cases.
 */
using System.Collections.Generic;
using System.Data.Common;

namespace OpenApi.Data
{
  /// <summary>
  /// 数据库操作异常类
  /// </summary>
  public class LYDBException : LYException
  {
    /// <summary>
    /// 获取数据库接口
    /// </summary>
    public ILYDB DB { get; private set; }
    /// <summary>
    /// 获取执行的命令
    /// </summary>
    public string Command { get; private set; }
    /// <summary>
    /// 获取执行命令使用的参数
    /// </summary>
    public DbParameter[] Parameters { get; private set; }

    /// <summary>
    /// 实例化一个数据库操作异常实例
    /// </summary>
    /// <param name="message">异常信息</param>
    public LYDBException(string message)
      : base(message)
    {
      // With only a message the command is empty and the interface and parameters are null.
      DB = null;
      Command = string.Empty;
      Parameters = null;
    }

    /// <summary>
    /// 实例化一个数据库操作异常实例
    /// </summary>
    /// <param name="message">异常信息</param>
    /// <param name="data">数据库接口</param>
    /// <param name="command">执行的命令</param>
    /// <param name="parameters">执行命令使用的参数列表</param>
    public LYDBException(string message, ILYDB data, string command, DbParameter[] parameters)
      : this(message)
    {
      DB = data;
      Command = command;
      Parameters = parameters;
    }

    /// <summary>
    /// 实例化一个数据库操作异常实例
    /// </summary>
    /// <param name="message">异常信息</param>
    /// <param name="data">数据库接口</param>
    /// <param name="command">执行的命令</param>
    public LYDBException(string message, ILYDB data, string command)
      : this(message, data, command, null) { }

    public string CreateCommandString()
    {
      string paraString = string.Empty;
      if (Parameters != null && Parameters.Length > 0)
      {
        List<string> pairs = new List<string>();
        foreach (DbParameter parameter in Parameters)
        {
          pairs.Add(string.Format("{0}={1}", parameter.ParameterName, parameter.Value));
        }
        paraString = string.Format("[parameters:{0}]", pairs.Join("&"));
      }
      return string.Format("{0}{1}", Command, paraString);
    }

    /// <summary>
    /// Throws at once instead of returning, so no value is ever produced; the two helpers below
    /// behave the same way.
    /// </summary>
    public static LYDBException TableNameIsNull()
    {
      throw new LYDBException("数据表名称没有定义！");
    }

    public static LYDBException DBIsNull()
    {
      throw new LYDBException("没有提供数据库接口！");
    }

    public static LYDBException EntityIsNull()
    {
      throw new LYDBException("数据实体为空！");
    }
  }
}
