/*
 * Wraps Win32 calls behind two types. LYAPI is a static set of window, path, MCI and sound
 * helpers; each builds a buffer or flag value and hands it to WindowsAPI. LYPIDL holds one Shell
 * item ID list (PIDL) together with its file-system path. It reads and builds ID lists as raw
 * bytes: each item starts with a two-byte little-endian length, and the list ends with a two-byte
 * zero. So sizing, cloning, combining and parent lookup all walk those lengths and then append the
 * zero terminator. Lists it builds come from CoTaskMem, and Insert frees the previous PIDL, so an
 * instance expects to own a CoTaskMem block.
 */
using System;
using System.IO;
using System.Drawing;
using System.Text;
using System.Runtime.InteropServices;

namespace OpenApi.API
{
    /// <summary>
    /// OpenApi API 统一接口(cls)
    /// </summary>
    public static class LYAPI
    {
        /// <summary>
        /// Hit-test value for a window's caption; it is OR'ed into the move command below so the
        /// system handles the drag as if it started on the title bar.
        /// </summary>
        public const int HTCAPTION = 0x0002;

        /// <summary>
        /// 通过类名、窗口名称获取窗口句柄，并且关闭该窗口
        /// </summary>
        /// <param name="className">窗口类名，如果为空，窗口关闭将不限定窗口类名</param>
        /// <param name="title">窗口名称</param>
        public static void CloseWindow(string className, string title)
        {
            // FindWindowEx with two zero handles searches top-level windows, and a null class name
            // matches any class. Only the first matching window receives message 0x10.
            WindowsAPI.SendMessage(
                WindowsAPI.FindWindowEx(IntPtr.Zero, IntPtr.Zero, className, title),
                0x10,
                0, 
                0);
        }

        /// <summary>
        /// 根据窗口标题关闭窗口
        /// </summary>
        /// <param name="title">窗口名称</param>
        public static void CloseWindow(string title)
        {
            CloseWindow(null, title);        
        }

        /// <summary>
        /// 发送移动位置的信息
        /// </summary>
        /// <param name="hWnd">窗口句柄</param>
        public static void SendWindowMoveMessage(IntPtr hWnd)
        {
            // The mouse capture is released first so the system can run its own move loop. Message
            // 0x0112 then carries SystemCommandFlags.SC_MOVE combined with HTCAPTION, so the
            // window follows the mouse like a caption drag.
            WindowsAPI.ReleaseCapture();
            WindowsAPI.SendMessage(hWnd, 0x0112, ((int)SystemCommandFlags.SC_MOVE | HTCAPTION), 0);       
        }

        /// <summary>
        /// 设置窗口为透明颜色
        /// </summary>
        /// <param name="hWnd">窗口句柄</param>
        /// <param name="color">颜色</param>
        public static void SetTransparent(IntPtr hWnd, Color color)
        {
            // Color-key mode: pixels that exactly match this RGB value become transparent. The
            // alpha argument is 0 and Color.A is dropped. SetLayeredWindowAttributes only works on
            // a layered window.
            COLORREF cf = new COLORREF(color.R, color.G, color.B);
            WindowsAPI.SetLayeredWindowAttributes(hWnd, cf, 0, LWA.LWA_COLORKEY);
        }

        /// <summary>
        /// 设置窗口透明
        /// </summary>
        /// <param name="hWnd">窗口句柄</param>
        /// <param name="opacity">透明度 0＝0%，100＝100%</param>
        public static void SetTransparent(IntPtr hWnd, int opacity)
        {
            COLORREF cf = new COLORREF(0, 0, 0);

            // Maps the 0–100 percentage onto 0–255. For example, 100 gives 255 (opaque), 50 gives
            // 127.5 truncated to 127, and 0 gives 0 (fully transparent).
            byte alpha = (byte)((opacity / 100.0f) * 255);

            WindowsAPI.SetLayeredWindowAttributes(hWnd, cf, alpha, LWA.LWA_ALPHA);
        }
        /// <summary>
        /// 将长路径名转换为短路径名
        /// </summary>
        /// <param name="longPath">长路径名</param>
        /// <returns>短路径名</returns>
        public static string GetShortPathName(string longPath)
        {
            // The API writes into a 260-character buffer that starts filled with spaces. NUL
            // characters are then stripped and the padding trimmed, leaving just the short path.
            string shortPath = new string(' ', 260);
            WindowsAPI.GetShortPathName(longPath, shortPath, shortPath.Length);
            return shortPath.RegexReplace("\0", "").Trim();        
        }

        /// <summary>
        /// 发送媒体设备消息
        /// </summary>
        /// <param name="mciCommand">mci 命令</param>
        /// <param name="notifyHWnd">窗口句柄</param>
        public static string MCISend(string mciCommand, IntPtr notifyHWnd)
        {
            // Return text lands in a 127-character buffer filled with spaces. On success NULs
            // become spaces and Trim removes them along with the padding, so an empty reply comes
            // back as an empty string.
            string result = new string(' ', 127);
            int errorCode = WindowsAPI.mciSendString(mciCommand, result, result.Length, notifyHWnd);
            if (errorCode == 0)
            {
                result = result.Replace("\0", " ").Trim();            
            }
            else
            { 
                // A non-zero code is turned into its MCI error text, which is thrown as a plain
                // Exception rather than returned.
                string error = new string(' ',100);
                WindowsAPI.mciGetErrorString(errorCode, error, error.Length);
                throw new Exception(error);
            }
            return result;        
        }

        /// <summary>
        /// 播放声音文件
        /// </summary>
        /// <param name="fileName">文件名</param>
        public static void PlaySound(string fileName)
        {
            // Null and empty names both reach PlaySound with flags 0, so the two cases behave
            // alike. Any other name gets the combined flag value 0x00020001.
            int flags = string.IsNullOrEmpty(fileName) ? 0 : 0x00020000 | 0x0001;

            WindowsAPI.PlaySound(fileName, IntPtr.Zero, flags);
        }
    }

    /// <summary>
    /// 系统标识符包装类，可用于引用 Windows Shell 命名空间中的对象
    /// </summary>
    public class LYPIDL
    {
        /// <summary>
        /// 桌面对象(只读)
        /// </summary>
        public static IntPtr Desktop
        {
            get
            {
                // Fetched on first read and cached in a static field shared by every instance. If
                // the call fails the field stays zero and the next read tries again. Because the
                // pointer is shared, no caller should free it.
                if (_Desktop == IntPtr.Zero)
                {
                    WindowsAPI.SHGetSpecialFolderLocation(IntPtr.Zero, CSIDL.CSIDL_DESKTOP, ref _Desktop);                
                }
                return _Desktop;            
            }
        }

        /// <summary>
        /// 桌面对象
        /// </summary>
        private static IntPtr _Desktop = IntPtr.Zero;

        /// <summary>
        /// 自身对象的 PIDL(读写)
        /// </summary>
        public IntPtr PIDL { get; private set; }

        /// <summary>
        /// 获取自身路径(只读)
        /// </summary>
        public string Path { get; private set; }

        /// <summary>
        /// 构造函数1
        /// </summary>
        /// <param name="pidl">Shell命名空间中的对象</param>
        /// <param name="clone">是否复制参数对象到此实例，true复制</param>
        public LYPIDL(IntPtr pidl, bool clone)
        {
            // With clone false, the instance stores the caller's pointer as is, and Insert later
            // frees it with FreeCoTaskMem. The path is read from the argument, which holds the
            // same list in both cases.
            this.PIDL = clone ? _Clone(pidl) : pidl;
            this.Path = GetPathFromIDList(pidl);        
        }

        /// <summary>
        /// 构造函数2
        /// </summary>
        /// <param name="path">磁盘路径</param>
        public LYPIDL(string path)
         {
            this.Path = path;
            // The path is parsed relative to the desktop folder, so it should be a full display
            // name such as an absolute file-system path.
            this.PIDL = GetIDListFromPath(path);                
        }

        /// <summary>
        /// 构造函数3
        /// </summary>
        /// <param name="csidl">系统建议的特殊文件夹唯一标识符集合中的值</param>
        public LYPIDL(CSIDL csidl)
        {
            // GetSpecialFolderPIDL throws when the folder can't be located. A virtual folder with
            // no disk location gets an empty Path.
            this.PIDL = GetSpecialFolderPIDL(csidl);        
            this.Path = GetPathFromIDList(this.PIDL);
        }

        /// <summary>
        /// 构造函数4
        /// </summary>
        /// <param name="pidl">系统标识符包装类实例</param>
        public LYPIDL(LYPIDL pidl)
        {
            this.PIDL = _Clone(pidl.PIDL);        
            this.Path = GetPathFromIDList(this.PIDL);
        }

        /// <summary>
        /// 取得PIDL对应项对象的长度
        /// </summary>
        private int _ItemIDSize(IntPtr pidl)
        {
            // Reads the item's two-byte little-endian length field; for example, bytes 0x14 0x00
            // give 20. A zero pointer gives 0.
            int size = 0;
            if (!pidl.Equals(IntPtr.Zero))
            {
                byte[] bytes = new byte[2];
                Marshal.Copy(pidl, bytes, 0, 2);
                size = bytes[1] * 256 + bytes[0];
            }

            return size;        
        }

        /// <summary>
        /// 取得PIDL项对象链的长度
        /// </summary>
        private int _ItemIDListSize(IntPtr pidl)
        {
            int size = 0;

            if (!pidl.Equals(IntPtr.Zero))
            {
                // Walks the chain by reading each item's length at the running offset until a zero
                // length marks the end. For items of 20 and 30 bytes the result is 50, which
                // leaves out the two-byte terminator.
                size = _ItemIDSize(pidl);
                int next = Marshal.ReadByte(pidl, size) + (Marshal.ReadByte(pidl, size + 1)) * 256;
                while (next > 0)
                {
                    size += next;
                    next = Marshal.ReadByte(pidl, size) + (Marshal.ReadByte(pidl, size + 1)) * 256;

                }
                //最后面的长度占2个字节。对0x0000项对象，其值只能是 0x00。
            }

            return size;        
        }

        /// <summary>
        /// 复制PIDL
        /// </summary>
        private IntPtr _Clone(IntPtr pidl)
        {
            int size = _ItemIDListSize(pidl);
            // Only size bytes are copied, so the last two array bytes stay zero and become the
            // list terminator; a 50-byte list yields a 52-byte block. The caller owns the block
            // and frees it with FreeCoTaskMem.
            byte[] bytes = new byte[size + 2];
            Marshal.Copy(pidl, bytes, 0, size);

            IntPtr returnValue = Marshal.AllocCoTaskMem(size + 2);
            Marshal.Copy(bytes, 0, returnValue, size + 2);

            return returnValue;        
        }

        /// <summary>
        /// 将指定的PIDL插入本身项对象的前端作为父项对象
        /// </summary>
        /// <param name="insertPIDL"></param>
        public void Insert(IntPtr insertPIDL)
        {
            // The new list is the inserted items followed by this instance's items. The old block
            // is freed afterwards, so it must have come from CoTaskMem and must not be in use
            // elsewhere.
            IntPtr newPIDL = Combine(insertPIDL, this.PIDL);
            Marshal.FreeCoTaskMem(this.PIDL);
            this.PIDL = newPIDL;        
        }

        /// <summary>
        /// 合并两个PIDL为一个新的PIDL
        /// </summary>
        /// <param name="pIDLParent"></param>
        /// <param name="pIDLChild"></param>
        public IntPtr Combine(IntPtr pIDLParent, IntPtr pIDLChild)
        {
            int ilSizeParent = _ItemIDListSize(pIDLParent);
            int ilSizeChild = _ItemIDListSize(pIDLChild);

            // Lays out the parent bytes, then the child bytes, then two zero bytes. A 20-byte
            // parent and a 30-byte child give a 52-byte block. Neither input is freed.
            IntPtr newPIDL = Marshal.AllocCoTaskMem(ilSizeParent + ilSizeChild + 2);
            byte[] bytes = new byte[ilSizeParent + ilSizeChild + 2];
            Marshal.Copy(pIDLParent, bytes, 0, ilSizeParent);
            Marshal.Copy(pIDLChild, bytes, ilSizeParent, ilSizeChild);
            Marshal.Copy(bytes, 0, newPIDL, bytes.Length);

            return newPIDL;        
        }

        /// <summary>
        /// 判断是否桌面对象
        /// </summary>
        /// <param name="pidl"></param>
        /// <returns>是桌面对象时返回 true</returns>
        public static bool IsDesktop(IntPtr pidl)
        {
            // ILIsEqual compares the item contents against the cached desktop list, not the
            // pointer values.
            return WindowsAPI.ILIsEqual(pidl, LYPIDL.Desktop);
        }

        /// <summary>
        /// 获取指定PIDL的父PIDL(不包含自己,没有找到时返回Null)
        /// </summary>
        /// <param name="pidl"></param>
        public static IntPtr GetParentPIDL(IntPtr pidl)
        {
            IntPtr returnValue = IntPtr.Zero;
            if (pidl != IntPtr.Zero)
            { 
                // ILGetSize counts the terminator, so the total minus the last item's size leaves
                // just the parent items' bytes. For example, a 52-byte list whose last item
                // reports 32 leaves 20, copied into a 22-byte block with a fresh zero terminator.
                // A one-item list gives the empty list, and a zero pointer returns zero.
                IntPtr last = WindowsAPI.ILFindLastID(pidl);
                int size = WindowsAPI.ILGetSize(pidl);
                int lastSize = WindowsAPI.ILGetSize(last);
                int parentSize = size - lastSize;
                returnValue = Marshal.AllocCoTaskMem(parentSize + 2);
                byte[] bytes = new byte[parentSize + 2];
                Marshal.Copy(pidl, bytes, 0, parentSize);
                Marshal.Copy(bytes, 0, returnValue, bytes.Length);            
            }

            return returnValue;        
        }

        /// <summary>
        /// 获取CSIDL指定的特殊系统文件夹PIDL
        /// </summary>
        /// <param name="csidl"> 特殊系统文件夹唯一标识符</param>
        public static IntPtr GetSpecialFolderPIDL(CSIDL csidl)
        {
            IntPtr pidl = IntPtr.Zero;
            int hr = WindowsAPI.SHGetSpecialFolderLocation(IntPtr.Zero, csidl, ref pidl);

            // A failure HRESULT is raised as a .NET exception instead of being returned with an
            // empty PIDL.
            if (hr != WindowsAPI.S_OK)
                Marshal.ThrowExceptionForHR(hr);

            return pidl;        
        }

        /// <summary>
        /// 通过PIDL取得磁盘路径
        /// </summary>
        /// <param name="pidl"></param>
        public static string GetPathFromIDList(IntPtr pidl)
        {
            // 256-character buffer. When the item has no file-system path, the builder stays empty
            // and an empty string comes back.
            StringBuilder path = new StringBuilder(256);
            WindowsAPI.SHGetPathFromIDList(pidl, path);
            return path.ToString();        
        }

        /// <summary>
        /// 通过磁盘路径取得PIDL
        /// </summary>
        /// <param name="path"></param>
        public static IntPtr GetIDListFromPath(string path)
        {
             IShellFolder folder = null;

             // The desktop folder is the root of the Shell namespace, so display names are parsed
             // from the top. The caller owns the returned list.
             WindowsAPI.SHGetDesktopFolder(ref folder);
              IntPtr returnValue;
              uint pchEaten=0;
              uint pdwAttributes = 0;
              
              folder.ParseDisplayName(IntPtr.Zero, IntPtr.Zero, path, out pchEaten, out returnValue, ref pdwAttributes);            

            return returnValue;       
        }
    }
}
