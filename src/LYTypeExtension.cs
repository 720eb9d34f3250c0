/*
 * Classifies a Type as numeric or as a basic value-like type. IsNumberType switches on the
 * TypeCode, while IsBaseType checks primitives plus decimal, string and DateTime.
 */
using System;

namespace OpenApi
{
    /// <summary>
    /// 提供类型的扩展方法。
    /// </summary>
    public static class LYTypeExtension
    {
        /// <summary>
        /// 判定类型是否为数字类型（整数、浮点数和 decimal）。
        /// </summary>
        public static bool IsNumberType(this Type type)
        {
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    // Enums report their underlying integer TypeCode, so they are excluded
                    // explicitly.
                    return !type.IsEnum;
                default:
                    return false;
            }
        }

        /// <summary>
        /// 判定类型是否为基本类型（基元类型、decimal、string 和 DateTime）。
        /// </summary>
        public static bool IsBaseType(this Type type)
        {
            // IsPrimitive also covers bool, char, IntPtr and UIntPtr, so these count as basic,
            // while nullable types do not.
            return type.IsPrimitive || type == typeof(decimal) || type == typeof(string) || type == typeof(DateTime);
        }
    }
}
