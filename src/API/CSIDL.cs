/*
 * Lists shell special-folder identifiers by their Windows CSIDL values, passed as the nFolder
 * argument of SHGetSpecialFolderLocation in WindowsAPI.
 */
namespace OpenApi.API
{
    /// <summary>
    /// 系统特殊文件夹的唯一标识符
    /// </summary>
    public enum CSIDL : int
    {
        CSIDL_DESKTOP = 0x0000,
        CSIDL_PERSONAL = 0x0005,
        CSIDL_MYMUSIC = 0x000d,
        CSIDL_MYVIDEO = 0x000e,
        CSIDL_DESKTOPDIRECTORY = 0x0010,
        CSIDL_APPDATA = 0x001a,
        CSIDL_LOCAL_APPDATA = 0x001c,
        CSIDL_MYPICTURES = 0x0027,
        CSIDL_PROFILE = 0x0028
    }
}
