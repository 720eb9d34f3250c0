/*
 * Extension methods that read a whole stream into a byte array with optional progress callbacks,
 * and convert between byte arrays and structs through unmanaged memory with Marshal. The
 * stream-to-struct overloads read Marshal.SizeOf bytes and hand them to the byte-array overloads,
 * and GetBytes does the reverse conversion.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace OpenApi.IO
{
    public static class LYStreamExtension
    {
        #region 内部方法

        /// <summary>
        /// Rewinds seekable streams, then reads in 1024-byte chunks until Read returns 0. After
        /// each chunk evt receives the running total and the caller's size, which the public
        /// overload passes as 0. Example: a 2500-byte stream reports 1024, 2048 and then 2500.
        /// </summary>
        internal static byte[] ReadAll(this Stream stream, LYStreamProcessEventHandler evt, long size)
        {
            if (stream.CanSeek && stream.Position != 0) { stream.Seek(0, SeekOrigin.Begin); }

            List<byte> list = new List<byte>();
            byte[] buffer = new byte[1024];

            int count = 1;
            long position = 0;
            while (count > 0)
            {
                count = stream.Read(buffer, 0, buffer.Length);
                if (count > 0)
                {
                    position += count;
                    list.AddRange(buffer.Copy(0, count).ToList());

                    if (evt != null)
                    {
                        evt(stream, new LYStreamEventArgs(position, size));
                    }
                }
            }

            return list.ToArray();
        }

        #endregion

        /// <summary>
        /// 将当前流中所有字节数据以同步方式读入到一个字节数组中，并将该数组返回。
        /// </summary>
        /// <param name="stream">当前读取数据的 System.IO.Stream。</param>
        /// <returns>返回当前流中所有字节数据。</returns>
        public static byte[] ReadAll(this Stream stream) { return stream.ReadAll(null, 0); }

        /// <summary>
        /// 以指定的 System.Type 从流中读取一个结构体类型的数据。
        /// </summary>
        /// <param name="stream">包含结构体数据的流。</param>
        /// <param name="type">结构体的类型。该类型必须是一个结构体类型。</param>
        /// <returns>装箱后的结构体对象。</returns>
        public static object WriteToStruct(this Stream stream, Type type)
        {
            int size = Marshal.SizeOf(type);
            byte[] buffer = new byte[size];
            // Reads the struct's marshalled size from the stream's current position onward.
            stream.Read(buffer, 0, size);

            return buffer.WriteToStruct(type);
        }

        /// <summary>
        /// 从流中读取一个结构体类型的数据。
        /// </summary>
        /// <typeparam name="T">结构体的类型。</typeparam>
        /// <param name="stream">包含结构体数据的流。</param>
        /// <returns>装箱后的结构体对象。</returns>
        public static T WriteToStruct<T>(this Stream stream) where T : struct { return (T)stream.WriteToStruct(typeof(T)); }

        /// <summary>
        /// 以指定的 System.Type 将一个字节数组转换为结构体。
        /// </summary>
        /// <param name="buffer">用于转换的字节数组。</param>
        /// <param name="type">结构体的类型。该类型必须是一个结构体类型。</param>
        /// <returns>返回装箱后的结构体对象。</returns>
        public static object WriteToStruct(this byte[] buffer, Type type)
        {
            // The unmanaged block matches the array length, and PtrToStructure reads the struct's
            // marshalled size from it. The finally frees the block even when marshalling throws.
            IntPtr ptr = Marshal.AllocHGlobal(buffer.Length);
            try
            {
                Marshal.Copy(buffer, 0, ptr, buffer.Length);
                return Marshal.PtrToStructure(ptr, type);
            }
            finally { Marshal.FreeHGlobal(ptr); }
        }

        /// <summary>
        /// 将一个字节数组转换为结构体。
        /// </summary>
        /// <typeparam name="T">结构体的类型。</typeparam>
        /// <param name="buffer">用于转换的字节数组。</param>
        /// <returns>返回装箱后的结构体对象。</returns>
        public static T WriteToStruct<T>(this byte[] buffer) where T : struct { return (T)buffer.WriteToStruct(typeof(T)); }

        /// <summary>
        /// 获取当前结构体的字节数组。
        /// </summary>
        /// <typeparam name="T">结构体的类型。</typeparam>
        /// <param name="structure">结构体的实例。</param>
        /// <returns>当前结构体的字节数组。</returns>
        public static byte[] GetBytes<T>(this T structure) where T : struct
        {
            // Passing false to StructureToPtr is correct here because the block is freshly
            // allocated and holds no old structure to release.
            int len = Marshal.SizeOf(typeof(T));
            IntPtr ptr = Marshal.AllocHGlobal(len);
            byte[] buf = new byte[len];

            try
            {
                Marshal.StructureToPtr(structure, ptr, false);
                Marshal.Copy(ptr, buf, 0, len);
            }
            finally { Marshal.FreeHGlobal(ptr); }

            return buf;
        }
    }
}
