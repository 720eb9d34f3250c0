/*
 * Layered window modes: color-key transparency, alpha blending, or both when combined as 0x3.
 */
using System;

namespace OpenApi.API
{
    [Flags]
    internal enum LWA : int
    {
        LWA_COLORKEY = 0x0001,
        LWA_ALPHA = 0x0002
    }
}
