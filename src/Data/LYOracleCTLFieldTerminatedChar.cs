/*
 * Terminator choices numbered 0 to 3 by declaration order, starting at Tab.
 */
namespace OpenApi.Data
{
    public enum LYOracleCTLFieldTerminatedChar
    {
        Tab = 0,
        WriteSpace,
        Comma,
        Other,
    }
}
