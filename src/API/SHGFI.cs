/*
 * Selects what SHGetFileInfo returns, with flags combined by OR. SHGFI_LARGEICON is zero, so it is
 * in effect whenever SHGFI_SMALLICON is absent.
 */
using System;

namespace OpenApi.API
{
    /// <summary>
    /// SHGetFileInfo 要取得的信息
    /// </summary>
    [Flags]
    internal enum SHGFI : uint
    {
        SHGFI_LARGEICON = 0x0000,
        SHGFI_SMALLICON = 0x0001,
        SHGFI_PIDL = 0x0008,
        SHGFI_ICON = 0x0100,
        SHGFI_DISPLAYNAME = 0x0200,
        SHGFI_TYPENAME = 0x0400,
        SHGFI_ICONLOCATION = 0x1000,
        SHGFI_SYSICONINDEX = 0x4000
    }
}
