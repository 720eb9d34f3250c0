/*
 * Notification header holding the sender's window handle, its identifier, and the notification
 * code.
 */
using System;

namespace OpenApi.API
{
    internal struct NMHDR
    {
        public IntPtr hwndFrom;
        public IntPtr idFrom;
        public int code;
    }
}
