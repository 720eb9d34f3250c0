/*
 * Names column data types with explicit, non-contiguous codes (2–7, 11, 13, 14, 72, 128–135,
 * 200–205). An integer therefore casts to a named member only on an exact match; 8, for example,
 * has no name.
 */
using System;

namespace OpenApi.Data
{
    public enum LYAccessDataType
    {
        SmallInt = 2,
        Int = 3,
        Real = 4,
        Float = 5,
        Money = 6,
        DateTime = 7,
        Bit = 11,
        TimeStamp = 13,
        TinyInt = 14,
        UniqueIdentifier = 72,
        Binary = 128,
        Char = 129,
        NChar = 130,
        Decimal = 131,
        LongDateTime = 133,
        SmallDateTime = 135,
        VarChar = 200,
        Text = 201,
        VarBinary = 204,
        Image = 205,
    }


}
