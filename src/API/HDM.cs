/*
 * Header control message codes: item count is 0x1200, get item is 0x1203, and item rectangle is
 * 0x1207.
 */
namespace OpenApi.API
{
    internal enum HDM : int
    {
        HDM_FIRST = 0x1200,
        HDM_GETITEMCOUNT = (HDM_FIRST + 0),
        HDM_GETITEMA = (HDM_FIRST + 3),
        HDM_GETITEMRECT = (HDM_FIRST + 7)
    }
}
