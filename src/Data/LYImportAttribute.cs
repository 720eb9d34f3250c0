/*
 * Marks an entity property with how it is imported: whether it is taken, which source column name
 * maps to it, and a conversion source name. CreateAttributes returns one attribute for each public
 * property that carries one, inherited ones included, with Property set; properties without it are
 * skipped. No AttributeUsage is declared, so the attribute can go on any target but only once per
 * target.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace OpenApi.Data
{
    /// <summary>
    /// 用来处理数据导入数据实体的属性描述信息。
    /// </summary>
    public class LYImportAttribute : Attribute, ILYAttribute
    {
        /// <summary>
        /// 允许导入。
        /// </summary>
        public bool AllowImport { get; set; }
        /// <summary>
        /// 别名。
        /// </summary>
        /// <remarks>Excel源文件字段集合中名称与该属性名称对应的数据进行转换。</remarks>
        public string Alias { get; set; }
        /// <summary>
        /// 转换源名称。
        /// </summary>
        public string ConvertFrom { get; set; }
        /// <summary>
        /// 数据实体属性信息。
        /// </summary>
        public PropertyInfo Property { get; internal set; }
        /// <summary>
        /// 数据实体属性特征信息。
        /// </summary>
        public LYDataFieldAttribute DataField { get; internal set; }

        /// <summary>
        /// 默认构造函数。
        /// </summary>
        public LYImportAttribute() : base()
        {
            // Import is allowed by default; Alias and ConvertFrom stay null until set.
            AllowImport = true;
        }

        /// <summary>
        /// 相对于指定的数据实体类型返回标识了该类型的数据实体属性导入描述信息特性集合。
        /// </summary>
        /// <param name="entityType">数据实体类型。</param>
        /// <returns></returns>
        public static List<LYImportAttribute> CreateAttributes(Type entityType)
        {
            List<LYImportAttribute> attributes = new List<LYImportAttribute>();
            PropertyInfo[] properties = entityType.GetProperties();
            foreach (PropertyInfo property in properties)
            {
                LYImportAttribute fieldAttribute = new LYImportAttribute();
                // Each call gets fresh attribute instances; only Property is linked here, and
                // DataField stays unset.
                LYImportAttribute[] attries = property.GetCustomAttributes(typeof(LYImportAttribute), true) as LYImportAttribute[];
                if (attries.Length > 0)
                {
                    fieldAttribute = attries[0];
                    fieldAttribute.Property = property;
                    attributes.Add(fieldAttribute);
                }
            }
            return attributes;
        }
    }
}
