/*
 * Four method choices, implicitly numbered from 0 (Insert) to 3 (Truncate).
 */
namespace OpenApi.Data
{
    public enum LYOracleCTLMethod
    {
        Insert,
        Append,
        Replace,
        Truncate,
    }
}
