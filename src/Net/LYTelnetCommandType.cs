/*
 * Names four telnet command types: VAR, VALUE, ESC and USERVAR.
 */
namespace OpenApi.Net
{
    public enum LYTelnetCommandType
    {
        VAR,
        VALUE,
        ESC,
        USERVAR
    }
}
