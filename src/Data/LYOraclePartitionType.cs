/*
 * Three partition kinds, implicitly numbered from 0 (Range) to 2 (Hash).
 */
using System;
using System.Collections.Generic;

namespace OpenApi.Data
{
    public enum LYOraclePartitionType
    {
        Range,
        List,
        Hash,
    }
}
