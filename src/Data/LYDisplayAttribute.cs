/*
 * Describes how an entity property is shown in a listing and turns an entity's value for it into
 * display text or a JSON column description. CreateAttributes scans a type's public properties and
 * keeps each one that carries this attribute, recording the property on it. DataField is not set
 * in this class, and GetValue, GetStringValue and CreateJson read it, so it must be assigned
 * before they are called.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace OpenApi.Data
{
  /// <summary>
  /// 业务数据字段特性类，用于描述业务数据字段的显示特性
  /// </summary>
  [AttributeUsage(AttributeTargets.Property)]
  public class LYDisplayAttribute : Attribute, ILYAttribute
  {
    /// <summary>
    /// 获取或设置显示顺序
    /// </summary>
    public int Index { get; set; }
    /// <summary>
    /// 获取或设置显示文本
    /// </summary>
    public string Caption { get; set; }
    /// <summary>
    /// 获取或设置提示
    /// </summary>
    public string Tip { get; set; }
    /// <summary>
    /// 获取或设置显示宽度
    /// </summary>
    public int Width { get; set; }
    /// <summary>
    /// 获取或设置显示样式
    /// </summary>
    public string Style { get; set; }
    /// <summary>
    /// 获取或设置链接
    /// </summary>
    public string Hyperlink { get; set; }
    /// <summary>
    /// 获取或设置是否允许搜索
    /// </summary>
    public bool AllowSearch { get; set; }
    /// <summary>
    /// 获取或设置是否允许模糊搜索
    /// </summary>
    public bool AllowFuzzy { get; set; }
    /// <summary>
    /// 获取或设置是否允许排序
    /// </summary>
    public bool AllowSort { get; set; }
    /// <summary>
    /// 获取或设置是否允许显示
    /// </summary>
    public bool AllowShow { get; set; }
    /// <summary>
    /// 获取或设置是否通过选择
    /// </summary>
    public bool IsSelect { get; set; }
    /// <summary>
    /// 获取或设置是否多选
    /// </summary>
    public bool IsMulti { get; set; }
    /// <summary>
    /// 获取或设置是否允许编辑
    /// </summary>
    public bool CanEdit { get; set; }
    /// <summary>
    /// 获取或设置转换至字符串时调用的方法名称
    /// </summary>
    public string ConvertTo { get; set; }
    /// <summary>
    /// 获取或设置特性所应用的字段
    /// </summary>
    public PropertyInfo Property { get; internal set; }
    /// <summary>
    /// 字段数据特性
    /// </summary>
    public LYDataFieldAttribute DataField { get; internal set; }

    /// <summary>
    /// 实例化业务数据字段特性类
    /// </summary>
    public LYDisplayAttribute()
    {
      // A field starts visible, searchable with fuzzy matching, sortable and editable at width
      // 100; Hyperlink stays null and IsMulti false.
      Index = 0;
      Caption = string.Empty;
      Style = string.Empty;
      Tip = string.Empty;
      Width = 100;
      AllowSearch = true;
      AllowFuzzy = true;
      AllowSort = true;
      AllowShow = true;
      IsSelect = false;
      CanEdit = true;
      ConvertTo = string.Empty;
    }

    public object GetValue<T>(T entity)
      where T : class, ILYDataEntity
    {
      // The raw value comes from DataField; when ConvertTo names a public method on T, that method
      // is invoked with the value and the entity as arguments and its result replaces the value. A
      // name that is not found leaves the raw value.
      object value = DataField.GetValue(entity);
      if (!string.IsNullOrEmpty(ConvertTo))
      {
        MethodInfo convertMethod = typeof(T).GetMethod(ConvertTo);
        if (convertMethod != null)
        {
          BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
          value = convertMethod.Invoke(entity, flags, null, new object[] { value, entity }, null);
        }
      }
      return value;
    }

    public string GetStringValue<T>(T entity)
      where T : class, ILYDataEntity
    {
      string value = string.Empty;
      // Null and DateTime.MinValue give an empty string; other dates drop zero seconds and, at
      // midnight, the time, so 09:05:00 shows as the date plus 09:05. Booleans become 是 or 否, and
      // everything else uses ToString.
      object dataValue = GetValue(entity);
      if (dataValue != null)
      {
        if (dataValue.GetType().Name == "DateTime")
        {
          if (((DateTime)dataValue) != DateTime.MinValue)
          {
            string format = "yyyy-MM-dd HH:mm:ss";
            if (((DateTime)dataValue).Second.Equals(0))
            {
              format = format.Replace(":ss", string.Empty);
              if (((DateTime)dataValue).Minute.Equals(0))
              {
                if (((DateTime)dataValue).Hour.Equals(0))
                {
                  format = format.Replace(" HH:mm", string.Empty);
                }
              }
            }
            value = ((DateTime)dataValue).ToString(format);
          }
        }
        else if (dataValue.GetType().Name == "Boolean")
        {
          value = (bool)dataValue ? "是" : "否";
        }
        else
        {
          value = dataValue.ToString();
        }
      }
      return value;
    }

    /// <summary>
    /// 创建JSON字符串
    /// </summary>
    /// <returns>返回一个JSON字符串</returns>
    public string CreateJson()
    {
      List<string> fields = new List<string>();
      // Values are inserted into the JSON text as they are, with no escaping. Tip is written under
      // the key title, isEnum is true for enum properties and those marked IsSelect, and readonly,
      // dataType and allowNull come from DataField.
      fields.Add(string.Format("\"name\":\"{0}\"", Property.Name));
      fields.Add(string.Format("\"caption\":\"{0}\"", Caption));
      fields.Add(string.Format("\"style\":\"{0}\"", Style));
      fields.Add(string.Format("\"width\":{0}", Width));
      fields.Add(string.Format("\"title\":\"{0}\"", Tip));
      fields.Add(string.Format("\"allowShow\":{0}", AllowShow ? "true" : "false"));
      fields.Add(string.Format("\"isEnum\":{0}", (Property.PropertyType.IsEnum || IsSelect) ? "true" : "false"));
      fields.Add(string.Format("\"isMulti\":{0}", IsMulti ? "true" : "false"));
      fields.Add(string.Format("\"allowSearch\":{0}", AllowSearch.ToString().ToLower()));
      fields.Add(string.Format("\"allowSort\":{0}", AllowSort.ToString().ToLower()));
      fields.Add(string.Format("\"canEdit\":{0}", CanEdit ? "true" : "false"));
      fields.Add(string.Format("\"readonly\":{0}", DataField.ReadOnly ? "true" : "false"));
      fields.Add(string.Format("\"dataType\":\"{0}\"", DataField.Type.Name));
      fields.Add(string.Format("\"allowNull\":{0}", DataField.AllowNull.ToString().ToLower()));
      // Doubled braces in the format string produce the literal outer braces.
      return string.Format("{{{0}}}", fields.Join(","));
    }

    /// <summary>
    /// 创建特性集合
    /// </summary>
    /// <param name="entityType">业务数据实体类型</param>
    /// <returns>返回业务数据特性列表</returns>
    public static List<LYDisplayAttribute> CreateAttributes(Type entityType)
    {
      List<LYDisplayAttribute> displaies = new List<LYDisplayAttribute>();
      PropertyInfo[] properties = entityType.GetProperties();
      foreach (PropertyInfo prop in properties)
      {
        LYDisplayAttribute display = new LYDisplayAttribute();
        // Only the first LYDisplayAttribute found, inherited ones included, is used; properties
        // without one are skipped. The result follows GetProperties order, not Index.
        LYDisplayAttribute[] attrs = (LYDisplayAttribute[])prop.GetCustomAttributes(typeof(LYDisplayAttribute), true);
        if (attrs.Length > 0)
        {
          display = attrs[0];
          display.Property = prop;
          displaies.Add(display);
        }
      }
      return displaies;
    }
  }
}
