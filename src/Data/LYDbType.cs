/*
 * Value categories numbered 0–5 by declaration order; inserting a member renumbers every later
 * one.
 */
using System;

namespace OpenApi.Data
{
    public enum LYDbType
    {
        String = 0,
        Decimal,
        Date,
        Text,
        Binary,
        Unkonwn,
    } 
}
