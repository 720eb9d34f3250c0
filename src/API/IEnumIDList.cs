/*
 * Declares the COM enumerator that walks a shell folder's item ID lists, bound by the given
 * interface GUID. Every method is PreserveSig, so failures come back as raw HRESULT values for the
 * caller to check instead of exceptions.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace OpenApi.API
{
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("000214F2-0000-0000-C000-000000000046")]
    internal interface IEnumIDList
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint Next(uint celt, out IntPtr rgelt, out int pceltFetched);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint Skip(uint celt);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint Reset();
        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint Clone(out IEnumIDList ppenum);
    }
}
