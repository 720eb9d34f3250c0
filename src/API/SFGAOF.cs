/*
 * Shell object attribute bits. Being [Flags] over uint, they combine by OR, and SFGAO_HASSUBFOLDER
 * needs the top unsigned bit.
 */
using System;

namespace OpenApi.API
{
    /// <summary>
    /// Shell 对象的属性(IShellFolder.GetAttributesOf)
    /// </summary>
    [Flags]
    internal enum SFGAOF : uint
    {
        SFGAO_HIDDEN = 0x00080000,
        SFGAO_FILESYSANCESTOR = 0x10000000,
        SFGAO_FOLDER = 0x20000000,
        SFGAO_FILESYSTEM = 0x40000000,
        SFGAO_HASSUBFOLDER = 0x80000000
    }
}
