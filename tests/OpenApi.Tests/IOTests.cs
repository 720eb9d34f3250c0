/*
 * Checks three groups of OpenApi.IO helpers. LYRegistry reads, writes and deletes keys and values
 * through path strings. LYPEInfo and LYPEFile read the headers and icon resources of a small
 * executable that the test builds with mcs from an .ico assembled in memory. The stream helpers
 * read whole streams with progress reports, turn a struct into bytes and back, and parse a zip
 * entry header. IconImage makes the icon images that PEFiles both embeds and expects back byte for
 * byte.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using OpenApi.IO;
using OpenApi.IO.Media;
using Xunit;

namespace OpenApi.Tests
{
    public class IOTests
    {
        [Fact]
        public void Registry()
        {
            // Mono's file registry lowercases key names.
            Func<string[], string[]> lower = names => names.Select(name => name.ToLower()).ToArray();
            // Paths name the root "CurrentUser" and take slashes or backslashes: the next line
            // reads with backslashes what this line writes with slashes.
            LYRegistry.SetValue("CurrentUser/Software/OpenApiTest/Sub", "name", "value");
            Assert.Equal("value", LYRegistry.GetValue("CurrentUser\\Software\\OpenApiTest\\Sub", "name"));
            Assert.Equal(new[] { "sub" }, lower(LYRegistry.GetSubKeys("CurrentUser/Software/OpenApiTest")));
            // GetKeyNames lists the value names of one key; DeleteKey on the next line removes the
            // value "name", leaving the list empty.
            Assert.Equal(new[] { "name" }, LYRegistry.GetKeyNames("CurrentUser/Software/OpenApiTest/Sub"));
            LYRegistry.DeleteKey("CurrentUser/Software/OpenApiTest/Sub", "name");
            Assert.Empty(LYRegistry.GetKeyNames("CurrentUser/Software/OpenApiTest/Sub"));
            // DeleteSubKey removes the child key itself, so the parent has no subkeys left.
            LYRegistry.DeleteSubKey("CurrentUser/Software/OpenApiTest", "Sub");
            Assert.Empty(LYRegistry.GetSubKeys("CurrentUser/Software/OpenApiTest"));

            // CreateFullPath also accepts the full hive name with backslashes; CreatePath then
            // makes A and B below it and returns the B key, used by the instance methods that
            // follow.
            LYRegistry key = LYRegistry.CreateFullPath("HKEY_CURRENT_USER\\Software\\OpenApiTest").CreatePath("A/B");
            key.SetValue("x", "1");
            Assert.Equal("1", key.GetValue("x"));
            Assert.Equal(new[] { "x" }, key.GetKeyNames());
            key.DeleteKey("x");
            Assert.Empty(key.GetKeyNames());
            // Reopening A by path shows B was made as its child; deleting B through this instance
            // leaves A empty.
            LYRegistry parent = LYRegistry.OpenPath("CurrentUser/Software/OpenApiTest/A", true);
            Assert.Equal(new[] { "b" }, lower(parent.GetSubKeys()));
            parent.DeleteSubKey("B");
            Assert.Empty(parent.GetSubKeys());

            // A null value name writes the key's default value. ReadExtensionInfo follows the
            // extension's default to the class key, returning that key's default as fileInfo and
            // its DefaultIcon default as iconInfo.
            LYRegistry.SetValue("ClassesRoot/.oatest", null, "OpenApiTest.File");
            LYRegistry.SetValue("ClassesRoot/OpenApiTest.File", null, "Test file");
            LYRegistry.SetValue("ClassesRoot/OpenApiTest.File/DefaultIcon", null, "test.dll,1");
            string fileInfo = null, iconInfo = null;
            Assert.True(LYRegistry.ReadExtensionInfo(".oatest", ref fileInfo, ref iconInfo));
            Assert.Equal("Test file", fileInfo);
            Assert.Equal("test.dll,1", iconInfo);
            // An extension key with no default value succeeds and leaves the ref arguments as they are.
            LYRegistry.CreateFullPath("ClassesRoot/.oanone");
            Assert.True(LYRegistry.ReadExtensionInfo(".oanone", ref fileInfo, ref iconInfo));
        }

        // One 32-bit image of an .ico file: its header (size, width, twice the height for the
        // colours and the mask, 1 plane, 32 bits), then colours and mask, all bytes of one value.
        private static byte[] IconImage(int width)
        {
            // The length is 40 header bytes, 4 colour bytes per pixel and 4 mask bytes per row,
            // each row padded to four bytes: width 2 gives 40 + 16 + 8 = 64. Filling with the
            // width makes the two images differ.
            byte[] image = Enumerable.Repeat((byte)width, 40 + 4 * width * width + 4 * width).ToArray();
            // The header is zeroed first, so the fields not written below read as zero.
            Array.Clear(image, 0, 40);
            // Four little-endian ints at offset 0: header size, width, doubled height, then the
            // plane count and bit depth as two 16-bit halves.
            new[] { 40, width, 2 * width, 0x200001 }.SelectMany(BitConverter.GetBytes).ToArray().CopyTo(image, 0);
            return image;
        }

        [Fact]
        public void PEFiles()
        {
            // TEST_TMP is used when set; otherwise the system temp folder.
            string folder = Path.Combine(Environment.GetEnvironmentVariable("TEST_TMP") ?? Path.GetTempPath(), "pe");
            Directory.CreateDirectory(folder);
            byte[][] images = { IconImage(1), IconImage(2) };
            MemoryStream ico = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(ico);
            // Icon directory: reserved 0, type 1, and a count of two images.
            writer.Write(new ushort[] { 0, 1, 2 }.SelectMany(BitConverter.GetBytes).ToArray());
            // Image data starts after the 6-byte header and one 16-byte entry per image: 6 + 2 ×
            // 16 = 38, then 38 + 48 = 86 for the second image.
            int offset = 6 + 16 * images.Length;
            foreach (byte[] image in images)
            {
                // Width and height both come from the low byte of the width field at image[4],
                // followed by no palette, a reserved byte, 1 plane and 32 bits.
                writer.Write(new byte[] { image[4], image[4], 0, 0, 1, 0, 32, 0 });
                writer.Write(image.Length);
                writer.Write(offset);
                offset += image.Length;
            }
            foreach (byte[] image in images) { writer.Write(image); }
            File.WriteAllBytes(Path.Combine(folder, "x.ico"), ico.ToArray());
            File.WriteAllText(Path.Combine(folder, "x.cs"), "class X { static void Main() { } }");
            // x64 makes the exe a 64-bit image for the flag check below, and x.ico becomes its
            // icon group and icon resources.
            Process mcs = Process.Start(new ProcessStartInfo("mcs", "-win32icon:x.ico -platform:x64 -out:x.exe x.cs") { WorkingDirectory = folder, UseShellExecute = false });
            mcs.WaitForExit();
            string exe = Path.Combine(folder, "x.exe");

            Func<LYPEInfo, bool[]> flags = info => new[] { info.IsDLL, info.IsExecute, info.Is32Bit, info.Is64Bit };
            // The library's own assembly is expected to be a 32-bit DLL and the built exe a 64-bit
            // executable; an .ico is not a PE file and sets no flag.
            Assert.Equal(new[] { true, false, true, false }, flags(new LYPEInfo(typeof(LYPEFile).Assembly.Location)));
            Assert.Equal(new[] { false, true, false, true }, flags(new LYPEInfo(exe)));
            Assert.Equal(new[] { false, false, false, false }, flags(new LYPEInfo(Path.Combine(folder, "x.ico"))));

            using (LYPEFile pe = new LYPEFile(exe))
            {
                // A non-negative second argument is an index: 0 finds the single icon group, 1
                // finds nothing.
                List<LYPEResource> groups = pe.ReadResources(LYPEResourceType.RT_GROUPICON, 0);
                Assert.Single(groups);
                Assert.Empty(pe.ReadResources(LYPEResourceType.RT_GROUPICON, 1));
                byte[] group = groups[0].Buffer;
                // Bytes 4 and 5 of the group hold its image count, here 2.
                Assert.Equal(2, BitConverter.ToUInt16(group, 4));
                for (int i = 0; i < images.Length; i++)
                {
                    // Each entry of the group names its icon by ID, in its last two bytes.
                    ushort id = BitConverter.ToUInt16(group, 6 + 14 * i + 12);
                    // Group entries are 14 bytes long, so the second entry's ID sits at 6 + 14 +
                    // 12 = 32. Passing the ID negated selects the icon by ID instead of by index.
                    List<LYPEResource> icon = pe.ReadResources(LYPEResourceType.RT_ICON, -id);
                    Assert.Equal(id, icon[0].Name[0]);
                    // The resource must match the embedded image byte for byte, found both by ID
                    // and by position i.
                    Assert.Equal(images[i], icon[0].Buffer);
                    Assert.Equal(images[i], pe.ReadResources(LYPEResourceType.RT_ICON, i)[0].Buffer);
                }
            }
        }

        [Fact]
        public void Streams()
        {
            // Values 0 to 2999 cast to byte wrap every 256, so the data is not one repeated value.
            byte[] data = Enumerable.Range(0, 3000).Select(i => (byte)i).ToArray();
            MemoryStream stream = new MemoryStream(data);
            // ReadAll still returns all 3000 bytes although the position starts at 100.
            stream.Position = 100;
            Assert.Equal(data, stream.ReadAll());
            List<long> positions = new List<long>();
            // Packing Position × 10000 + Length into one number lets one list check both: 1024 and
            // 3000 give 10243000. The three reports show reads of 1024 bytes until byte 3000.
            Assert.Equal(data, new MemoryStream(data).ReadAll((sender, e) => positions.Add(e.Position * 10000 + e.Length), 3000));
            Assert.Equal(new long[] { 10243000, 20483000, 30003000 }, positions);

            LYWavFormat format = new LYWavFormat { FormatTag = 1, Channels = 2, SamplesPerSecond = 44100, BytesPerSecond = 176400, BlockAlign = 4, BitPerSample = 16 };
            byte[] bytes = format.GetBytes();
            // The struct packs to 16 bytes with SamplesPerSecond at offset 4; WriteToStruct reads
            // those bytes back, and struct equality compares every field.
            Assert.Equal(16, bytes.Length);
            Assert.Equal(44100, BitConverter.ToInt32(bytes, 4));
            Assert.Equal(format, new MemoryStream(bytes).WriteToStruct<LYWavFormat>());

            // A zip entry's local header, modified at DOS time 0x6B3A on DOS date 0x5A21, then its name.
            byte[] zip = { 80, 75, 3, 4, 20, 0, 0, 0, 0, 0, 0x3A, 0x6B, 0x21, 0x5A, 0, 0, 0, 0, 5, 0, 0, 0, 5, 0, 0, 0, 5, 0, 0, 0, 97, 46, 116, 120, 116 };
            LYZipHelper entry = new LYZipHelper(new MemoryStream(zip));
            Assert.Equal("a.txt", entry.FileName);
            // DOS times store seconds halved, so the expected seconds are always even.
            Assert.Equal(new DateTime(2025, 1, 1, 13, 25, 52), entry.ModifyDate);
        }
    }
}
