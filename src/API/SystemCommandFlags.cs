namespace OpenApi.API
{
    /// <summary>The SC_* flags (for use in SystemMenu.InsertMenu).</summary>
    internal enum SystemCommandFlags : uint
    {
        /// <summary>
        /// SC_NOCLOSE is a small flag value, unlike the commands from 0xF000 upward that are sent
        /// as system commands.
        /// </summary>
        SC_NOCLOSE = 0x200,
        SC_SIZE = 0xF000,
        SC_MOVE = 0xF010,
        SC_RESTORE = 0xF120,
        SC_MINIMIZE = 0xF020,
        SC_MAXIMIZE = 0xF030,
        SC_CLOSE = 0xF060
    }
}
