/*
 * Declares the shell folder COM interface and the flag enums its methods take. Every member is
 * PreserveSig, so the native status code is the return value and callers must test it rather than
 * wait for an exception. EnumObjects yields the IEnumIDList enumerator, and BindToObject yields a
 * nested IShellFolder, so a tree can be walked by chaining the two.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace OpenApi.API
{
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("000214E6-0000-0000-C000-000000000046")]
    internal interface IShellFolder
    {
        /// <summary>
        /// ppidl receives the parsed item ID list, and pchEaten reports how many characters were
        /// consumed. pdwAttributes is passed by ref, so the requested attribute bits go in and the
        /// results come out.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint ParseDisplayName(IntPtr hwnd, IntPtr pbc, [In, MarshalAs(UnmanagedType.LPWStr)] string pszDisplayName, out uint pchEaten, out IntPtr ppidl, ref uint pdwAttributes);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint EnumObjects(IntPtr hwnd, SHCONTF grfFlags, out IEnumIDList ppenumIDList);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint BindToObject(IntPtr pidl, IntPtr pbc, [In] ref Guid riid, out IShellFolder ppv);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint BindToStorage(IntPtr pidl, IntPtr pbc, [In] ref Guid riid, [MarshalAs(UnmanagedType.Interface)] out object ppv);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int CompareIDs(int lParam, IntPtr pidl1, IntPtr pidl2);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint CreateViewObject(IntPtr hwndOwner, [In] ref Guid riid, [MarshalAs(UnmanagedType.Interface)] out object ppv);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint GetAttributesOf(int cidl, [Out] out IntPtr apidl, out SFGAOF rgfInOut);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint GetUIObjectOf(IntPtr hwndOwner, int cidl, [In, MarshalAs(UnmanagedType.LPArray)] IntPtr[] apidl, [In] ref Guid riid, IntPtr rgfReserved, [MarshalAs(UnmanagedType.Interface)] out object ppv);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint GetDisplayNameOf(IntPtr pidl, SHGNO uFlags, [Out] out STRRET pName);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint SetNameOf(IntPtr hwnd, IntPtr pidl, [In, MarshalAs(UnmanagedType.LPWStr)] string pszName, SHGNO uFlags, out IntPtr ppidlOut);
    }

    /// <summary>
    /// Bit flags ORed together to choose which children EnumObjects lists; for example, folders
    /// plus non-folders is 32 | 64 = 96.
    /// </summary>
    [Flags]
    internal enum SHCONTF : uint
    {
        SHCONTF_FOLDERS = 32u,
        SHCONTF_NONFOLDERS = 64u,
        SHCONTF_INCLUDEHIDDEN = 128u,
        SHCONTF_INIT_ON_FIRST_NEXT = 256u,
        SHCONTF_NETPRINTERSRCH = 512u,
        SHCONTF_SHAREABLE = 1024u,
        SHCONTF_STORAGE = 2048u
    }
    /// <summary>
    /// SHGDN_NORMAL is zero, so it cannot be found by a bit test; it stands for no other flag being
    /// set.
    /// </summary>
    [Flags]
    internal enum SHGNO : uint
    {
        SHGDN_NORMAL = 0,
        SHGDN_INFOLDER = 1,
        SHGDN_FOREDITING = 4096,
        SHGDN_FORADDRESSBAR = 16384,
        SHGDN_FORPARSING = 32768
    }
}
