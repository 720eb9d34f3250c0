/*
 * Flags naming how a returned string is held: as a wide string, an offset, or a narrow string.
 */
using System;
using System.Runtime.CompilerServices;

namespace OpenApi.API
{
    [Flags]
    internal enum STRRET : uint
    {
        STRRET_WSTR = 0u,
        STRRET_OFFSET = 1u,
        STRRET_CSTR = 2u
    }
}
