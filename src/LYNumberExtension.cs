/*
 * Extension methods for numbers: an inclusive range test, scaling a byte count across units from
 * Bytes to YB, away-from-zero rounding, conversion to bytes through BitConverter, conversion of an
 * int to base 2–10 or 16, and logical right shifts. The generic methods check IsNumberType,
 * directly or through the overload they call, and throw LYException.IsNotNumberType for other
 * types. All ToByteSize overloads and GetUnit end in the ref overload. That overload reads the
 * unit as a target and writes back the unit it used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace OpenApi
{
    /// <summary>
    /// 提供数字及字符串数字的类型扩展方法。
    /// </summary>
    public static class LYNumberExtension
    {
        #region Compare
        /// <summary>
        /// 判定当前实例是否位于指定的范围之内。
        /// </summary>
        /// <param name="n">实例值。</param>
        /// <param name="n1">范围值起始点值（含）。</param>
        /// <param name="n2">范围值结束点值（含）。</param>
        /// <returns>如果当前实例位于指定范围之间，则为 True，否则为 False。</returns>
        public static bool Between<T>(this T n, T n1, T n2)
            where T : IComparable
        {
            // Both bounds are inclusive: 5.Between(1, 5) is true. When n1 is greater than n2, no
            // value passes.
            if (!typeof(T).IsNumberType()) throw LYException.IsNotNumberType(typeof(T));
            return (n.CompareTo(n1) >= 0 && n.CompareTo(n2) <= 0);
        }
        #endregion

        #region Byte size
        /// <summary>
        /// 返回数值的字节大小。
        /// </summary>
        /// <param name="number">要转换的数值（byte、short、int、long、float和double）。</param>
        /// <param name="unit">计算表示的单位。</param>
        /// <param name="decimals">要舍入的十进制数字的数量。</param>
        /// <returns>返回数值表示的字节数。</returns>
        public static double ToByteSize<T>(this T number, ref string unit, int decimals) 
            where T : struct
        {
            if (!typeof(T).IsNumberType())
                throw LYException.IsNotNumberType(typeof(T));
            string[] sizeArray = new string[] { "Bytes", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB" };
            // An empty or unknown unit (index -1) asks for automatic scaling. A known unit fixes
            // how many times the value is divided by 1024.
            int place = sizeArray.IndexOf(unit);
            int num = 0;
            // Convert.ChangeType reads the boxed value through IConvertible, so any numeric T is
            // scaled as a double.
            double numResult = (double)System.Convert.ChangeType(number, typeof(double));
            // Automatic mode divides while the value is above 1024, so exactly 1024 stays in
            // Bytes, and 1536 becomes 1.5 with num 1 (KB). A fixed unit such as MB divides exactly
            // twice, so 1048576 gives 1. Negative numbers are never above 1024 and stay in Bytes.
            for (; (place == -1 && numResult > 1024 && num < sizeArray.Length) || num < place; ++num, numResult /= 1024) { }
            numResult = Math.Round(numResult, decimals);
            if ((numResult - Math.Truncate(numResult)) == 0) numResult = Math.Truncate(numResult);
            // In fixed mode sizeArray[num] equals the unit passed in. In automatic mode it names
            // the scale that was reached.
            unit = sizeArray[num];
            return numResult;
        }

        /// <summary>
        /// 返回数值的字节大小。
        /// </summary>
        /// <param name="number">要转换的数值（byte、short、int、long、float和double）。</param>
        /// <param name="unit">计算表示的单位。</param>
        /// <returns>返回数值表示的字节数。</returns>
        public static double ToByteSize<T>(this T number, ref string unit) 
            where T : struct
        {
            return ToByteSize<T>(number, ref unit, 1);
        }

        /// <summary>
        /// 返回数值的字节大小。
        /// </summary>
        /// <param name="number">要转换的数值（byte、short、int、long、float和double）。</param>
        /// <param name="decimals">要舍入的十进制数字的数量。</param>
        /// <returns>返回数值表示的字节数。</returns>
        public static string ToByteSize<T>(this T number, int decimals) 
            where T : struct
        {
            string unit = string.Empty;
            double numResult = ToByteSize<T>(number, ref unit, decimals);
            // The number is formatted with the current culture, so 1.5 may print with a comma.
            return string.Format("{0} {1}", numResult, unit);
        }

        /// <summary>
        /// 返回数值的字节大小。
        /// </summary>
        /// <param name="number">要转换的数值（byte、short、int、long、float和double）。</param>
        /// <returns>返回数值表示的字节数。</returns>
        public static string ToByteSize<T>(this T number) 
            where T : struct
        {
            return ToByteSize<T>(number, 1);
        }

        /// <summary>
        /// 获取数值表示的字节大小的计量单位。
        /// </summary>
        /// <param name="number">要转换的数值（byte、short、int、long、float和double）。</param>
        /// <returns>返回计量单位。</returns>
        public static string GetUnit<T>(this T number)
            where T : struct
        {
            // Starting from an empty unit selects automatic scaling, so 1536 gives "KB".
            string unit = string.Empty;
            ToByteSize<T>(number, ref unit);
            return unit;
        }
        #endregion

        #region Math
        /// <summary>
        /// 将数值四舍五入为指定的小数位数。
        /// </summary>
        /// <param name="number">要四舍五入的数字。</param>
        /// <param name="decimals">返回值中的小数位数。</param>
        /// <returns>舍入操作的结果。</returns>
        public static T Round<T>(this T number, int decimals)
            where T : struct
        {
            if (!typeof(T).IsNumberType()) throw LYException.IsNotNumberType(typeof(T));
            // The value passes through decimal so that AwayFromZero applies to every numeric type:
            // 2.5 gives 3 and -2.5 gives -3, where Math.Round's default would give 2 and -2. NaN,
            // infinities and values outside the decimal range make ChangeType throw
            // OverflowException. decimals must be 0 to 28.
            return (T)System.Convert.ChangeType(Math.Round((Decimal)System.Convert.ChangeType(number, typeof(Decimal)), decimals, MidpointRounding.AwayFromZero), typeof(T));
        }

        /// <summary>
        /// 将数值四舍五入为整数。
        /// </summary>
        /// <param name="number">要四舍五入的数字。（byte、short、int、long、float和double）。</param>
        /// <returns>舍入操作的结果。</returns>
        public static T Round<T>(this T number) 
            where T : struct
        {
            return Round<T>(number, 0);
        }
        
        /// <summary>
        /// 将数值转换至字节数组。
        /// </summary>
        /// <param name="number">要四舍五入的数字。（byte、short、int、long、float和double）。</param>
        /// <returns>返回转换后的字节数组。</returns>
        public static byte[] ToByte<T>(this T number)
            where T : struct
        {
            if (!typeof(T).IsNumberType()) throw LYException.IsNotNumberType(typeof(T));
            byte[] bytes = new byte[] { };
            Type bitType = typeof(BitConverter);
            // Only a GetBytes overload whose parameter is exactly T is found, so types without
            // one, such as byte, sbyte and decimal, give an empty array. Byte order follows
            // BitConverter.IsLittleEndian.
            MethodInfo mth = bitType.GetMethod("GetBytes", new Type[] { typeof(T) });
            if (mth != null)
            {
                bytes = (byte[])mth.Invoke(null, new object[] { number });
            }
            return bytes;
        }
        #endregion

        #region Other
        /// <summary>
        /// 转换位数。
        /// </summary>
        /// <param name="num">数值。</param>
        /// <param name="toBase">转换至位数。</param>
        /// <returns>返回转换后的结果。</returns>
        public static string Convert(this int num, int toBase)
        {
            if (toBase >= 2 && toBase <= 10)
            {
                List<char> ls = new List<char>();
                int y = 0;
                int x = num;
                // Digits come least significant first from repeated division and are reversed at
                // the end. Example: 10 in base 2 adds 0, 1, 0 and then the last quotient 1, giving
                // "1010".
                while (x >= toBase)
                {
                    y = (x) % toBase;
                    x = x / toBase;
                    ls.Add((char)('0' + y));
                }
                ls.Add((char)('0' + x));
                ls.Reverse();
                return new string(ls.ToArray());
            }
            else if (toBase == 16)
            {
                // Uses lowercase digits, and a negative int gives its two's complement, so -1
                // gives "ffffffff".
                return System.Convert.ToString(num, 16);
            }
            // Any other base, including 11 to 15, throws.
            throw new LYException("不支持的进制转换！");
        }

        /// <summary>
        /// 逻辑右移。
        /// 适用多个字节运算。
        /// </summary>
        /// <param name="num">数值。</param>
        /// <param name="bit">位数。</param>
        /// <returns>返回右移后的结果。</returns>
        public static int MoveRight(this int num, int bit)
        {
            // Casting to uint makes >> fill with zeros instead of copying the sign bit. -8
            // (0xFFFFFFF8) shifted by 1 gives 0x7FFFFFFC, that is 2147483644, where int >> would
            // give -4. Only the low five bits of bit are used.
            uint n = (uint)num;
            return (int)(n >> bit);
        }

        /// <summary>
        /// 逻辑右移。
        /// 适用多个字节运算。
        /// </summary>
        /// <param name="num">数值。</param>
        /// <param name="bit">位数。</param>
        /// <returns>返回右移后的结果。</returns>
        public static int MoveRight(this uint num, int bit)
        {
            // A shift of 1 or more leaves the top bit clear, so the cast keeps the value. A count
            // that masks to 0 can keep a value above int.MaxValue, which an unchecked cast turns
            // negative.
            return (int)(num >> bit);
        }
        #endregion
    }
}
