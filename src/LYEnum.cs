/*
 * Marks enum fields with a display text and, through reflection, turns an enum type into a list of
 * entries holding each member's name, integer value and text. GetAttributes builds that list once
 * per type and keeps it in a static dictionary keyed by the type's full name. Each GetAttribute
 * overload searches that list by value, by member name or by text, and returns null when nothing
 * matches.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace OpenApi
{
    /// <summary>
    /// 枚举属性扩展
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class LYEnum : Attribute
    {
        /// <summary>
        /// 属性项的中文描述
        /// </summary>
        public string Text { get; set; }
        /// <summary>
        /// 属性项的字段名称
        /// </summary>
        public string Name { get; private set; }
        /// <summary>
        /// 属性项的值
        /// </summary>
        public int Value { get; private set; }


        /// <summary>
        /// 初始化枚举属性
        /// </summary>
        public LYEnum()
        {
            this.Text = string.Empty;
            this.Name = string.Empty;
            // -1 marks an instance that GetAttributes has not filled in; entries built there take
            // the member's own value.
            this.Value = -1;
        }

        public override string ToString()
        {
            if (!string.IsNullOrEmpty(this.Text))
            {
                return Text;
            }
            return this.Name;
        }

        /// <summary>
        /// 缓存是避免重复加载枚举属性和描述
        /// </summary>
        private static Dictionary<string, List<LYEnum>> _Cache = new Dictionary<string, List<LYEnum>>();


        /// <summary>
        /// 获取指定枚举类型的属性集合
        /// </summary>
        /// <typeparam name="T">枚举类型</typeparam>
        /// <returns></returns>
        public static List<LYEnum> GetAttributes<T>()
            where T : struct
        {
            // An enum type's direct base is System.Enum, so any other struct, such as int, is
            // rejected here.
            if (typeof(T).BaseType.Name != "Enum")
            {
                throw LYException.IsNotEnumType(typeof(T));
            }

            var result = new List<LYEnum>();
            if (_Cache.ContainsKey(typeof(T).FullName))
            {
                // A cache hit copies the stored entries into a fresh list instead of handing out
                // the stored one.
                result.AddRange(_Cache[typeof(T).FullName]);
            }
            else
            {
                foreach (FieldInfo fieldInfo in typeof(T).GetFields())
                {
                    // Enum members are public static fields, so the instance field that holds the
                    // underlying value is skipped.
                    if (fieldInfo.IsStatic)
                    {
                        var attribute = new LYEnum();
                        attribute.Name = fieldInfo.Name;
                        // Unboxing to int needs the enum's underlying type to be int.
                        attribute.Value = (int)fieldInfo.GetValue(null);
                        LYEnum[] attrs = (LYEnum[])fieldInfo.GetCustomAttributes(typeof(LYEnum), false);
                        // Members without the attribute keep the empty Text set by the
                        // constructor.
                        if (attrs.Length > 0)
                        {
                            attribute.Text = attrs[0].Text;
                        }
                        result.Add(attribute);
                    }
                }
                _Cache.Add(typeof(T).FullName, result);
            }
            return result;
        }

        /// <summary>
        /// 获取指定值的枚举属性
        /// </summary>
        /// <typeparam name="T">枚举类型</typeparam>
        /// <param name="value">枚举值</param>
        /// <returns></returns>
        public static LYEnum GetAttribute<T>(int value)
            where T : struct
        {
            return LYEnum.GetAttributes<T>().Find(delegate(LYEnum e)
            {
                return e.Value == value;
            });
        }

        /// <summary>
        /// 获取指定值的枚举属性
        /// </summary>
        /// <typeparam name="T">枚举类型</typeparam>
        /// <param name="enumValue">枚举值</param>
        /// <returns></returns>
        public static LYEnum GetAttribute<T>(T enumValue)
            where T : struct
        {
            return LYEnum.GetAttributes<T>().Find(delegate(LYEnum e)
            {
                // Matches on the name given by ToString, so a value that is not a single defined
                // member, such as a combined flags value or an undefined number, finds no entry.
                return e.Name.Equals(enumValue.ToString());
            });
        }

        /// <summary>
        /// 获取指定值的枚举属性
        /// </summary>
        /// <typeparam name="T">枚举类型</typeparam>
        /// <param name="text">中文说明</param>
        /// <returns></returns>
        public static LYEnum GetAttribute<T>(string text)
            where T : struct
        {
            return GetAttributes<T>().Find(delegate(LYEnum e)
            {
                // The comparison is exact and ordinal, and Find returns the first of several
                // members that share a text.
                return e.Text == text;
            });
        }

    }
}
