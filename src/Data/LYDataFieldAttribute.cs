/*
 * Describes how an entity property maps to a database field, and converts values between the
 * property and the column. CreateAttributes scans an entity type and keeps each property carrying
 * this attribute. It fills in Name and Type from the property when they are unset, and derives
 * NullValue, the sentinel that GetValue turns into DBNull.Value. The GetValue overloads convert
 * the property value to the declared Type, GetStringValue renders that result as SQL text, and
 * InternalSetValue writes a column value back through the property, falling back to NullValue when
 * conversion fails.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using OpenApi.Data;
using OpenApi;

namespace OpenApi.Data
{
	/// <summary>
	/// 提供数据实体属性描述信息。
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class LYDataFieldAttribute : Attribute, ILYAttribute
	{
		/// <summary>
        /// 字段名称。
        /// </summary>
        public string Name { get; set; }	//字段名称
        /// <summary>
        /// 字段类型。
        /// </summary>
		public Type Type { get; set; }		//字段类型
        /// <summary>
        /// 字段空值。
        /// </summary>
		public object NullValue { get; set; }	//字段空值
        /// <summary>
        /// 允许为空。
        /// </summary>
		public bool AllowNull { get; set; }         //允许为空
        /// <summary>
        /// 是否主键。
        /// </summary>
		public bool IsPrimaryKey { get; set; }	    //是否主键
        /// <summary>
        /// 是否自动。
        /// </summary>
		public bool IsAutomatic { get; set; }	    //是否自动
        /// <summary>
        /// 将该字段作为构建查询选择语句使用。
        /// </summary>
		public bool IsParameter { get; set; }	    //将该字段作为构建查询选择语句使用
        /// <summary>
        /// 获取或设置字段是否为只读属性。
        /// </summary>
		public bool ReadOnly { get; set; }		    //只读属性
		/// <summary>
        /// 获取数据实体属性信息，可以通过该属性访问泛型属性，如：System.Generic.List`1。
        /// </summary>
		public PropertyInfo Property { get; internal set; }	//数据实体属性信息
        /// <summary>
        /// 获取数据操作属性特性。
        /// </summary>
		public LYDMLAttribute DMLField { get; internal set; }		        //描述DML属性信息
        /// <summary>
        /// 获取DDL属性特性。
        /// </summary>
        public LYCreateAttribute CreateField { get; internal set; }		    //描述CREATE属性信息
        /// <summary>
        /// 获取数据显示属性特性。
        /// </summary>
		public LYDisplayAttribute DisplayField { get; internal set; }		//描述DISPLAY属性信息
        /// <summary>
        /// 获取数据导入属性特性。
        /// </summary>
		public LYImportAttribute ImportField { get; internal set; }		    //描述IMPORT属性信息

		/// <summary>
		/// Name and Type stay null here; CreateAttributes fills them from the property when the
		/// attribute leaves them unset.
		/// </summary>
		public LYDataFieldAttribute()
            : base()
		{
			AllowNull = true;
			IsPrimaryKey = false;
			IsAutomatic = false;
			IsParameter = true;
		}

        /// <summary>
        /// 相对于指定的实体对象获取当前字段的数据值，数据结果为object类型。
        /// </summary>
        /// <param name="instance">指定的实体对象。</param>
        /// <returns></returns>
        public object GetValue(object instance)
        {
            object data = Property.GetValue(instance, null);
            // The starting value is the property value passed through LYHelper.JsonSerializer, and
            // for ordinary types it is this serialized form, not the raw value, that is converted
            // below.
            object result = LYHelper.JsonSerializer(data, false);
            Type type = Type;
            Type underlying = Nullable.GetUnderlyingType(type);
            // Collections and arrays (a nullable value is neither) are flattened to one string of
            // the form "[a,b,c]" (null to "[]"), so the column type is treated as string from here on.
            if ((type.IsGenericType && underlying == null) || type.IsArray)
            {
                type = typeof(string);
                List<string> array = new List<string>();
                foreach (object value in (dynamic)data ?? new object[0])
                {
                    array.Add(value.ToValueString());
                }
                result = string.Format("[{0}]", array.Join(","));
            }
            // DateTime values, nullable or not, are converted to string rather than passed as
            // DateTime, so NullValue is compared with the DateTime itself.
            if ((underlying ?? type).Name == "DateTime")
            {
                type = typeof(string);
                // A DateTime property without an explicit NullValue gets DateTime.MinValue from
                // InternalSetNullValue, so an unset date becomes null here and then DBNull.Value.
                // For DateTime? the NullValue stays null, so a null value takes the same route.
                result = Equals(data, NullValue) ? null : result;
            }
            // Any conversion failure is swallowed and stored as null, which the next step turns
            // into DBNull.Value.
            try
            {
                result = LYConvert.ChangeType(result, type);
            }
            catch
            {
                result = null;
            }
            // GetValue therefore never returns null: missing, unconvertible and NullValue-equal
            // data all come back as DBNull.Value.
            if (result == null || result.Equals(NullValue))
            {
                result = DBNull.Value;
            }
            return result;
        }

		/// <summary>
		/// 相对于指定的实体对象获取当前字段的数据值，数据结果为object类型。
		/// </summary>
		/// <typeparam name="T">指定的实体对象类型。</typeparam>
		/// <param name="entity">指定的实体对象。</param>
		/// <returns></returns>
		public object GetValue<T>(T entity) where T : class, ILYDataEntity
		{
            // Unlike the other overload, the raw property value is converted without
            // serialization, collections are not flattened, and dates get no special case.
            object result = Property.GetValue(entity, null);
            Type type = Type;
            if (type.IsGenericType || type.IsArray)
            {
                type = typeof(string);
            }
			try
			{
			    result = LYConvert.ChangeType(result, type);
			}
			catch
			{
			    result = null;
			}
			// Example: for a string property NullValue is string.Empty, so an empty string is
			// stored as DBNull.Value.
			if (result == null || result.Equals(NullValue))
			{
			    result = DBNull.Value;
			}
			return result;
		}

        /// <summary>
        /// 相对于指定的实体对象获取当前字段的数据内容字符形式值，数据结果为string类型。
        /// </summary>
		/// <param name="instance">指定的实体对象。</param>
        /// <returns></returns>
		public string GetStringValue(object instance)
		{
			object value = GetValue(instance);
			// DBNull becomes the literal text null so the result can be placed straight into SQL;
			// GetValue never returns null, so the Equals call always has an object to work on.
			string result = "null";
			if (!value.Equals(DBNull.Value))
			{
				result = value.ToValueString();
			}
			return result;
		}

        /// <summary>
        /// 相对于指定的实体对象获取当前字段的数据内容字符形式值，数据结果为string类型。
        /// </summary>
		/// <typeparam name="T">指定的实体对象类型。</typeparam>
		/// <param name="entity">指定的实体对象。</param>
        /// <returns></returns>
		public string GetStringValue<T>(T entity) where T : class, ILYDataEntity
		{
			object value = GetValue<T>(entity);
			string result = "null";
			if (!value.Equals(DBNull.Value))
			{
				result = value.ToValueString();
			}
			return result;
		}

        internal void InternalSetValue<T>(T entity, object value) where T : class, ILYDataEntity
		{
            // Conversion targets the property's declared type, not the Type set on the attribute,
            // since the value is written back through the property.
            Type type = Property.PropertyType;
			try
			{
                value = LYConvert.ChangeType(value, type);
			}
			catch
			{
				// A value that cannot be converted is replaced by NullValue, for example
				// DateTime.MinValue for a DateTime property.
				value = NullValue;
			}
            Property.SetValue(entity, value, BindingFlags.Instance|BindingFlags.Public|BindingFlags.NonPublic, null, null, null);
		}

        internal void InternalSetNullValue()
        {
            // Only fills a NullValue that the attribute did not set. Matching is on the full type
            // name, so nullable types, Boolean, Byte and other unlisted types keep null.
            if (NullValue == null)
            {
                string pType = Property.PropertyType.ToString();
                switch (pType)
                {
                    case "System.String":
                        NullValue = string.Empty;
                        break;
                    case "System.Int16":
                    case "System.Int32":
                    case "System.Int64":
                    case "System.UInt16":
                    case "System.UInt32":
                    case "System.UInt64":
                    case "System.Double":
                    case "System.Single":
                    case "System.Decimal":
                        NullValue = 0;
                        break;
                    case "System.DateTime":
                        NullValue = DateTime.MinValue;
                        break;
                }
            }
        }

        /// <summary>
        /// 试图根据当前字段属性的对象类型获取对应的数据库字段数据类型。
        /// </summary>
        /// <returns>成功返回实际类型，否则返回默认类型DbType.AnsiString。</returns>
        internal DbType InternalGetDbType()
        {
            DbType ret = DbType.AnsiString;
            string nType = Type.Name;
            // String and Boolean are mapped directly; any other type name goes through ToEnum as a
            // DbType member name, so Int32 maps to DbType.Int32, and if that throws the AnsiString
            // default remains.
            switch (nType)
            {
                case "String":
                    ret = DbType.AnsiString;
                    break;
                case "Boolean":
                    ret = DbType.Int16;
                    break;
                default:
                    try
                    {
                        ret = nType.ToEnum<DbType>();
                    }
                    catch
                    {
                    }
                    break;
            }
            return ret;
        }

        /// <summary>
        /// 相对于指定的数据实体类型返回标识了该类型的数据实体属性描述信息特性集合。
        /// </summary>
        /// <param name="entityType">数据实体类型。</param>
        /// <returns></returns>
        public static List<LYDataFieldAttribute> CreateAttributes(Type entityType)
        {
            List<LYDataFieldAttribute> attributes = new List<LYDataFieldAttribute>();
            // Only public properties are scanned; inherited attributes count, and the first
            // LYDataFieldAttribute on a property is used.
            PropertyInfo[] properties = entityType.GetProperties();
            foreach (PropertyInfo property in properties)
            {
                LYDataFieldAttribute fieldAttribute = new LYDataFieldAttribute();
                // GetCustomAttributes creates new attribute instances on each call, so the
                // Property, Name, Type and NullValue set below belong to this call's list only.
                LYDataFieldAttribute[] attries = property.GetCustomAttributes(typeof(LYDataFieldAttribute), true) as LYDataFieldAttribute[];
                if (attries.Length > 0)
                {
                    fieldAttribute = attries[0];
                    fieldAttribute.Property = property;
                    if (string.IsNullOrEmpty(fieldAttribute.Name))
                    {
                        fieldAttribute.Name = property.Name;
                    }
                    if (fieldAttribute.Type == null)
                    {
                        fieldAttribute.Type = property.PropertyType;
                    }
                    // NullValue is derived after Type is filled in, from the property's own type.
                    fieldAttribute.InternalSetNullValue();
                    attributes.Add(fieldAttribute);
                }
            }
            return attributes;
        }
	}
}
