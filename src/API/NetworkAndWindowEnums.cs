/*
 * Gives Win32 constants typed, internal enum names. It covers user-account filters and privilege
 * levels, tree-view item masks, states, messages and image-list kinds, and window z-order
 * positions.
 */
using System;
using System.Runtime;
using System.Security.Cryptography;


namespace OpenApi.API
{
    #region Networking

    [Flags]
    enum UserFilterFlags
    {
        /// <summary>
        /// These are bit flags that combine with OR; for example, NORMAL | SERVER_TRUST gives
        /// 0x0022. The bit 0x0004 has no member.
        /// </summary>
        FILTER_TEMP_DUPLICATE_ACCOUNT = 0x0001,
        FILTER_NORMAL_ACCOUNT = 0x0002,
        FILTER_INTERDOMAIN_TRUST_ACCOUNT = 0x0008,
        FILTER_WORKSTATION_TRUST_ACCOUNT = 0x0010,
        FILTER_SERVER_TRUST_ACCOUNT = 0x0020
    }

    enum UserPrivileges
    {
        USER_PRIV_GUEST = 0,
        USER_PRIV_USER = 1,
        USER_PRIV_ADMIN = 2
    }


    #endregion

    #region Window Helpers
    [Flags]
    enum TVIF
    {
        TVIF_TEXT = 0x0001,
        TVIF_IMAGE = 0x0002,
        TVIF_PARAM = 0x0004,
        TVIF_STATE = 0x0008,
        TVIF_HANDLE = 0x0010,
        TVIF_SELECTEDIMAGE = 0x0020,
        TVIF_CHILDREN = 0x0040
    }

    [Flags]
    enum TVIS
    {
        TVIS_SELECTED = 0x0002,
        TVIS_CUT = 0x0004,
        TVIS_DROPHILITED = 0x0008,
        TVIS_BOLD = 0x0010,
        TVIS_EXPANDED = 0x0020,
        TVIS_EXPANDEDONCE = 0x0040,
        TVIS_EXPANDPARTIAL = 0x0080,
        /// <summary>
        /// These are multi-bit fields, not single flags: a state image index of 3 sits in bits
        /// 12–15 as 3 &lt;&lt; 12 = 0x3000.
        /// </summary>
        TVIS_OVERLAYMASK = 0x0F00,
        TVIS_STATEIMAGEMASK = 0xF000
    }

    enum TVM
    {
        TVM_FIRST = 0x1100,
        /// <summary>
        /// The offsets from TVM_FIRST give 0x1109, 0x110C and 0x110D.
        /// </summary>
        TVM_SETIMAGELIST = (TVM_FIRST + 9),
        TVM_GETITEM = (TVM_FIRST + 12),
        TVM_SETITEM = (TVM_FIRST + 13)

    }

    enum TVSIL
    {
        TVSIL_NORMAL = 0,
        TVSIL_STATE = 2,
    }


    enum WindowZIndex
    {
        HWND_NOTOPMOST = -2,
        HWND_TOPMOST = -1,
        HWND_TOP = 0,
        HWND_BOTTOM = 1,

    };

    #endregion
}
