/*
 * Bit flags describing the Internet connection, which can combine, so a LAN connection through a
 * proxy reads 0x2 | 0x4 = 0x6.
 */
using System;

namespace OpenApi.API
{
    [Flags]
    internal enum InternetConnectedState : int
    {
        INTERNET_CONNECTION_NONE = 0,
        INTERNET_CONNECTION_MODEM = 0x1,
        INTERNET_CONNECTION_LAN = 0x2,
        INTERNET_CONNECTION_PROXY = 0x4,
        INTERNET_RAS_INSTALLED = 0x10,
        INTERNET_CONNECTION_OFFLINE = 0x20,
        INTERNET_CONNECTION_CONFIGURED = 0x40
    }
}
