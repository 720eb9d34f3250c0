using System;

namespace OpenApi
{
    /// <summary>
    /// 枚举扩展方法类
    /// </summary>
    public static class  LYEnumExtension
    {
        /// <summary>
        /// 转换为枚举类型
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        /// <param name="enumValue">转换失败时返回此值</param>
        /// <returns></returns>
        public static T ToEnum<T>(this string value, T enumValue) where T : struct
        {
            if (!typeof(T).IsEnum)
            {
                throw LYException.IsNotEnumType(typeof(T));
            }

            T result;
            // TryParse also accepts numeric strings that are not defined; such a number is no
            // member either, so it takes the fallback too, except in a flags enum, where it may
            // combine members.
            if (!Enum.TryParse<T>(value, out result) || !(Enum.IsDefined(typeof(T), result) || typeof(T).IsDefined(typeof(FlagsAttribute), false)))
	        {
                result = enumValue;
	        }

            return result;
        }

        /// <summary>
        /// 转换为枚举类型
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        /// <returns></returns>
        public static T ToEnum<T>(this string value) where T : struct
        {
            if (!typeof(T).IsEnum)
            {
                throw LYException.IsNotEnumType(typeof(T));
            }

            // Throws on null, on an empty string or on an unknown name. Numeric strings are
            // accepted even if not defined.
            return (T)Enum.Parse(typeof(T), value);
        }

        /// <summary>
        /// 转换为枚举类型
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        /// <param name="enumValue">转换失败时返回此值</param>
        /// <returns></returns>
        public static T ToEnum<T>(this int value, T enumValue) where T : struct
        {
            // Goes through a numeric string, so a value outside the defined members takes the
            // fallback.
            return value.ToString().ToEnum<T>(enumValue);
        }

        /// <summary>
        /// 转换为枚举类型
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        /// <returns></returns>
        public static T ToEnum<T>(this int value) where T : struct
        {
            return value.ToString().ToEnum<T>();
        }

        /// <summary>
        /// 转换为枚举类型
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        /// <param name="enumValue">转换失败时返回此值</param>
        /// <returns></returns>
        public static T ToEnum<T>(this byte value, T enumValue) where T : struct
        {
            return value.ToString().ToEnum<T>(enumValue);
        }

        /// <summary>
        /// 转换为枚举类型
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        /// <returns></returns>
        public static T ToEnum<T>(this byte value) where T : struct
        {
            return value.ToString().ToEnum<T>();
        }

        public static LYEnum ToLYEnum<T>(this string value, T enumValue) where T : struct
        {
            // Looks up by display text. If there is no match, it falls back to the given enum
            // value.
            LYEnum lyEnum = LYEnum.GetAttribute<T>(value);
            if (lyEnum == null || string.IsNullOrEmpty(lyEnum.Name))
            {
                lyEnum = LYEnum.GetAttribute<T>(enumValue);
            }

            return lyEnum;
        }

        public static LYEnum ToLYEnum<T>(this string value) where T : struct
        {
            return LYEnum.GetAttribute<T>(value);
        }

        public static LYEnum ToLYEnum<T>(this int value, T enumValue) where T : struct
        {
            LYEnum lyEnum = LYEnum.GetAttribute<T>(value);
            if (lyEnum == null || string.IsNullOrEmpty(lyEnum.Name))
            {
                lyEnum = LYEnum.GetAttribute<T>(enumValue);
            }

            return lyEnum;
        }

        public static LYEnum ToLYEnum<T>(this int value) where T : struct
        {
            return LYEnum.GetAttribute<T>(value);
        }

        public static LYEnum ToLYEnum<T>(this T enumValue) where T : struct
        {
            return LYEnum.GetAttribute<T>(enumValue);
        }

        public static string GetText<T>(this T value) where T : struct
        {
            // Throws NullReferenceException when the value has no matching member.
            return LYEnum.GetAttribute<T>(value).Text;
        }

    }
}
