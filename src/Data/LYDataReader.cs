using System;
using System.Data.Common;

namespace OpenApi.Data
{
  /// <summary>
  /// 数据读取类
  /// </summary>
  public class LYDataReader : IDisposable
  {
    private LYConnection _Connection;
    private DbDataReader _Reader;

    /// <summary>
    /// 获取读取记录数
    /// </summary>
    public int RecordCount { get; private set; }

    /// <summary>
    /// 实例化数据读取类
    /// </summary>
    /// <param name="connection">数据库连接</param>
    /// <param name="reader">数据读取器</param>
    internal LYDataReader(LYConnection connection, DbDataReader reader)
    {
      _Connection = connection;
      _Reader = reader;
      // Counts rows read so far, not the total in the result.
      RecordCount = 0;
    }

    /// <summary>
    /// 从数据集中读取下一条数据
    /// </summary>
    /// <returns>如果不存在下一条数据则返回false</returns>
    public bool Read()
    {
      bool read = _Reader.Read();
      if (read) { RecordCount++; }
      return read;
    }

    /// <summary>
    /// 获取或设置指定字段的值
    /// </summary>
    /// <param name="name">字段名</param>
    /// <returns>返回字段值，如果该字段值为null，则返回默认值</returns>
    public object this[string name]
    {
      get
      {
        // An unknown name makes GetOrdinal throw. A database null comes back as DBNull.Value.
        int ordinal = _Reader.GetOrdinal(name);
        return _Reader[ordinal];
      }
    }

    /// <summary>
    /// 获取字段值
    /// </summary>
    /// <param name="name">字段名</param>
    /// <returns>返回转换后的字段值，如果该字段值为null，则返回默认值</returns>
    public T ReadField<T>(string name)
    {
      return this[name].Convert<T>();
    }

    /// <summary>
    /// 获取或设置指定字段的值
    /// </summary>
    /// <param name="ordinal">字段索引值</param>
    /// <returns>返回字段值，如果该字段值为null，则返回默认值</returns>
    public object this[int ordinal]
    {
      get
      {
        return _Reader[ordinal];
      }
    }

    /// <summary>
    /// 释放当前类实例所有资源
    /// </summary>
    public void Dispose()
    {
      // Closes the connection directly, not through LYDBBase.Close, so the transaction check does
      // not apply here.
      if (!_Reader.IsClosed)
      {
        _Reader.Close();
      }
      _Connection.Close();
    }
  }
}
