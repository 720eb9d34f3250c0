/*
 * Extension methods that treat arrays like small lists and turn byte arrays into values. Copy,
 * CopyReverse, Remove, Shift, Popup and ToMemoryBytes return a new array and leave the caller's
 * array as it was, while Reverse works in place. Remove by item is built on IndexOf and Remove by
 * index, and Popup is built on Last. The byte conversions produce strings through an Encoding, an
 * IPAddress or BitConverter, and they pick the BitConverter method by reflection from T's type
 * name.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace OpenApi
{
    public static class LYArrayExtension
    {
        public static string Join<T>(this T[] array, string seperator, string enclosed)
        {
            if (seperator == null)
                seperator = string.Empty;
            if (enclosed == null)
                enclosed = string.Empty;
            StringBuilder result = new StringBuilder();
            // Each element is written as separator, enclosure, text, enclosure, with no separator
            // before the first, so [1,2] with "," and "'" gives '1','2'. Elements are read with
            // ToString, so a null element throws.
            for (int i = 0; i < array.Length; ++i)
                result.Append(string.Format("{0}{1}{2}{1}",
                    i == 0 ? string.Empty : seperator, enclosed, array[i].ToString()));
            return result.ToString();
        }
        public static string Join<T>(this T[] array, string seperator) { return Join<T>(array, seperator, string.Empty); }
        public static string Join<T>(this T[] array) { return Join<T>(array, string.Empty, string.Empty); }
        /// <summary>
        /// Needs a non-empty array, because an empty one makes the index -1 and throws.
        /// </summary>
        public static T Last<T>(this T[] array) { return array[array.Length - 1]; }
        public static T[] Union<T>(this T[] array, params T[][] arrays)
        {
            // With nothing to add, the same array instance comes back. Otherwise the result is a
            // new array and the caller's array is left unchanged.
            if (arrays == null || arrays.Length == 0)
                return array;

            // The array is resized once for each non-empty extra array, which is then copied to
            // the tail. For [1,2].Union([3],[4,5]) the size goes to 3 with 3 at index 2, then to 5
            // with 4 and 5 from index 3.
            var capacity = array.Length;
            for (var i = 0; i < arrays.Length; ++i)
            {
                // Null and empty arrays add nothing and are skipped.
                if (arrays[i] == null || arrays[i].Length == 0)
                    continue;

                capacity += arrays[i].Length;

                Array.Resize<T>(ref array, capacity);

                arrays[i].CopyTo(array, capacity - arrays[i].Length);
            }
            return array;
        }

        public static List<T> ToList<T>(this T[] array)
        {
            List<T> result = new List<T>();
            foreach (T item in array)
                result.Add(item);
            return result;
        }

        public static ObservableCollection<T> ToObservableCollection<T>(this List<T> list)
        {
            ObservableCollection<T> results = new ObservableCollection<T>();

            list.ForEach(a =>
            {
                results.Add(a);
            });
            return results;
        }

        public static T[] Copy<T>(this T[] array, int index, int count)
        {
            if (index < 0)
                index = 0;
            // A negative index is clamped to 0 first, and the count is cut so the slice stops at
            // the array's end: length 5, index 3 and count 4 give 2 elements.
            int fixedCount = index + count > array.Length ? array.Length - index : count;
            var results = new T[fixedCount];
            Array.Copy(array, index, results, 0, fixedCount);
            return results;
        }
        /// <summary>
        /// Copies from index to the end of the array.
        /// </summary>
        public static T[] Copy<T>(this T[] array, int index) { return Copy<T>(array, index, array.Length - index); }

        public static bool Contains<T>(this T[] array, T item)
        {
            var result = false;
            // Compares with each element's Equals and stops at the first match.
            foreach (T i in array)
                if (i.Equals(item))
                {
                    result = true;
                    break;
                }
            return result;
        }

        public static int IndexOf<T>(this T[] array, T item)
        {
            var index = -1;
            // Returns the first matching position, or -1 when none matches. Remove by item passes
            // that -1 on to the range check.
            for (int i = 0; i < array.Length; ++i)
                if (array[i].Equals(item))
                {
                    index = i;
                    break;
                }
            return index;
        }

        /// <summary>
        /// Unlike the other array methods here, this one changes the caller's array in place.
        /// </summary>
        public static void Reverse<T>(this T[] array) { Array.Reverse(array); }

        public static T[] CopyReverse<T>(this T[] array, int startIndex, int length)
        {
            // A length of 0 stands for the whole array's length.
            if (length == 0)
                length = array.Length;
            var buffer = new T[length];
            // Each slot of the slice [startIndex, startIndex+length) is filled from its mirrored
            // position: startIndex 1 and length 2 give buffer[0]=array[2] and buffer[1]=array[1].
            for (int i = startIndex; i < startIndex + length; ++i)
                buffer[i - startIndex] = array[2 * startIndex + length - i - 1];
            return buffer;
        }

        public static T[] Remove<T>(this T[] array, int index, out T item)
        {
            // Throws LYException for an index outside the array, including the -1 that IndexOf
            // gives for a missing item.
            if (index < 0 || index >= array.Length)
                throw new LYException("索引值超过数组范围！");
            item = array[index];

            var buffer = new T[array.Length - 1];
            // j advances only on kept elements, so the result is one shorter and keeps the
            // original order.
            for (int i = 0, j = 0; i < array.Length; ++i)
                if (i != index) buffer[j++] = array[i];
            return buffer;
        }
        public static T[] Remove<T>(this T[] array, int index)
        {
            T item = default(T);
            return array.Remove<T>(index, out item);
        }
        /// <summary>
        /// Removes only the first element equal to item.
        /// </summary>
        public static T[] Remove<T>(this T[] array, T item)
        {
            int index = array.IndexOf<T>(item);
            return array.Remove<T>(index);
        }

        public static T[] Shift<T>(this T[] array, out T item)
        {
            // Needs a non-empty array. The first element is handed out and the rest move down one
            // place.
            item = array[0];
            var buffer = new T[array.Length - 1];
            for (int i = 1; i < array.Length; ++i)
                buffer[i - 1] = array[i];
            return buffer;
        }
        public static T[] Shift<T>(this T[] array)
        {
            T item = default(T);
            return array.Shift<T>(out item);
        }

        public static T[] Popup<T>(this T[] array, out T item)
        {
            // Takes the last element through Last, which needs a non-empty array, and keeps the
            // others in order.
            item = array.Last();
            var buffer = new T[array.Length - 1];
            for (int i = 0; i < array.Length - 1; ++i)
                buffer[i] = array[i];
            return buffer;
        }
        public static T[] Popup<T>(this T[] array)
        {
            T item = default(T);
            return array.Popup<T>(out item);
        }

        public static byte[] ToMemoryBytes(this byte[] buffer)
        {
            // Needs an even length, because bytes are swapped in pairs.
            if (buffer.Length % 2 != 0)
                throw new LYException("字节数组不能被2整除！");

            byte[] results = new byte[buffer.Length];

            // Swaps each pair of bytes, so {1,2,3,4} becomes {2,1,4,3}.
            for (int i = 0; i < buffer.Length; i += 2)
            {
                results[i] = buffer[i + 1];
                results[i + 1] = buffer[i];
            }
            return results;
        }

        /// <summary>
        /// Decodes the bytes as text in the named encoding, or in utf-8 when none is given.
        /// </summary>
        public static string Convert(this byte[] buffer, string encoding) { return buffer.Convert<string>(LYConvertType.String, encoding); }

        public static T Convert<T>(this byte[] buffer, LYConvertType convertType, string encoding)
        {
            object result = default(T);
            var isDone = false;
            // Special string conversions are chosen by T's simple type name. Anything not finished
            // here goes on to BitConverter below.
            if (typeof(T).Name == "String")
            {
                switch (convertType)
                {
                    case LYConvertType.String:
                        if (string.IsNullOrEmpty(encoding))
                            encoding = "utf-8";
                        result = Encoding.GetEncoding(encoding).GetString(buffer);
                        isDone = true;
                        break;
                    case LYConvertType.ReverseHex:
                        // Reverses a copy, leaving the caller's array as it was, then falls
                        // through to BitConverter.ToString, which gives dash-separated hex of the
                        // reversed bytes.
                        buffer = buffer.CopyReverse(0, 0);
                        break;
                    case LYConvertType.IP:
                        // IPAddress takes a 4-byte IPv4 or a 16-byte IPv6 address.
                        result = new System.Net.IPAddress(buffer).ToString();
                        isDone = true;
                        break;
                }
            }
            if (!isDone)
            {
                var methodName = string.Format("To{0}", typeof(T).Name);
                // Integer types are padded with zero bytes at the end up to their width, which is
                // the bit count in the type name divided by 8. A 2-byte buffer read as Int32 gets
                // two zeros appended to reach 4 bytes.
                if (typeof(T).Name.IndexOf("Int") >= 0)
                {
                    var length = typeof(T).Name.Match(@"\d+").Convert<int>() / 8;
                    if (buffer.Length < length)
                        buffer = buffer.Union(new byte[length - buffer.Length]);
                }
                var method = typeof(System.BitConverter).GetMethod(methodName, new Type[] { typeof(byte[]), typeof(int) });
                // Only an overload taking (byte[], int) is used, and it reads from index 0. With
                // no such method the result stays default(T).
                if (method != null) result = method.Invoke(null, new object[] { buffer, 0 });
            }

            return (T)result;
        }
        public static T Convert<T>(this byte[] buffer, LYConvertType convertType) { return buffer.Convert<T>(convertType, null); }
        /// <summary>
        /// LYConvertType.Default matches no string case, so for string this gives hex text.
        /// </summary>
        public static T Convert<T>(this byte[] buffer) { return buffer.Convert<T>(LYConvertType.Default, null); }

        /// <summary>
        /// BitConverter's dashes are replaced by the connector: {0x1A,0x2B} gives 1A2B by default,
        /// or 1A:2B with ":".
        /// </summary>
        public static string ToHexString(this byte[] buffer, string connector) { return System.BitConverter.ToString(buffer).Replace("-", connector); }
        public static string ToHexString(this byte[] buffer) { return buffer.ToHexString(string.Empty); }
    }
}
