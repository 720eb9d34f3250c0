namespace OpenApi.API
{
    /// <summary>The uPosition and uFlags parameter flags (for use in SystemMenu.InsertMenu).</summary>
    internal enum MenuItemFlags : uint
    {
        /// <summary>
        /// MF_BYCOMMAND and MF_ENABLED are both zero, so bit tests cannot detect either one.
        /// </summary>
        MF_BYCOMMAND = 0x00000000,
        MF_BYPOSITION = 0x00000400,
        MF_ENABLED = 0x00000000,
        MF_GRAYED = 0x00000001,
        MF_DISABLED = 0x00000002,
        MF_REMOVE = 0x00001000
    }
}
