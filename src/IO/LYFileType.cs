/*
 * Categories of input; LYFileInfo.GetFileType returns one of them for a name.
 */
namespace OpenApi.IO
{
    enum LYFileType
    {
        Folder,
        Extension,
        PE,
        ICO,
        CSIDL,
        Other,
    }
}
