/*
 * Show-window command values, which are not contiguous; for example, SW_SHOW is 5 and SW_RESTORE
 * is 9.
 */
namespace OpenApi.API
{
    internal enum ShowWindowFlags : int
    {
        SW_HIDE = 0,
        SW_SHOWNORMAL = 1,
        SW_SHOWMINIMIZED = 2,
        SW_SHOWMAXIMIZE = 3,
        SW_SHOW = 5,
        SW_RESTORE = 9
    }
}
