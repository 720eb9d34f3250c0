/*
 * List view message codes offset from LVM_FIRST; for example, LVM_GETHEADER is 0x1000 + 31 =
 * 0x101F.
 */
namespace OpenApi.API
{
    internal enum ListViewMessage : int
    {
        LVM_FIRST = 0x1000,
        LVM_GETIMAGELIST = (LVM_FIRST + 2),
        LVM_SETIMAGELIST = (LVM_FIRST + 3),
        LVM_GETHEADER = (LVM_FIRST + 31)
    }
}
