/*
 * Declares the native entry points from user32, kernel32, winmm, shell32 and gdiplus that the
 * library reaches through P/Invoke, plus the IShellFolder IID and S_OK. The declarations hold no
 * state; icons returned by PrivateExtractIcons are released with DestroyIcon. Several functions
 * write text into a caller-supplied buffer whose size in characters is passed alongside.
 */
using System;
using System.Drawing;
using System.Text;
using System.Runtime.InteropServices;

namespace OpenApi.API
{
    /// <summary>
    /// Windows API 声明(user32、kernel32、winmm、shell32、gdiplus)
    /// </summary>
    internal static class WindowsAPI
    {
        /// <summary>
        /// IShellFolder 接口的 IID；BindToObject 以 ref 传入，所以不是只读字段
        /// </summary>
        public static Guid IID_IShellFolder = new Guid("000214E6-0000-0000-C000-000000000046");

        /// <summary>
        /// 成功的 HRESULT
        /// </summary>
        public const int S_OK = 0;

        #region user32

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);

        /// <summary>
        /// This overload carries wParam and lParam as int, so it suits only messages whose
        /// arguments are plain integers.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);

        [DllImport("user32.dll")]
        public static extern bool ReleaseCapture();

        /// <summary>
        /// Sets the transparency of a layered window. bAlpha runs from 0 (clear) to 255 (opaque),
        /// and dwFlags selects whether the key colour, the alpha, or both apply.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool SetLayeredWindowAttributes(IntPtr hwnd, COLORREF crKey, byte bAlpha, LWA dwFlags);

        /// <summary>
        /// Extracts icons of cxIcon by cyIcon pixels from a file, starting at nIconIndex. phicon
        /// and piconid are single values passed by ref, so there is room for one icon.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern uint PrivateExtractIcons(string lpszFile, int nIconIndex, int cxIcon, int cyIcon, ref IntPtr phicon, ref uint piconid, uint nIcons, uint flags);

        [DllImport("user32.dll")]
        public static extern bool DestroyIcon(IntPtr hIcon);

        #endregion

        #region kernel32

        /// <summary>
        /// lpszShortPath 是输出缓冲区，所以必须是 CharSet.Unicode
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        public static extern int GetShortPathName(string lpszLongPath, string lpszShortPath, int cchBuffer);

        #endregion

        #region winmm

        [DllImport("winmm.dll", CharSet = CharSet.Unicode)]
        public static extern bool PlaySound(string pszSound, IntPtr hmod, int fdwSound);

        [DllImport("winmm.dll", CharSet = CharSet.Unicode)]
        public static extern int mciSendString(string lpszCommand, string lpszReturnString, int cchReturn, IntPtr hwndCallback);

        [DllImport("winmm.dll", CharSet = CharSet.Unicode)]
        public static extern bool mciGetErrorString(int mcierr, string pszText, int cchText);

        #endregion

        #region shell32

        /// <summary>
        /// Returns an HRESULT, which is compared with S_OK. On success ppidl holds the folder's
        /// item ID list, which SHGetPathFromIDList can turn into a path.
        /// </summary>
        [DllImport("shell32.dll")]
        public static extern int SHGetSpecialFolderLocation(IntPtr hwndOwner, CSIDL nFolder, ref IntPtr ppidl);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern bool SHGetPathFromIDList(IntPtr pidl, StringBuilder pszPath);

        [DllImport("shell32.dll")]
        public static extern int SHGetDesktopFolder([In, Out, MarshalAs(UnmanagedType.Interface)] ref IShellFolder ppshf);

        /// <summary>
        /// This pidl overload needs SHGFI_PIDL in uFlags so that the first argument is read as an
        /// item ID list. cbFileInfo is the marshalled size of SHFILEINFO.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr SHGetFileInfo(IntPtr pidl, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, SHGFI uFlags);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, SHGFI uFlags);

        [DllImport("shell32.dll")]
        public static extern IntPtr ILClone(IntPtr pidl);

        [DllImport("shell32.dll")]
        public static extern IntPtr ILCombine(IntPtr pidl1, IntPtr pidl2);

        /// <summary>
        /// Returns a pointer into pidl at its last item, not a new list.
        /// </summary>
        [DllImport("shell32.dll")]
        public static extern IntPtr ILFindLastID(IntPtr pidl);

        [DllImport("shell32.dll")]
        public static extern int ILGetSize(IntPtr pidl);

        [DllImport("shell32.dll")]
        public static extern bool ILIsEqual(IntPtr pidl1, IntPtr pidl2);

        [DllImport("shell32.dll")]
        public static extern bool ILRemoveLastID(IntPtr pidl);

        #endregion

        #region gdiplus

        /// <summary>
        /// Draws each glyph at its own point in positions. graphics, font and brush are native GDI+
        /// handles.
        /// </summary>
        [DllImport("gdiplus.dll", CharSet = CharSet.Unicode)]
        public static extern int GdipDrawDriverString(IntPtr graphics, string text, int length, IntPtr font, IntPtr brush, PointF[] positions, int flags, IntPtr matrix);

        #endregion
    }
}
