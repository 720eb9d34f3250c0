/*
 * Marks an entity property with how it takes part in generated select, insert and update
 * statements: alias, sort order, which statements may use it, and an optional conversion method.
 * InternalGetValue reads the value through the linked LYDataFieldAttribute, so DataField must be
 * set first, and then passes it through the ConvertFrom method when one is named.
 */
using System;
using System.Data;
using System.Reflection;

namespace OpenApi.Data
{
    /// <summary>
    /// 用来处理数据操作数据实体的属性描述信息。
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class LYDMLAttribute : Attribute, ILYAttribute
    {
        /// <summary>
        /// 字段选择名称，可以不存在；
        /// </summary>
        /// <remarks>其内容用于查询时将结果映射到实体属性上的名称，如"ID AS AID,变量AS BL"。</remarks>
        public string SelectName { get; set; }
        /// <summary>
        /// 名字中包含时间变量的标识Sequence，如：TM。
        /// </summary>
        /// <remarks>名字中包含时间变量的标识,比如生成的sql语句中变量为“abcTM7efg”, 
        /// 则将“TM”之前的”abc”和之后的”efg”替换成与当前时间相关的数字串，
        /// 如：“abc20100127123645007efg“,  (必填，否则必将出错)</remarks>
        public string Sequence { get; set; }
        /// <summary>
        /// 如果属性中指定了构造排序规则，并且该属性为真的情况下，使用该属性构造Sql排序语句。
        /// </summary>
        /// <remarks>多值属性排序则按照构造时的先后顺序排序。</remarks>
        public bool IsSort { get; set; }
        /// <summary>
        /// 如果指定构造排序规则，使得IsSort属性为真时排序规则有效。
        /// </summary>
        public LYOrderBy OrderBy { get; set; }
        /// <summary>
        /// 该属性标识可以在查询条件中使用。
        /// </summary>
        public bool AllowSelect { get; set; }
        /// <summary>
        /// 该属性标识可以在更新语句中使用。
        /// </summary>
        public bool AllowUpdate { get; set; }
        /// <summary>
        /// 该属性标识可以在插入语句中使用。
        /// </summary>
        public bool AllowInsert { get; set; }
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
        /// 属性对应的库名称，自动设置。
        /// </summary>
        internal string InternalFieldName { get; set; }


        /// <summary>
        /// By default the property is usable in all three statement kinds and is not sorted;
        /// OrderBy only matters once IsSort is true.
        /// </summary>
        public LYDMLAttribute() : base()
        {
            IsSort = false;
            OrderBy = LYOrderBy.Asc;
            AllowSelect = true;
            AllowInsert = true;
            AllowUpdate = true;
        }

        internal object InternalGetValue<T>(T entity) where T : class, ILYDataEntity
        {
            // Null values and values equal to the field's NullValue arrive here already as
            // DBNull.Value.
            object value = DataField.GetValue<T>(entity);
            if (!string.IsNullOrEmpty(ConvertFrom))
            {
                BindingFlags bindingFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                // The method is found by name among public and non-public instance methods of the
                // entity's runtime type. An overloaded name makes GetMethod throw, and a missing
                // method leaves the value unchanged.
                MethodInfo methodInfo = entity.GetType().GetMethod(ConvertFrom, bindingFlags);
                if (methodInfo != null)
                {
                    // The method is called with the value and the entity, and its return value
                    // replaces the value.
                    value = methodInfo.Invoke(entity, new object[] { value, entity });
                }
            }
            return value;
        }

    }
}
