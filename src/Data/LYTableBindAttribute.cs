using System;

namespace OpenApi.Data
{
  /// <summary>
  /// 数据表绑定特性
  /// </summary>
  [AttributeUsage(AttributeTargets.Class)]
  public class LYTableBindAttribute : Attribute
  {
    /// <summary>
    /// 获取或设置表名
    /// </summary>
    public string Name { get; set; }
    /// <summary>
    /// 获取或设置表标题
    /// </summary>
    public string Caption { get; set; }
    /// <summary>
    /// 获取或设置是否允许轮换颜色
    /// </summary>
    public bool AllowAlternatColor { get; set; }

    public LYTableBindAttribute()
    {
      // Empty strings, not null, so an unset table name reads as empty.
      Name = string.Empty;
      Caption = string.Empty;
      AllowAlternatColor = false;
    }
  }
}
