/*
 * Marks an entity property with the column details used when creating a table: whether it is
 * included, its size and decimal places, nullability and a comment. Property and DataField can be
 * set only inside the assembly, and they link the attribute to its property and field description.
 */
using System;
using System.Reflection;
using OpenApi;

namespace OpenApi.Data
{
    /// <summary>
    /// 用来处理数据表结构定义的数据实体属性的描述信息。
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class LYCreateAttribute : Attribute, ILYAttribute
    {
        /// <summary>
        /// 允许数据库引擎在创建表时使用。
        /// </summary>
        public bool AllowCreate { get; set; }
        /// <summary>
        /// 规定数据类型(列)的字符大小。
        /// </summary>
        public int Size { get; set; }
        /// <summary>
        /// 如果数据类型(列)是数字型存储数据时，规定数字右侧所允许的字符量。
        /// </summary>
        public int Decimal { get; set; }
        /// <summary>
        /// 描述字段内容是否可以为Null值。
        /// </summary>
        public bool AllowNull { get; set; }
        /// <summary>
        /// 描述字段在数据表中值的作用的字符内容。
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 数据实体属性信息。
        /// </summary>
        public PropertyInfo Property { get; internal set; }
        /// <summary>
        /// 数据实体属性特征信息。
        /// </summary>
        public LYDataFieldAttribute DataField { get; internal set; }

        /// <summary>
        /// Defaults describe a nullable column that is included in table creation, with no size,
        /// decimals or comment.
        /// </summary>
        public LYCreateAttribute() : base()
        {
            AllowCreate = true;
            Size = 0;
            Decimal = 0;
            AllowNull = true;
            Comment = string.Empty;
        }

    }
}
