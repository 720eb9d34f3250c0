using System.Data;
using System.Collections.Generic;

namespace OpenApi.Data
{
  /// <summary>
  /// 数据表扩展类
  /// </summary>
  public static class LYDataTableExtension
  {
    /// <summary>
    /// 转换为类型化列表
    /// </summary>
    /// <typeparam name="T">列表元素数据类型</typeparam>
    /// <param name="table">数据表</param>
    /// <param name="columnName">列名</param>
    /// <returns>返回数据表指定列数据列表</returns>
    public static List<T> ToList<T>(this DataTable table, string columnName)
    {
      // One element per row, in row order. An empty table gives an empty list.
      List<T> list = new List<T>();
      foreach (DataRow row in table.Rows)
      {
        list.Add(row.GetValue<T>(columnName));
      }
      return list;
    }
  }
}
