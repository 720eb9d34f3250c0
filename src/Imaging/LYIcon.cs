/*
 * Loads an icon's images from an .ico file, a PE file's group-icon resources, a file extension's
 * registered icon, a folder's desktop.ini, or a shell item, and builds an Icon or Bitmap from one
 * chosen image. The constructors do all reading at once: _ReadIcon dispatches on the file type,
 * and the extension, CSIDL, folder and other branches each resolve to an icon file and index and
 * call _ReadIcon again, falling back to a default icon in a system DLL through _ReadEmptyIcon.
 * CreateIcon then picks one image of the first group by colour depth and width and wraps it in a
 * one-image .ico stream. The static members ask the shell for icon handles and image lists
 * directly, and DestoryIcon passes a handle to DestroyIcon.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using OpenApi.API;
using OpenApi.IO;
using System.Collections.Concurrent;

namespace OpenApi.Imaging
{
    public class LYIcon
    {
        #region Instance Data

        private string _FileName;
        private int _GroupIndex;
        /// <summary>
        /// Non-null only while a CSIDL or folder is being resolved; _ReadIcon takes the CSIDL
        /// branch whenever it is set, so _ReadIconFromCSIDL clears it before recursing.
        /// </summary>
        private LYShellItem _Item;

        private static ConcurrentDictionary<string, LYIconInfo[]> _IconCaches = new ConcurrentDictionary<string, LYIconInfo[]>();
        /// <summary>
        /// These three are shared by every instance, and a zero value means not fetched yet;
        /// _GetIconInfo fills them on first use.
        /// </summary>
        private static int _BitsPerPixel = 0;
        private static Size _LargeIconSize = new Size();
        private static Size _SmallIconSize = new Size();

        #endregion

        #region Public Properties

        /// <summary>
        /// One entry per group read, but CreateIcon only ever uses index 0, and an empty list makes
        /// that indexing throw.
        /// </summary>
        public List<LYIconGroup> IconGroup { get; private set; }

        #endregion

        #region Instance Interface

        public LYIcon(string fileName) : this(fileName, 0) { }

        /// <summary>
        /// The index goes to the PE group-icon lookup; .ico files ignore it, and for an extension
        /// the file name itself is treated as the extension.
        /// </summary>
        public LYIcon(string fileName, int index)
        {
            _FileName = fileName;
            _GroupIndex = index;
            _Item = null;

            IconGroup = _ReadIcon(fileName, index);
        }

        public LYIcon(CSIDL csidl)
        {
            _FileName = string.Empty;
            _GroupIndex = 0;
            // _Item has to be set before _ReadIcon runs, because that is what routes the read to
            // the CSIDL branch instead of a file-type lookup on the empty name.
            _Item = new LYShellItem(csidl);

            IconGroup = _ReadIcon(string.Empty, 0);
        }

        #endregion

        #region Read Icon

        /// <summary>
        /// Reads the header and, only when Reserved is 0 and ResourceType is 1, reads Count
        /// directory entries in either the .ico layout or the PE group layout; any other header
        /// gives an empty array. The stream is left just after the last entry.
        /// </summary>
        private LYIconInfo[] _ReadIconGroupFromStream(Stream stream, bool isIco)
        {
            LYIconInfo[] icons = new LYIconInfo[0];
            LYIconHeader resource = stream.WriteToStruct<LYIconHeader>();

            if ((resource.Reserved == 0) && (resource.ResourceType == 1))
            {
                icons = new LYIconInfo[resource.Count];
                for (int i = 0; i < resource.Count; i++)
                {
                    if (isIco == true)
                    {
                        LYIconEntry entry = stream.WriteToStruct<LYIconEntry>();
                        icons[i] = new LYIconInfo(entry);
                    }
                    else
                    {
                        LYIconEntryPE entry = stream.WriteToStruct<LYIconEntryPE>();
                        icons[i] = new LYIconInfo(entry);
                    }
                }
            }

            return icons;
        }

        private List<LYIconGroup> _ReadIcon(string fileName, int index)
        {
            List<LYIconGroup> groups = new List<LYIconGroup>();
            // A set shell item wins over the name, so an empty file name still reads the CSIDL
            // icon.
            LYFileType fileType = _Item == null ? LYFileInfo.GetFileType(fileName) : LYFileType.CSIDL;

            switch (fileType)
            {
                case LYFileType.ICO:
                    groups = _ReadIconFromIco(fileName);
                    break;
                case LYFileType.PE:
                    groups = _ReadIconFromPE(fileName, index);
                    break;
                case LYFileType.Extension:
                    // Here the whole file name is passed on as the extension to look up.
                    groups = _ReadIconFromExtension(fileName, fileType);
                    break;
                case LYFileType.CSIDL:
                    groups = _ReadIconFromCSIDL();
                    break;
                case LYFileType.Folder:
                    groups = _ReadIconFromFolder(fileName);
                    break;
                default:
                    groups = _ReadIconFromOther(fileName, fileType);
                    break;
            }

            return groups;
        }

        private List<LYIconGroup> _ReadIconFromIco(string fileName)
        {
            List<LYIconGroup> groups = new List<LYIconGroup>();
            using (FileStream stream = File.OpenRead(fileName))
            {
                LYIconGroup group = new LYIconGroup();
                group.Icons = _ReadIconGroupFromStream(stream, true);

                // Each image's bytes live at their own offset in the file, so the stream is moved
                // to Offset before reading Bytes bytes into Data.
                foreach (LYIconInfo icon in group.Icons)
                {
                    stream.Seek(icon.Offset, SeekOrigin.Begin);
                    stream.Read(icon.Data, 0, (int)icon.Bytes);
                }

                groups.Add(group);
            }

            return groups;
        }

        private List<LYIconGroup> _ReadIconFromPE(string fileName, int index)
        {
            List<LYIconGroup> groups = new List<LYIconGroup>();
            using (LYPEFile pe = new LYPEFile(fileName))
            {
                pe.ReadResources(LYPEResourceType.RT_GROUPICON, index).ForEach((resource) =>
                {
                    using (MemoryStream stream = new MemoryStream(resource.Buffer))
                    {
                        LYIconGroup group = new LYIconGroup();

                        // The group name is the first element of the resource name, or 0 when the
                        // name is empty.
                        group.Name = resource.Name.Length == 0 ? 0 : resource.Name[0];
                        group.Icons = _ReadIconGroupFromStream(stream, false);

                        foreach (LYIconInfo icon in group.Icons)
                        {
                            // Each group entry names a separate RT_ICON resource; its Name is
                            // passed negated as the lookup index, and Data is left unchanged when
                            // nothing is found.
                            List<LYPEResource> icoRes = pe.ReadResources(LYPEResourceType.RT_ICON, -(int)icon.Name);
                            if (icoRes.Count > 0)
                            {
                                icon.Data = icoRes[0].Buffer;
                            }
                        }

                        groups.Add(group);
                    }
                });
            }

            // A file without that icon group gets the default icon, as other sources do.
            return groups.Count > 0 ? groups : _ReadEmptyIcon(LYFileType.PE);
        }

        private List<LYIconGroup> _ReadIconFromExtension(string extension, LYFileType fileType)
        {
            List<LYIconGroup> groups = new List<LYIconGroup>();
            string ext = string.Empty;
            string iconLocation = string.Empty;

            if (string.IsNullOrEmpty(extension))
            {
                groups = _ReadEmptyIcon(fileType);
            }
            else
            {
                extension = extension == null ? string.Empty : extension;
                // A bare extension gets a leading dot before the registry lookup, so "txt" becomes
                // ".txt".
                if ((extension != string.Empty) && (extension[0] != '.'))
                {
                    extension = '.' + extension;
                }

                // Fills ext and iconLocation from the registry; when iconLocation is empty there
                // is no registered icon and the default is used instead.
                LYRegistry.ReadExtensionInfo(extension, ref ext, ref iconLocation);
                if (!string.IsNullOrEmpty(iconLocation))
                {
                    LYFileDescription iconInfo = new LYFileDescription(ext, iconLocation);
                    groups = _ReadIcon(iconInfo.IconFile, iconInfo.IconIndex);
                }
                else
                {
                    groups = _ReadEmptyIcon(fileType);
                }
            }

            return groups;
        }

        private List<LYIconGroup> _ReadIconFromCSIDL()
        {
            // Copies the icon file and index from the shell item, then clears _Item so the nested
            // _ReadIcon dispatches on that file's type rather than returning here. An empty icon
            // file gives the folder default.
            _FileName = _Item.IconFile;
            _GroupIndex = _Item.IconIndex;
            _Item = null;

            if (_FileName == string.Empty)
            {
                return _ReadEmptyIcon(LYFileType.Folder);
            }

            return _ReadIcon(_FileName, _GroupIndex);
        }

        private List<LYIconGroup> _ReadIconFromOther(string name, LYFileType fileType)
        {
            // Any type without its own reader asks the shell item for its icon file and index, and
            // falls back to the default when there is none.
            LYShellItem item = new LYShellItem(name);
            if (!string.IsNullOrEmpty(item.IconFile))
            {
                return _ReadIcon(item.IconFile, item.IconIndex);
            }

            return _ReadEmptyIcon(fileType);
        }

        private List<LYIconGroup> _ReadEmptyIcon(LYFileType fileType)
        {
            string iconLocation = string.Format("{0}\\imageres.dll", Environment.SystemDirectory);
            // Folders take group index 3 and everything else index 2, read from imageres.dll, or
            // from shell32.dll when imageres.dll is not in the system directory.
            int index = fileType == LYFileType.Folder ? 3 : 2;

            if (!File.Exists(iconLocation))
            {
                iconLocation = string.Format("{0}\\shell32.dll", Environment.SystemDirectory);
            }

            return _ReadIcon(iconLocation, index);
        }

        private List<LYIconGroup> _ReadIconFromFolder(string folderName)
        {
            DirectoryInfo folderInfo = new DirectoryInfo(folderName);
            // A desktop.ini in the folder takes precedence; its IconResource has "./" swapped for
            // the folder path, so "./a.ico,0" in C:\F becomes "C:\F\a.ico,0".
            FileInfo[] ini = folderInfo.GetFiles("desktop.ini");
            string iconLocation;
            LYFileDescription iconInfo;

            if (ini.Length > 0)
            {
                LYINI iniInfo = new LYINI(ini[0].FullName);
                iconLocation = iniInfo.Read(".ShellClassInfo", "IconResource");
                iconLocation = iconLocation.Replace("./", string.Format("{0}\\", folderName));

                iconInfo = new LYFileDescription(string.Empty, iconLocation);
                return _ReadIcon(iconInfo.IconFile, iconInfo.IconIndex);
            }

            // Without desktop.ini, the folder's shell item supplies the icon through the same path
            // as a CSIDL.
            LYPIDL pidl = new LYPIDL(folderName);
            _Item = new LYShellItem(pidl.PIDL);

            return _ReadIconFromCSIDL();
        }

        private LYIconInfo _GetIconInfo(int index, Size size)
        {
            if (_BitsPerPixel == 0)
            {
                _BitsPerPixel = LYSystemInfo.GetBitsPerPixel();
            }

            if (_LargeIconSize.Width == 0)
            {
                _LargeIconSize = LYSystemInfo.GetLargeIconSize();
            }

            if (_SmallIconSize.Width == 0)
            {
                _SmallIconSize = LYSystemInfo.GetSmallIconSize();
            }

            // Images matching the screen's colour depth are preferred; if no depth down the
            // halving chain matches, every image of the group is kept, and the closest width is
            // picked from what remains.
            LYIconGroup group = IconGroup[index];
            var filterByColor = _FilterIconColor(group, _BitsPerPixel);
            if (filterByColor.Count == 0)
            {
                foreach (var icon in group.Icons)
                {
                    filterByColor.Add(icon);
                }
            }

            return _FilterIconSize(filterByColor, size);
        }

        private List<LYIconInfo> _FilterIconColor(LYIconGroup group, int bitsPerPixel)
        {
            List<LYIconInfo> icons = new List<LYIconInfo>();

            foreach (var icon in group.Icons)
            {
                if (icon.BitCount == bitsPerPixel)
                {
                    icons.Add(icon);
                }
            }

            // On no match the depth is halved and tried again until it reaches 0. With 32 bits and
            // a group holding 8-bit and 4-bit images, 32 and 16 find nothing and 8 returns the
            // 8-bit images; 24 tries 24, 12, 6, 3 and 1.
            if ((icons.Count == 0) && ((bitsPerPixel /= 2) > 0))
            {
                icons = _FilterIconColor(group, bitsPerPixel);
            }

            return icons;
        }

        private LYIconInfo _FilterIconSize(List<LYIconInfo> icons, Size size)
        {
            LYIconInfo icon = null;
            // A wanted width of 0 means 256. Only widths are compared, heights are ignored, and an
            // empty list returns null.
            if (size.Width == 0)
            {
                size.Width = 256;
            }

            float ratio = float.MinValue;
            icons.ForEach((ico) =>
            {
                // Scores each image by sin(width / wanted * 90°), which peaks at 1 when the widths
                // match and falls off on both sides. For a wanted width of 32: 16 gives sin 45° ≈
                // 0.71, 32 gives 1, 48 gives sin 135° ≈ 0.71, and 64 gives sin 180° ≈ 0. Past twice
                // the wanted width the score goes on falling as 2 - width / wanted, so 96 gives -1
                // and 128 gives -2. A stored width of 0 means 256. The first image is taken
                // whatever its score, and only a strictly higher score replaces it, so on a tie the
                // earlier image wins.
                float scale = (ico.Width == 0 ? 256 : ico.Width) / (float)(size.Width);
                float r = scale <= 2 ? (float) Math.Sin(LYConvert.ToRadian(scale * 90)) : 2 - scale;

                if (r > ratio)
                {
                    ratio = r;
                    icon = ico;
                }
            });

            return icon;
        }

        #endregion

        #region Static Interface

        public static IntPtr GetSystemSmallIconList()
        {
            SHFILEINFO file = new SHFILEINFO();

            // An empty path with SHGFI_SYSICONINDEX makes SHGetFileInfo return the handle of the
            // system image list, here the small-icon one.
            return WindowsAPI.SHGetFileInfo("",
                0, ref file, (uint)Marshal.SizeOf(file),
                SHGFI.SHGFI_SYSICONINDEX | SHGFI.SHGFI_SMALLICON);
        }

        public static IntPtr GetSystemLargeIconList()
        {
            SHFILEINFO file = new SHFILEINFO();

            // Same call without SHGFI_SMALLICON, so the large-icon system list is returned.
            return WindowsAPI.SHGetFileInfo("",
                0, ref file, (uint)Marshal.SizeOf(file),
                SHGFI.SHGFI_SYSICONINDEX);
        }

        public static IntPtr ExtraIcon(string fileName, int index, ushort width, ushort height)
        {
            IntPtr large = IntPtr.Zero;
            LYFileType fileType = LYFileInfo.GetFileType(fileName);

            // PE and .ico files extract one icon at the given index and size; other paths go
            // through their PIDL and the shell, where the index is not used.
            if (fileType == LYFileType.PE || fileType == LYFileType.ICO)
            {
                uint id = 0;
                WindowsAPI.PrivateExtractIcons(fileName, index, width, height, ref large, ref id, 1, 0);
            }
            else
            {
                large = LYIcon.ExtraIcon(LYPIDL.GetIDListFromPath(fileName), width, height);
            }

            return large;
        }

        public static IntPtr ExtraIcon(string fileName, ushort width, ushort height)
        {
            return ExtraIcon(fileName, 0, width, height);
        }

        public static IntPtr ExtraIcon(IntPtr pidl, ushort width, ushort height)
        {
            SHFILEINFO file = new SHFILEINFO();
            SHGFI flag = SHGFI.SHGFI_PIDL | SHGFI.SHGFI_ICON;

            // The shell offers only small or large icons, so a width under 32 picks small and
            // anything else large; height has no effect.
            flag |= width < 32 ? SHGFI.SHGFI_SMALLICON : SHGFI.SHGFI_LARGEICON;

            WindowsAPI.SHGetFileInfo(pidl, 0, ref file, (uint)Marshal.SizeOf(file), flag);

            return file.hIcon;
        }

        public static IntPtr ExtraIcon(CSIDL csidl, ushort width, ushort height)
        {
            return ExtraIcon(LYPIDL.GetSpecialFolderPIDL(csidl), width, height);
        }

        public static void DestoryIcon(IntPtr hIcon)
        {
            WindowsAPI.DestroyIcon(hIcon);
        }

        #endregion

        #region Save Icon

        /// <summary>
        /// Builds an .ico in memory holding just the chosen image: header, one entry, then the
        /// image data.
        /// </summary>
        public Icon CreateIcon(ushort width, ushort height)
        {
            Size size = new Size(width, height);
            LYIconInfo iconInfo = _GetIconInfo(0, size);
            LYIconHeader iconHeader = new LYIconHeader()
            {
                ResourceType = 1,
                Count = 1
            };

            byte[] iconHeaderBytes = iconHeader.GetBytes();
            // Width and Height are cast to byte, so 256 wraps to 0, which .ico reads as 256.
            // ColorCount is 2 to the bit count for palettes up to 8 bits, for example 16 for 4
            // bits, and 0 above that.
            byte[] iconEntryBytes = new LYIconEntry()
            {
                Width = (byte)iconInfo.Width,
                Height = (byte)iconInfo.Height,
                Planes = 1,
                BitCount = iconInfo.BitCount,
                Bytes = iconInfo.Bytes,
                ColorCount = iconInfo.BitCount > 8 ? (byte)(0) : (byte)(Math.Pow(2, iconInfo.BitCount)),
                Offset = (uint)(Marshal.SizeOf(typeof(LYIconHeader)) + Marshal.SizeOf(typeof(LYIconEntry))),
            }.GetBytes();

            // The bytes must be joined in header, entry, data order for the offset above to point
            // at the image.
            MemoryStream stream = new MemoryStream(iconHeaderBytes.Union<byte>(new byte[][]
            {
                iconEntryBytes, iconInfo.Data
            }));
	
            return new Icon(stream, width, height);
        }

        public Bitmap CreateImage(ushort width, ushort height)
        {
            // The icon is only needed long enough to save its bytes, so it is disposed right after
            // saving.
            Icon icon = CreateIcon(width, height);
            Bitmap image = null;

            using (MemoryStream stream = new MemoryStream())
            {
                // Saving and reloading the icon lets Bitmap decode it as an .ico image. The saved
                // icon is read from its start, and copied, since a bitmap read from a stream needs
                // that stream for as long as it lives.
                icon.Save(stream);
                icon.Dispose();
                stream.Position = 0;
                using (Bitmap saved = new Bitmap(stream))
                {
                    image = new Bitmap(saved);
                }
            }

            return image;
        }

        #endregion
    }
}
