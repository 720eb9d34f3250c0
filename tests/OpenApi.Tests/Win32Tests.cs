/*
 * Drives LYAPI, LYPIDL and LYShellItem against the win32 stubs. The tests create layered windows
 * directly through user32 and read the effects back with IsWindow, PeekMessageW and
 * GetLayeredWindowAttributes. Folder and file tests work in GUID-named folders under HOME, so runs
 * do not collide. A Desktop folder under HOME is what the desktop-directory CSIDL is expected to
 * resolve to.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using OpenApi.API;
using OpenApi.IO;
using Xunit;

namespace OpenApi.Tests
{
    /// <summary>
    /// The window, sound and shell jobs, run on the stand-in for the Windows DLLs (stubs/win32).
    /// </summary>
    public class Win32Tests
    {
        /// <summary>
        /// Sequential layout keeps the fields in the native order. Only message and wParam are
        /// read.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct MSG { public IntPtr hwnd; public uint message; public IntPtr wParam, lParam; public uint time; public int x, y; public uint lPrivate; }

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        static extern IntPtr CreateWindowExW(uint exStyle, string className, string windowName, uint style, int x, int y, int width, int height, IntPtr parent, IntPtr menu, IntPtr instance, IntPtr param);
        [DllImport("user32.dll")]
        static extern bool IsWindow(IntPtr hWnd);
        [DllImport("user32.dll")]
        static extern bool PeekMessageW(out MSG msg, IntPtr hWnd, uint filterMin, uint filterMax, uint remove);
        [DllImport("user32.dll")]
        static extern bool GetLayeredWindowAttributes(IntPtr hWnd, out uint key, out byte alpha, out uint flags);

        /// <summary>
        /// Creates a 100x100 window at the origin with no parent, menu or instance, and returns its
        /// handle.
        /// </summary>
        static IntPtr Window(string className, string title)
        {
            // WS_EX_LAYERED, so that the window takes a colour key and an alpha.
            return CreateWindowExW(0x80000, className, title, 0, 0, 0, 100, 100, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
        }

        /// <summary>
        /// Expected paths below, such as the Parent of a new folder, are compared against this
        /// value.
        /// </summary>
        static string Home { get { return Environment.GetEnvironmentVariable("HOME"); } }

        /// <summary>
        /// Returns the full path of a new folder directly under Home.
        /// </summary>
        static string NewFolder() { return Directory.CreateDirectory(Path.Combine(Home, Guid.NewGuid().ToString())).FullName; }

        [Fact]
        public void WindowsAreClosedMovedAndMadeTransparent()
        {
            string title = Guid.NewGuid().ToString();
            // Alpha and beta share a title but differ in class. Other shares alpha's class but has
            // a different title.
            IntPtr alpha = Window("Alpha", title), beta = Window("Beta", title), other = Window("Alpha", title + "!");

            // Closing by class and title removes only beta. Closing by title alone then removes
            // alpha but leaves other, whose title differs.
            LYAPI.CloseWindow("Beta", title);
            Assert.True(IsWindow(alpha));
            Assert.False(IsWindow(beta));
            LYAPI.CloseWindow(title);
            Assert.False(IsWindow(alpha));
            Assert.True(IsWindow(other));

            MSG msg;
            LYAPI.SendWindowMoveMessage(other);
            // The last argument 1 takes the message off the queue as it is read.
            Assert.True(PeekMessageW(out msg, other, 0, 0, 1));
            Assert.Equal(0x0112u, msg.message);
            // The wParam is 0xF010 combined by OR with HTCAPTION.
            Assert.Equal((IntPtr)(0xF010 | LYAPI.HTCAPTION), msg.wParam);

            uint key, flags;
            byte opacity;
            LYAPI.SetTransparent(other, Color.FromArgb(0x11, 0x22, 0x33));
            Assert.True(GetLayeredWindowAttributes(other, out key, out opacity, out flags));
            // Red 0x11, green 0x22, blue 0x33 read back as 0x00332211, with red in the low byte.
            Assert.Equal(0x00332211u, key);
            Assert.Equal(1u, flags);
            LYAPI.SetTransparent(other, 50);
            Assert.True(GetLayeredWindowAttributes(other, out key, out opacity, out flags));
            // The value 50 must read back as alpha 127. The flags become 2, not 1 plus 2, so this
            // call replaces the colour-key mode rather than adding to it.
            Assert.Equal(127, opacity);
            Assert.Equal(2u, flags);
        }

        [Fact]
        public void ShortPathSoundAndMci()
        {
            // The file name contains a space, yet the short path is expected to equal the long one
            // here.
            string wave = Path.Combine(NewFolder(), "a sound.wav");
            // Writes only a few header bytes, not a playable sound.
            File.WriteAllBytes(wave, Encoding.ASCII.GetBytes("RIFF\u0004\0\0\0WAVE"));
            Assert.Equal(wave, LYAPI.GetShortPathName(wave));

            LYAPI.PlaySound(wave);
            // A null sound name is expected not to throw.
            LYAPI.PlaySound(null);

            // A unique alias, so parallel or repeated runs do not clash.
            string alias = "s" + Guid.NewGuid().ToString("N");
            Assert.NotEqual(string.Empty, LYAPI.MCISend(string.Format("open \"{0}\" alias {1}", wave, alias), IntPtr.Zero));
            LYAPI.MCISend("play " + alias, IntPtr.Zero);
            Assert.Equal("playing", LYAPI.MCISend("status " + alias + " mode", IntPtr.Zero));
            LYAPI.MCISend("stop " + alias, IntPtr.Zero);
            Assert.Equal("stopped", LYAPI.MCISend("status " + alias + " mode", IntPtr.Zero));
            LYAPI.MCISend("close " + alias, IntPtr.Zero);
            // After close, the alias is gone, and MCISend raises Exception carrying the MCI error
            // text. An unknown verb fails the same way.
            Exception error = Assert.Throws<Exception>(() => LYAPI.MCISend("status " + alias + " mode", IntPtr.Zero));
            Assert.StartsWith("No device is open under this name or alias.", error.Message);
            error = Assert.Throws<Exception>(() => LYAPI.MCISend("jump " + alias, IntPtr.Zero));
            Assert.StartsWith("The command is not an MCI command.", error.Message);
        }

        [Fact]
        public void PidlsFollowPaths()
        {
            string folder = NewFolder(), sub = Directory.CreateDirectory(Path.Combine(folder, "sub")).FullName;
            string desktop = Directory.CreateDirectory(Path.Combine(Home, "Desktop")).FullName;

            // As on first use, before anything has read LYPIDL.Desktop.
            typeof(LYPIDL).GetField("_Desktop", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, IntPtr.Zero);
            // The desktop PIDL from GetSpecialFolderPIDL and the static Desktop both pass
            // IsDesktop, even with the cached field just reset.
            Assert.True(LYPIDL.IsDesktop(LYPIDL.GetSpecialFolderPIDL(CSIDL.CSIDL_DESKTOP)));
            Assert.True(LYPIDL.IsDesktop(LYPIDL.Desktop));
            LYPIDL pidl = new LYPIDL(sub);
            Assert.False(LYPIDL.IsDesktop(pidl.PIDL));
            Assert.Equal(sub, LYPIDL.GetPathFromIDList(pidl.PIDL));
            Assert.Equal(desktop, new LYPIDL(CSIDL.CSIDL_DESKTOPDIRECTORY).Path);

            // The parent of sub's PIDL resolves to the folder that contains it.
            IntPtr parent = LYPIDL.GetParentPIDL(pidl.PIDL);
            Assert.Equal(folder, LYPIDL.GetPathFromIDList(parent));
            // With true the PIDL is copied: the handle differs but resolves to the same path.
            LYPIDL clone = new LYPIDL(pidl.PIDL, true);
            Assert.NotEqual(pidl.PIDL, clone.PIDL);
            Assert.Equal(sub, clone.Path);
            Assert.Equal(sub, new LYPIDL(clone).Path);
            // Joining the parent with sub's last ID rebuilds the path to sub.
            Assert.Equal(sub, LYPIDL.GetPathFromIDList(pidl.Combine(parent, WindowsAPI.ILFindLastID(pidl.PIDL))));
        }

        [Fact]
        public void ShellItemsListAFolderTree()
        {
            string folder = NewFolder();
            string desktop = Directory.CreateDirectory(Path.Combine(Home, "Desktop")).FullName;
            // Entries starting with a dot are expected to count as hidden: GetSubFolders skips
            // ".hidden" unless passed true, and GetFiles skips ".h.txt".
            foreach (string sub in new[] { "a/inner", "b", ".hidden" }) Directory.CreateDirectory(Path.Combine(folder, sub));
            foreach (string file in new[] { "f1.txt", "f2.log", ".h.txt" }) File.WriteAllText(Path.Combine(folder, file), "");

            LYShellItem item = new LYShellItem(folder);
            Assert.Equal(Path.GetFileName(folder), item.Name);
            Assert.Equal("File folder", item.TypeName);
            Assert.True(item.IsFolder && item.HasSubFolder && !item.IsHidden);
            Assert.Equal(folder, item.Path);
            Assert.Equal(Home, item.Parent.Path);
            Assert.Equal(desktop, new LYShellItem(CSIDL.CSIDL_DESKTOPDIRECTORY).Path);

            List<LYShellItem> folders = item.GetSubFolders();
            // The subfolders come back in name order. Only "a" reports a subfolder, since it holds
            // "inner".
            Assert.Equal(new[] { "a", "b" }, folders.Select(f => f.Name));
            Assert.Equal(new[] { true, false }, folders.Select(f => f.HasSubFolder));
            Assert.True(item.GetSubFolders(true).Single(f => f.Name == ".hidden").IsHidden);

            List<LYShellItem> files = item.GetFiles();
            Assert.Equal(new[] { "f1.txt", "f2.log" }, files.Select(f => f.Name));
            // The type name is the upper-cased extension followed by " File".
            Assert.Equal(new[] { "TXT File", "LOG File" }, files.Select(f => f.TypeName));
            Assert.False(files[0].IsFolder);
            Assert.Equal(Path.Combine(folder, "f1.txt"), files[0].Path);
            // Both ? and * match: "f?.txt" and "*.t?t" each select only f1.txt, and f2.log is
            // excluded.
            Assert.Equal(new[] { "f1.txt" }, item.GetFiles("f?.txt", false).Select(f => f.Name));
            Assert.Equal(new[] { "f1.txt" }, item.GetFiles("*.t?t", false).Select(f => f.Name));
        }
    }
}
