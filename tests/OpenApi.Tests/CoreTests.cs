/*
 * Unit tests for the OpenApi core helpers: each Fact calls one group of extension or static
 * methods with fixed inputs and asserts exact results, so the expected values are the behaviour a
 * change must keep. The nested Color, TagAttribute and Item types are the fixtures these calls
 * reflect over. Color.Blue has no LYEnum text and Item.Name has no Tag, so both the attributed and
 * the plain cases are covered. One test starts Example.exe under mono and reads its standard
 * output. HelperSerializes switches to de-DE through Culture.Run to show number text does not
 * follow the thread culture.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using Microsoft.CSharp.RuntimeBinder;
using OpenApi.Maths;
using Xunit;

namespace OpenApi.Tests
{
    public class CoreTests
    {
        /// <summary>
        /// Red and Green carry display texts and Blue has none, so the enum tests see both text
        /// lookup and the fall back to the member name.
        /// </summary>
        public enum Color
        {
            [LYEnum(Text = "红")] Red,
            [LYEnum(Text = "绿")] Green,
            Blue
        }

        /// <summary>
        /// Property is filled in by the attribute dictionary. The test reads it from the entry made
        /// for the untagged Item.Name, so members without the attribute still get an entry.
        /// </summary>
        public class TagAttribute : Attribute
        {
            public string Name { get; set; }
            public PropertyInfo Property { get; set; }
        }

        public class Item
        {
            [Tag(Name = "id")] public int Id { get; set; }
            public string Name { get; set; }
        }

        [Fact]
        public void ArrayExtensionConvertsBytesAndEditsArrays()
        {
            byte[] bytes = { 0x0A, 0xFF };
            // The bytes are read low byte first: 0x0A + 0xFF*256 = 0xFF0A. ReverseHex writes them
            // in reverse order with dashes, and the next assert shows the source array is left
            // unchanged.
            Assert.Equal(0xFF0A, bytes.Convert<int>());
            Assert.Equal("FF-0A", bytes.Convert<string>(LYConvertType.ReverseHex));
            Assert.Equal(new byte[] { 0x0A, 0xFF }, bytes);
            Assert.Equal("0A:FF", bytes.ToHexString(":"));
            Assert.Equal("127.0.0.1", new byte[] { 127, 0, 0, 1 }.Convert<string>(LYConvertType.IP));
            Assert.Equal("é", Encoding.UTF8.GetBytes("é").Convert("utf-8"));
            // ToMemoryBytes is expected to give the bytes in reversed order.
            Assert.Equal(new byte[] { 0xFF, 0x0A }, bytes.ToMemoryBytes());
            int[] numbers = { 1, 2, 3 };
            // Each item is wrapped in the quote text and then joined with the separator.
            Assert.Equal("'1','2','3'", numbers.Join(",", "'"));
            Assert.Equal(new[] { 1, 2, 3, 4 }, numbers.Union(new[] { 4 }));
            // Starting at index 1, two items are taken, {2,3}, and returned reversed.
            Assert.Equal(new[] { 3, 2 }, numbers.CopyReverse(1, 2));
            string[] letters = { "a", "b", "c" };
            Assert.Equal(new[] { "a", "c" }, letters.Remove("b"));
            // Removing a value that is not present throws instead of returning the array as it
            // was.
            Assert.Throws<LYException>(() => letters.Remove("z"));
        }

        [Fact]
        public void NumberExtensionSizesRoundsAndConvertsBase()
        {
            // 1536 / 1024 = 1.5, written with one decimal and the unit.
            Assert.Equal("1.5 KB", 1536.ToByteSize());
            string unit = "MB";
            // The unit is fixed by ref to MB: 2048 / 1048576 = 0.00195…, rounded to 3 places gives
            // 0.002.
            Assert.Equal(0.002, 2048.ToByteSize(ref unit, 3));
            // 2.5 gives 3, so a midpoint rounds away from zero rather than to the even 2 that
            // Math.Round's default would give.
            Assert.Equal(3.0, 2.5.Round());
            Assert.Equal(2.35m, 2.345m.Round(2));
            Assert.Equal("1010", 10.Convert(2));
            Assert.Equal("ff", 255.Convert(16));
            // Base 12 is expected to throw LYException, while bases 2 and 16 work.
            Assert.Throws<LYException>(() => 10.Convert(12));
            Assert.Throws<LYException>(() => "a".Between("a", "b"));
        }

        [Fact]
        public void ConvertChangesTypesAndMeasures()
        {
            Assert.Equal(true, LYConvert.ChangeType("1", typeof(bool)));
            // Empty text converts to the type's default, 0, instead of throwing.
            Assert.Equal(0, LYConvert.ChangeType("", typeof(int)));
            Assert.Equal(DayOfWeek.Friday, "Friday".Convert<DayOfWeek>());
            // A name that is not in the enum gives the supplied default.
            Assert.Equal(DayOfWeek.Monday, "Someday".Convert<DayOfWeek>(DayOfWeek.Monday));
            Assert.Equal(5, LYConvert.ChangeType("5", typeof(int?)));
            // Points one degree apart give 111.3195, which is the kilometre length of one
            // equatorial degree rounded to four places.
            Assert.Equal(111.3195, LYConvert.GetDistance(0, 0, 0, 1));
            // 1 cm at 96 dpi is 96 / 2.54 = 37.79 pixels, and 37 is expected, so the fraction is
            // cut off.
            Assert.Equal(37, LYConvert.CMToPixel(1, 96));
        }

        [Fact]
        public void DateExtensionGivesRanges()
        {
            DateTime day = new DateTime(2024, 2, 15, 10, 30, 0);
            Assert.Equal(new DateTime(2024, 2, 1), day.GetFirstDate());
            Assert.Equal(new DateTime(2024, 2, 29), day.GetLastDate());
            // 2026-01-01 is a Thursday, so week 1 runs to Sunday 4 January and Monday 5 January
            // starts week 2. Weeks therefore begin on Monday, and week 1 is the one holding 1
            // January.
            Assert.Equal(1, new DateTime(2026, 1, 4).GetWeekOfYear());
            Assert.Equal(2, new DateTime(2026, 1, 5).GetWeekOfYear());
            Assert.Equal(12, new DateTime(2023, 3, 15).GetWeekOfYear());
            DateTime stop = DateTime.MinValue;
            // The year-on-year month range keeps the time of day on both ends: 2023-02-01 10:30 to
            // 2023-02-28 10:30.
            Assert.Equal(new DateTime(2023, 2, 1, 10, 30, 0), day.GetYoY("month", ref stop));
            Assert.Equal(new DateTime(2023, 2, 28, 10, 30, 0), stop);
            Assert.Equal(new DateTime(2024, 1, 1), day.GetMoM("month", ref stop).Date);
            Assert.Equal(new DateTime(2024, 1, 31), stop.Date);
            // Sunday 2025-07-13 lies in the week from Monday 7 July, so the previous week starts
            // Monday 30 June.
            Assert.Equal(new DateTime(2025, 6, 30), new DateTime(2025, 7, 13).GetMoM("week", ref stop));
            // 2024-03-13 is in week 11 of 2024. Week 11 of 2023 starts Monday 6 March.
            Assert.Equal(new DateTime(2023, 3, 6), new DateTime(2024, 3, 13).GetYoY("week", ref stop));
        }

        [Fact]
        public void StatWeekStartsOnThePreviousThursday()
        {
            // 2026-02-12 is a Thursday: the week from it to Wednesday 2026-02-18 is one statistical week.
            for (DateTime day = new DateTime(2026, 2, 12); day.Day <= 18; day = day.AddDays(1))
                Assert.Equal(new DateTime(2026, 2, 12), day.GetStatWeek());
            DateTime stop = DateTime.MinValue;
            // Sunday 2026-02-15 lies in the stat week from Thursday 12 February, so the previous
            // one runs 5 to 11 February.
            Assert.Equal(new DateTime(2026, 2, 5), new DateTime(2026, 2, 15).GetMoM("statweek", ref stop));
            Assert.Equal(new DateTime(2026, 2, 11), stop);
            // 27 matches counting Thursday 2025-01-02, the first stat week starting in the year,
            // as week 1: Thursday 3 July is 26 weeks later.
            Assert.Equal(27, new DateTime(2025, 7, 6).GetStatWeekOfYear());
        }

        [Fact]
        public void EnumGivesDisplayText()
        {
            Assert.Equal("绿", Color.Green.GetText());
            Assert.Equal(Color.Blue, "Blue".ToEnum<Color>());
            Assert.Equal(Color.Red, "Pink".ToEnum(Color.Red));
            // An int converts by value (1 is Green), and an undefined value such as 5 gives the
            // supplied default.
            Assert.Equal(Color.Green, 1.ToEnum<Color>());
            Assert.Equal(Color.Red, 5.ToEnum(Color.Red));
            // ToLYEnum finds the member by its display text. ToString then gives that text, or the
            // name when there is none, as Blue shows.
            Assert.Equal("Green", "绿".ToLYEnum<Color>().Name);
            Assert.Equal("Blue", "Pink".ToLYEnum(Color.Blue).ToString());
            Assert.Equal("红", 0.ToLYEnum<Color>().ToString());
            // A type argument that is not an enum throws.
            Assert.Throws<LYException>(() => LYEnum.GetAttributes<int>());
        }

        [Fact]
        public void AttributeDictionaryCachesPerType()
        {
            List<TagAttribute> attributes = new List<TagAttribute>();
            // The first call builds the list and returns false. It adds one entry per property in
            // declaration order, so index 0 is Id's tag with Name "id".
            Assert.False(LYAttributeDictionary.Get<TagAttribute>(typeof(Item), attributes));
            Assert.Equal("id", attributes[0].Name);
            Assert.Equal("Name", attributes[1].Property.Name);
            List<TagAttribute> cached = new List<TagAttribute>();
            // The second call for the same type returns true and hands back the same attribute
            // instances, not new ones.
            Assert.True(LYAttributeDictionary.Get<TagAttribute>(typeof(Item), cached));
            Assert.Same(attributes[0], cached[0]);
            // A class attribute and the member list of the same pair are kept apart.
            TagAttribute tag = null;
            LYAttributeDictionary.GetClass<TagAttribute>(typeof(Color), ref tag);
            Assert.False(LYAttributeDictionary.Get<TagAttribute>(typeof(Color), new List<TagAttribute>()));
        }

        [Fact]
        public void ExampleShowsEntryAssembly()
        {
            string example = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Example.exe");
            // Example.exe is expected beside the test binaries and run under mono. The test allows
            // it 60 seconds and then checks the assembly line it prints.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + example + "\"") { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(60000));
                Assert.Contains("Assembly: Example 1.0.0.0", output);
            }
            // The expected version has three parts, 1.0.0.
            Assert.Equal(new Version(1, 0, 0), LYAssembly.GetAssemblyVersion(typeof(LYAssembly).Assembly.Location));
            // The tests' product version carries "+commit"; a config file has none.
            Assert.Equal(new Version(1, 0, 0), LYAssembly.GetAssemblyVersion(typeof(CoreTests).Assembly.Location));
            Assert.Equal(new Version(0, 0, 0, 0), LYAssembly.GetAssemblyVersion(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile));
        }

        [Fact]
        public void CompilerEvaluatesCode()
        {
            LYCompilerParameter parameter = new LYCompilerParameter();
            parameter.ParameterTypeNames.Add("int x");
            // Each parameter type name becomes a parameter of the compiled method, so x receives 5
            // and the script returns 10.
            Assert.Equal(10, LYCompiler.Eval<int>(parameter, "return x * 2;", new object[] { 5 }));
            // A void Eval with the same parameter, in a namespace.
            parameter.ClassNamespaces = "Scripts";
            // A void script returns nothing, so it stores x in AppDomain data for the test to read
            // back.
            LYCompiler.Eval(parameter, "AppDomain.CurrentDomain.SetData(\"LYCompiler\", x);", new object[] { 7 });
            Assert.Equal(7, AppDomain.CurrentDomain.GetData("LYCompiler"));
            // A script that fails to compile surfaces as a plain Exception, since Assert.Throws
            // checks the exact type.
            Assert.Throws<Exception>(() => LYCompiler.Eval(parameter, "undefined();", new object[] { 1 }));
        }

        [Fact]
        public void HelperSerializes()
        {
            Item item = new Item { Id = 7, Name = "x" };
            // The index argument numbers the single object. With -1, a list's items are numbered
            // from 0.
            Assert.Equal("rows[2][Id]=7&rows[2][Name]=x", LYHelper.ParameterSerializer(item, "rows", 2));
            Assert.Equal("rows[0][Id]=7&rows[0][Name]=x", LYHelper.ParameterSerializer(new List<Item> { item }, "rows", -1));
            // Each value goes in CDATA. The string keeps its JSON quotes while the int has none.
            Assert.Equal("<message><Id><![CDATA[7]]></Id><Name><![CDATA[\"x\"]]></Name></message>", LYHelper.XmlSerializer(item));
            Assert.Equal("[1,2]", new[] { 1, 2 }.ToValueString());
            var data = new { Name = "a\"b", Price = 1.5m, Day = DayOfWeek.Friday, Grade = 'A', On = true };
            // By default the output is a "message": member without outer braces. The enum and char
            // values become strings, the decimal stays bare, and the embedded quote is escaped.
            Assert.Equal("\"message\":{\"Name\":\"a\\\"b\",\"Price\":1.5,\"Day\":\"Friday\",\"Grade\":\"A\",\"On\":true}", LYHelper.JsonSerializer(data));
            // Passing false leaves out the message wrapper, giving a bare array.
            Assert.Equal("[{\"Id\":7,\"Name\":\"x\"}]", LYHelper.JsonSerializer(new[] { item }, false));
            Assert.Equal("[true,false]", LYHelper.JsonSerializer(new[] { true, false }, false));
            // A dictionary is written as an array of Key/Value objects.
            Assert.Equal("[{\"Key\":\"a\",\"Value\":1}]", LYHelper.JsonSerializer(new Dictionary<string, int> { { "a", 1 } }, false));
            // A single KeyValuePair gives an empty string.
            Assert.Equal("", new KeyValuePair<string, int>("a", 1).ToValueString());
            // Under de-DE the decimal point is still a dot, so number text is culture independent.
            Culture.Run("de-DE", () => Assert.Equal("[1.5,-2]", new object[] { 1.5, (sbyte)-2 }.ToValueString()));
        }

        [Fact]
        public void DynamicObjectStoresMembers()
        {
            dynamic data = new LYDynamicObject();
            data.Name = "x";
            Assert.Equal("x", (string)data.Name);
            // Reading a member that was never set throws RuntimeBinderException rather than giving
            // null.
            Assert.Throws<RuntimeBinderException>(() => { object missing = data.Missing; });
        }

        [Fact]
        public void MatrixCalculates()
        {
            LYMatrix a = LYMatrix.Create(new double[,] { { 4, 7 }, { 2, 6 } });
            // b is parsed back from a's text, so it equals a and a - b is all zeros.
            LYMatrix b = LYMatrix.Create(a.ToString());
            Assert.Equal(new double[,] { { 8, 14 }, { 4, 12 } }, (a + b).ToArray());
            Assert.Equal(new double[,] { { 0, 0 }, { 0, 0 } }, (a - b).ToArray());
            // a * a = [[4*4+7*2, 4*7+7*6], [2*4+6*2, 2*7+6*6]] = [[30,70],[20,50]].
            Assert.Equal(new double[,] { { 30, 70 }, { 20, 50 } }, (a * b).ToArray());
            Assert.Equal(new double[,] { { 4, 2 }, { 7, 6 } }, a.Transpose().ToArray());
            Assert.Equal(new double[,] { { 6, -7 }, { -2, 4 } }, a.Adjoint().ToArray());
            // The determinant is 4*6 - 7*2 = 10, so the inverse is the adjoint times 0.1.
            Assert.Equal(new double[,] { { 6 * 0.1, -7 * 0.1 }, { -2 * 0.1, 4 * 0.1 } }, a.Inverse().ToArray());
            Assert.Equal(new double[,] { { 0.25 } }, LYMatrix.Create(new double[,] { { 4 } }).Inverse().ToArray());
            Assert.Equal(new double[,] { { 0.125 } }, LYMatrix.Create(new double[,] { { 8 } }).Inverse().ToArray());
            Assert.Equal(new double[,] { { 0.125, 0.005 } }, (LYMatrix.Create(new double[,] { { 0.25, 0.01 } }) * 0.5).ToArray());
            // The determinant is 1*4 - 2*2 = 0, so inversion throws LYException.
            Assert.Throws<LYException>(() => LYMatrix.Create(new double[,] { { 1, 2 }, { 2, 4 } }).Inverse());
        }
    }
}
