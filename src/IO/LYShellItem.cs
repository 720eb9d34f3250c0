/*
 * Wraps one Windows shell namespace item, identified by an item ID list (PIDL), and reads its
 * display name, type name, hidden/folder attributes, file system path and icon details. The public
 * constructors turn a CSIDL, a path or an absolute PIDL into a chain of items from the desktop
 * down, so each item knows its parent. Each item keeps an absolute PIDL built from its parent's
 * PIDL and is queried through its parent's IShellFolder. Folders also bind their own IShellFolder,
 * which _GetItems enumerates to build child items with the current item as their parent. Items
 * without a parent use the shared desktop folder held in the static _Desktop field.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using OpenApi.API;

namespace OpenApi.IO
{
    /// <summary>
    /// 表示文件夹或者文件信息。
    /// </summary>
    public class LYShellItem
    {
        /// <summary>
        /// Folder interface bound for the desktop item or for a folder; it stays null for files,
        /// which makes _GetItems throw.
        /// </summary>
        private IShellFolder _ShellFolder;

        /// <summary>
        /// Absolute PIDL: the parent's PIDL joined with the item's relative ID through ILCombine,
        /// or the given PIDL as-is when there is no parent.
        /// </summary>
        private IntPtr _PIDL;

        /// <summary>
        /// 文件或者目录名。
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Type description returned by SHGetFileInfo with SHGFI_TYPENAME.
        /// </summary>
        public string TypeName { get; private set; }

        /// <summary>
        /// 返回一个值，该值指示当前实例是否表示一个目录。
        /// </summary>
        public bool IsFolder { get; private set; }

        /// <summary>
        /// 返回一个值，该值指示目录是否存在子目录。
        /// </summary>
        public bool HasSubFolder { get; private set; }

        /// <summary>
        /// 返回一个值，该值指示当前实例是否是隐藏的。如果当前实例是隐藏的，返回 true，否则返回 false。
        /// </summary>
        public bool IsHidden { get; private set; }

        /// <summary>
        /// 返回当前实例的绝对路径。如果当前实例不具有绝对路径，返回一个空的字符串（string.Empty）。
        /// </summary>
        public string Path { get; private set; }

        /// <summary>
        /// For folders, the icon location from SHGFI_ICONLOCATION; for files, the value taken from
        /// the registry entry for the extension.
        /// </summary>
        public string IconFile { get; private set; }
        public int IconIndex { get; private set; }
        /// <summary>
        /// Index into the system image list from SHGFI_SYSICONINDEX; stays -1 while unset.
        /// </summary>
        public int ImageIndex { get; private set; }

        /// <summary>
        /// 返回当前实例的父实例。如果当前实例是桌面，则返回 null。
        /// </summary>
        public LYShellItem Parent { get; private set; }

        #region 构造函数

        /// <summary>
        /// 使用指定的 csidl 初始化 LYShellItem 类的新实例。
        /// </summary>
        /// <param name="csidl">指定需要初始化实例的 csidl。</param>
        public LYShellItem(CSIDL csidl) : this(LYPIDL.GetSpecialFolderPIDL(csidl)) { }

        /// <summary>
        /// 使用指定的路径初始化 LYShellItem 类的新实例。
        /// </summary>
        /// <param name="path">指定需要初始化实例的路径。</param>
        public LYShellItem(string path) : this(LYPIDL.GetIDListFromPath(path)) { }

        #endregion

        #region 私有方法

        /// <summary>
        /// Every other constructor chains here, so an item built from a zero PIDL keeps empty
        /// strings, -1 icon indexes and a null parent.
        /// </summary>
        private LYShellItem()
        {
            _ShellFolder = null;
            _PIDL = System.IntPtr.Zero;
            Name = string.Empty;
            TypeName = string.Empty;
            IsFolder = false;
            HasSubFolder = false;
            Path = string.Empty;
            IsHidden = false;
            IconFile = string.Empty;
            IconIndex = -1;
            ImageIndex = -1;

            Parent = null;
        }

        /// <summary>
        /// Takes a PIDL relative to parent; _GetParent and _GetItems use it when the parent is
        /// already known.
        /// </summary>
        private LYShellItem(System.IntPtr pidl, LYShellItem parent) : this()
        {
            if (pidl != System.IntPtr.Zero)
            {
                _GetFolderInfo(pidl, parent);
            }
        }

        /// <summary>
        /// Takes an absolute PIDL; _GetParent replaces pidl with its last single ID and returns the
        /// item for the level above.
        /// </summary>
        public LYShellItem(System.IntPtr pidl) : this()
        {
            if (pidl != System.IntPtr.Zero)
            {
                LYShellItem parent = _GetParent(ref pidl);
                _GetFolderInfo(pidl, parent);
            }
        }

        /// <summary>
        /// Example for Desktop\A\B: the loop stores clones of B and then A, and temp shrinks to the
        /// desktop, giving [B, A, desktop]. Going backwards, i=2 builds the desktop item with no
        /// parent and i=1 builds A under it. pidl becomes B and A is returned. For the desktop
        /// itself the list holds only temp, no items are built, and the parent is null. The loop
        /// ends only once temp equals LYPIDL.Desktop.
        /// </summary>
        private LYShellItem _GetParent(ref System.IntPtr pidl)
        {
            System.IntPtr temp = WindowsAPI.ILClone(pidl);
            List<System.IntPtr> pidls = new List<System.IntPtr>();
            while (!WindowsAPI.ILIsEqual(temp, LYPIDL.Desktop))
            {
                pidls.Add(WindowsAPI.ILClone(WindowsAPI.ILFindLastID(temp)));
                WindowsAPI.ILRemoveLastID(temp);
            }
            pidls.Add(temp);

            LYShellItem parent = null;
            for (int i = pidls.Count - 1; i > 0; i--) { parent = new LYShellItem(pidls[i], parent); }
            pidl = pidls[0];

            return parent;
        }

        /// <summary>
        /// _PIDL must be set before _GetItemInfo, which queries SHGetFileInfo with the absolute
        /// PIDL.
        /// </summary>
        private void _GetFolderInfo(System.IntPtr pidl, LYShellItem parent)
        {
            this.Parent = parent;
            IShellFolder shellFolder = (null == parent) ? _Desktop : parent._ShellFolder;
            _PIDL = (null == parent) ? pidl : WindowsAPI.ILCombine(parent._PIDL, pidl);

            // The three attribute bits of interest; each is then tested in the value that
            // GetAttributesOf returns.
            SFGAOF attributes = SFGAOF.SFGAO_HIDDEN | SFGAOF.SFGAO_FOLDER | SFGAOF.SFGAO_HASSUBFOLDER;
            shellFolder.GetAttributesOf(1, out pidl, out attributes);

            this.IsFolder = System.Convert.ToBoolean(attributes & SFGAOF.SFGAO_FOLDER);
            this.HasSubFolder = System.Convert.ToBoolean(attributes & SFGAOF.SFGAO_HASSUBFOLDER);
            this.IsHidden = System.Convert.ToBoolean(attributes & SFGAOF.SFGAO_HIDDEN);

            _GetItemInfo();

            // The desktop reuses the folder it was queried through. Folders bind a child folder,
            // and files leave _ShellFolder null.
            if (WindowsAPI.ILIsEqual(_PIDL, LYPIDL.Desktop))
            {
                _ShellFolder = shellFolder;
            }
            else
            {
                if (this.IsFolder)
                {
                    IShellFolder folder;
                    uint hResult = shellFolder.BindToObject(pidl, System.IntPtr.Zero, ref WindowsAPI.IID_IShellFolder, out folder);
                    _ShellFolder = folder;
                    // _ShellFolder is assigned before the HRESULT check, so a failed bind throws
                    // with the field already set.
                    if (WindowsAPI.S_OK != hResult) { Marshal.ThrowExceptionForHR((int)hResult); }
                }
            }
        }

        /// <summary>
        /// Fills Name, TypeName, ImageIndex and Path from the absolute PIDL, then fills the icon
        /// data in one of two ways depending on IsFolder.
        /// </summary>
        private void _GetItemInfo()
        {
            FileAttributes willGet = this.IsFolder ? FileAttributes.Directory : FileAttributes.Normal;
            SHGFI flags = SHGFI.SHGFI_DISPLAYNAME | SHGFI.SHGFI_TYPENAME | SHGFI.SHGFI_SYSICONINDEX | SHGFI.SHGFI_PIDL;

            SHFILEINFO fileInfo = new SHFILEINFO();
            WindowsAPI.SHGetFileInfo(_PIDL, (uint)willGet, ref fileInfo, (uint)System.Runtime.InteropServices.Marshal.SizeOf(fileInfo), flags);

            this.Name = fileInfo.szDisplayName;
            this.TypeName = fileInfo.szTypeName;
            this.ImageIndex = fileInfo.iIcon;
            // Per the Path summary, this is empty for items with no file system path.
            this.Path = LYPIDL.GetPathFromIDList(_PIDL);

            if (this.IsFolder)
            {
                fileInfo = new SHFILEINFO();
                flags = SHGFI.SHGFI_ICONLOCATION | SHGFI.SHGFI_PIDL;
                WindowsAPI.SHGetFileInfo(_PIDL, (uint)willGet, ref fileInfo, (uint)System.Runtime.InteropServices.Marshal.SizeOf(fileInfo), flags);

                this.IconFile = fileInfo.szDisplayName;
                this.IconIndex = fileInfo.iIcon;
            }
            else
            {
                string fileType = string.Empty;
                string defaultIcon = string.Empty;

                // The extension is the text after the last dot of the display name: "a.tar.gz"
                // gives ".gz", and "README" gives ".README".
                LYRegistry.ReadExtensionInfo(string.Format(".{0}", this.Name.Split('.').Last()), ref fileType, ref defaultIcon);

                LYFileDescription des = new LYFileDescription(fileType, defaultIcon);
                this.IconFile = des.IconFile;
                this.IconIndex = des.IconIndex;
            }
        }

        /// <summary>
        /// isFolder selects SHCONTF_FOLDERS or SHCONTF_NONFOLDERS; showHidden adds
        /// SHCONTF_INCLUDEHIDDEN.
        /// </summary>
        private List<LYShellItem> _GetItems(bool isFolder, bool showHidden)
        {
            if (_ShellFolder == null) { throw new LYIOException(string.Format("[{0}]不是一个文件夹！", Name)); }

            List<LYShellItem> items = new List<LYShellItem>();

            SHCONTF flags = isFolder ? SHCONTF.SHCONTF_FOLDERS : SHCONTF.SHCONTF_NONFOLDERS;
            if (showHidden) { flags |= SHCONTF.SHCONTF_INCLUDEHIDDEN; }
            IEnumIDList pEnum = null;

            uint hResult = _ShellFolder.EnumObjects(System.IntPtr.Zero, flags, out pEnum);
            if (hResult != WindowsAPI.S_OK) { Marshal.ThrowExceptionForHR((int)hResult); }

            // A null enumerator yields an empty list.
            if (pEnum == null) { return items; }

            System.IntPtr pidl = System.IntPtr.Zero;
            int success = 0;

            pEnum.Next(1, out pidl, out success);
            // Stops when Next returns a zero PIDL or fetches anything other than one item.
            while (!pidl.Equals(System.IntPtr.Zero) && (success == 1))
            {
                items.Add(new LYShellItem(pidl, this));
                // The child item already holds its own combined PIDL from ILCombine, so the
                // enumerated relative ID is freed right away.
                Marshal.FreeCoTaskMem(pidl);
                pidl = System.IntPtr.Zero;
                success = 0;

                pEnum.Next(1, out pidl, out success);
            }

            return items;
        }

        #endregion

        /// <summary>
        /// 获取当前实例的所有一级子文件夹。如果当前实例不是一个文件夹，或者没有子文件夹，则返回一个 System.Collections.Generic.List[LYShellItem] 类型的空集合。
        /// </summary>
        /// <param name="showHidden">是否显示隐藏目录。</param>
        /// <returns></returns>
        public List<LYShellItem> GetSubFolders(bool showHidden)
        {
            List<LYShellItem> items = new List<LYShellItem>();
            // Enumeration only happens when HasSubFolder is set, so for a file this returns an
            // empty list instead of reaching the throw in _GetItems.
            if (this.HasSubFolder) { items = _GetItems(true, showHidden); }

            return items;
        }

        /// <summary>
        /// 获取当前实例的所有一级子文件夹。如果当前实例不是一个文件夹，或者没有子文件夹，则返回一个 System.Collections.Generic.List[LYShellItem] 类型的空集合。
        /// </summary>
        /// <returns></returns>
        public List<LYShellItem> GetSubFolders() { return this.GetSubFolders(false); }

        /// <summary>
        /// 获取当前实例的所有文件的集合。如果当前实例没有子文件，则返回一个 System.Collections.Generic.List[LYShellItem] 类型的空集合。
        /// </summary>
        /// <returns></returns>
        public List<LYShellItem> GetFiles()
        {
            // Unlike GetSubFolders, this calls _GetItems directly, so on a non-folder item it
            // throws LYIOException.
            return _GetItems(false, false);
        }

        /// <summary>
        /// 获取当前实例的所有文件的集合。如果当前实例没有子文件，则返回一个 System.Collections.Generic.List[LYShellItem] 类型的空集合。
        /// </summary>
        /// <param name="showHidden">是否显示隐藏文件。</param>
        /// <returns></returns>
        public List<LYShellItem> GetFiles(bool showHidden)
        {
            return _GetItems(false, showHidden);
        }

        /// <summary>
        /// 获取当前实例的与枚举器模式匹配的文件的集合。如果当前实例没有匹配的子文件，则返回一个 System.Collections.Generic.List[LYShellItem] 类型的空集合。
        /// </summary>
        /// <param name="pattern">搜索字符串，其中可以包括有效文本和通配符（星号 (*) 和问号 (?)）的组合，但不支持正则表达式。</param>
        /// <param name="showHidden">是否显示隐藏文件。</param>
        /// <returns></returns>
        public List<LYShellItem> GetFiles(string pattern, bool showHidden)
        {
            List<LYShellItem> allItems = GetFiles(showHidden);
            List<LYShellItem> matchItems = new List<LYShellItem>();

            foreach (LYShellItem item in allItems)
            {
                // A null or empty pattern keeps every file. Otherwise "*.txt" is escaped to
                // "\*\.txt" and becomes "^.*\.txt$", with "?" becoming ".". A name is kept when
                // Match returns a non-empty string.
                if (string.IsNullOrEmpty(pattern) || item.Name.Match("^" + System.Text.RegularExpressions.Regex.Escape(pattern).Replace("\\*", ".*").Replace("\\?", ".") + "$") != string.Empty) { matchItems.Add(item); }
            }

            return matchItems;
        }

        /// <summary>
        /// 返回当前实例的路径；如果当前实例没有路径或者是桌面，返回名称。
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // The desktop may have a path, but it is still shown by its name.
            if (this.Path != string.Empty && !LYPIDL.IsDesktop(_PIDL)) { return this.Path; }

            return this.Name;
        }

        /// <summary>
        /// A failing HRESULT is turned into an exception by Marshal.ThrowExceptionForHR.
        /// </summary>
        internal static IShellFolder GetDesktop()
        {
            IShellFolder desktop = null;
            int hResult = WindowsAPI.SHGetDesktopFolder(ref desktop);
            if (WindowsAPI.S_OK != hResult) { Marshal.ThrowExceptionForHR(hResult); }

            return desktop;
        }

        /// <summary>
        /// Set up once during type initialization, so a failure in GetDesktop surfaces as a
        /// TypeInitializationException the first time the class is used.
        /// </summary>
        private static IShellFolder _Desktop = GetDesktop();
    }
}
