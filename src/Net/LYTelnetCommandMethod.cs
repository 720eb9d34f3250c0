/*
 * Names three telnet command methods: IS, SEND and INFO.
 */
namespace OpenApi.Net
{
    public enum LYTelnetCommandMethod
    {
        IS,
        SEND,
        INFO
    }
}
