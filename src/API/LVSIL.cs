/*
 * Image list slots for a list view, with the implicit values 0, 1 and 2.
 */
namespace OpenApi.API
{
    internal enum LVSIL : int
    {
        LVSIL_NORMAL,
        LVSIL_SMALL,
        LVSIL_STATE
    }
}
