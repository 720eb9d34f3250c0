/*
 * Section flag bits over uint. They combine by OR, as in Code | ExecuteSection | ReadSection for a
 * runnable code section.
 */
using System;

namespace OpenApi.IO
{
    [Flags]
    internal enum LYPESectionCharacteristics : uint
    {
        Code = 32u,
        InitializedData = 64u,
        UninitializedData = 128u,
        ForbidCache = 67108864u,
        ForbidPage = 134217728u,
        ShareSection = 268435456u,
        ExecuteSection = 536870912u,
        ReadSection = 1073741824u,
        WriteSection = 2147483648u
    }
}
