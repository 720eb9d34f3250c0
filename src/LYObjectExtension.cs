using System;
using System.Collections.Generic;
using System.Linq;

namespace OpenApi
{
    /// <summary>
    /// 提供对象的类型扩展方法。
    /// </summary>
    public static class LYObjectExtension
    {
        #region Convert
        /// <summary>
        /// Converts through LYConvert.ChangeType: "1" gives true, an enum takes its name, and a
        /// string that does not parse gives the type's default, for example "" gives 0.
        /// </summary>
        public static T Convert<T>(this object value) { return value.Convert<T>(default(T)); }
        /// <summary>
        /// Gives defaultValue for null and where ChangeType throws, as for an unknown enum name.
        /// </summary>
        public static T Convert<T>(this object value, T defaultValue)
        {
            try
            {
                object result = LYConvert.ChangeType(value, typeof(T));
                return result is T ? (T)result : defaultValue;
            }
            catch
            {
                return defaultValue;
            }
        }
        #endregion

        #region Value
        /// <summary>
        /// A generic type or an array that can be enumerated is a collection; a generic type that
        /// is not enumerable, as a dictionary's key/value pair, is an object.
        /// </summary>
        internal static bool IsCollection(this object value)
        {
            Type type = value.GetType();
            return (type.IsGenericType || type.IsArray) && value is System.Collections.IEnumerable;
        }

        /// <summary>
        /// 获取对象的值。
        /// </summary>
        /// <param name="objectValue">对象值</param>
        /// <returns>返回对象的值。</returns>
        public static string ToValueString(this object objectValue)
        {
            // Null maps to an empty JSON string, so callers never see null output.
            if (objectValue == null) return "\"\"";

            Type objType = objectValue.GetType();
            string typName = objType.Name;
            string value = string.Empty;

            #region 类型判断
            switch (typName)
            {
                case "Boolean":
                    // Lowercase gives the JSON literals true/false.
                    value = objectValue.ToString().ToLower();
                    break;
                case "DateTime":
                    value = _GetDateTimeValue(objectValue);
                    break;
                case "String":
                    value = _GetStringValue(objectValue);
                    break;
                case "Decimal":
                case "Double":
                case "Single":
                case "SByte":
                case "Byte":
                case "Int16":
                case "Int32":
                case "Int64":
                case "UInt16":
                case "UInt32":
                case "UInt64":
                    // JSON numbers take a decimal point whatever the current culture.
                    value = System.Convert.ToString(objectValue, System.Globalization.CultureInfo.InvariantCulture);
                    break;
                // Enums and char are quoted; plain objects yield an empty string, not a JSON value,
                // and so does a generic type that is not enumerable, as a dictionary's key/value pair.
                default:
                    if (objType.IsEnum || objType == typeof(char))
                        value = string.Format("\"{0}\"", objectValue.ToString().WebEscape());
                    else if (objectValue.IsCollection())
                    {
                        value = _GetArrayValue(objectValue);
                    }
                    break;
            }
            #endregion
            return value;
        }
        /// <summary>
        /// 获取字符串类型表达式。
        /// </summary>
        /// <param name="objectValue">对象值。</param>
        /// <returns>返回字符串表达式值。</returns>
        private static string _GetStringValue(object objectValue)
        {
            string value = objectValue.ToString();
            if (System.Text.RegularExpressions.Regex.IsMatch(value, @"^""(?:[^""\\\x00-\x1f]|\\.)*""$"))
            {
                // A value that already is a quoted JSON string, as LYDataFieldAttribute.GetValue
                // gives, is kept as it is, so it is not quoted or escaped twice.
                return value;
            }
            return string.Format("\"{0}\"", value.WebEscape());
        }
        /// <summary>
        /// 获取日期类型表达式。
        /// </summary>
        /// <param name="objectValue">对象值。</param>
        /// <returns>返回日期表达式值。</returns>
        private static string _GetDateTimeValue(object objectValue)
        {
            string value = string.Empty;
            // DateTime.MinValue is treated as "no date" and written as an empty string.
            if (objectValue.Equals(DateTime.MinValue))
            {
                value = "\"\"";
            }
            else
            {
                // Minutes precision; seconds and time zone are not kept.
                value = string.Format("\"{0}\"", ((DateTime)objectValue).ToString("yyyy-MM-dd HH:mm"));
            }
            return value;
        }
        /// <summary>
        /// 获取数组类型表达式。
        /// </summary>
        /// <param name="objectValue">对象值。</param>
        /// <returns>返回数组表达式值。</returns>
        private static string _GetArrayValue(dynamic objectValue)
        {
            List<string> value = new List<string>();
            foreach (object row in objectValue)
            {
                value.Add(row.ToValueString());
            }
            return string.Format("[{0}]", value.Join(","));
        }
        #endregion
    }
}
