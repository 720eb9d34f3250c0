/*
 * Runs the data layer's SQL Server, Sybase, Access and Excel database classes against the
 * SqliteEngine invariant, each on a fresh SQLite file. _Open keeps the requested provider's
 * database type and class name but swaps in that engine, so CreateData still yields the concrete
 * class under test. Each test checks that class, captures the CREATE statement through
 * _LogFirstCommand, and then drives raw SQL, attribute-mapped entities, paging and date
 * conversion. SQL Server and Sybase share _EntityJobs. It needs an empty database, since it first
 * asserts that PERSON is absent.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using OpenApi.Data;
using Xunit;

namespace OpenApi.Tests
{
    /// <summary>
    /// Maps to PERSON. ID is the automatic primary key, which the tests expect Insert to return.
    /// The paging checks rely on ID being the sort order.
    /// </summary>
    [LYTableBind(Name = "PERSON")]
    public class SqlPerson : ILYDataEntity
    {
        [LYDataField(IsPrimaryKey = true, IsAutomatic = true)]
        [LYDML(IsSort = true)]
        public int ID { get; set; }
        [LYDataField]
        public string Name { get; set; }
        [LYDataField]
        public decimal Score { get; set; }
        [LYDataField]
        public DateTime Born { get; set; }
    }

    /// <summary>
    /// Maps to GOODS. The Price and Weight columns that the Access test creates are not mapped, so
    /// entity inserts leave them unset.
    /// </summary>
    [LYTableBind(Name = "GOODS")]
    public class AccessGoods : ILYDataEntity
    {
        [LYDataField(IsPrimaryKey = true, IsAutomatic = true)]
        [LYDML(IsSort = true)]
        public int ID { get; set; }
        [LYDataField]
        public string Name { get; set; }
        [LYDataField]
        public DateTime Sold { get; set; }
    }

    /// <summary>
    /// The table name is bracketed because the sheet name ends in $. SheetName feeds the Read query
    /// in the Excel test. Only Name and Age carry LYImport, and the test expects Import to leave
    /// Weight at 0.
    /// </summary>
    [LYTableBind(Name = "[Staff$]")]
    [LYExcel(SheetName = "Staff$")]
    public class ExcelStaff : ILYDataEntity
    {
        [LYDataField, LYImport]
        public string Name { get; set; }
        [LYDataField, LYImport]
        public int Age { get; set; }
        [LYDataField]
        public float Weight { get; set; }
    }

    /// <summary>
    /// SQL Server, Access, Excel and Sybase through their database classes, on the SQLite stand-in
    /// of stubs/SqliteEngine (registered in app.config under its own invariant).
    /// </summary>
    public class SqliteDataTests
    {
        const string Engine = "SqliteEngine";

        /// <summary>
        /// Each call gets its own file, named by a GUID in "N" form (32 hex digits, no hyphens), so
        /// tests never share tables. The file lands in TEST_TMP when it is set, otherwise in the
        /// temp folder.
        /// </summary>
        static ILYDB _Open(LYProvider provider, string connectionString)
        {
            string folder = Environment.GetEnvironmentVariable("TEST_TMP") ?? Path.GetTempPath();
            string file = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".db");
            LYProvider standIn = new LYProvider(provider.DatabaseType, Engine, provider.ClassName);
            return new LYConnection(provider.DatabaseType, "Data Source=" + file + ";" + connectionString, standIn).CreateData();
        }

        /// <summary>
        /// Returns the first SQL command logged while the action runs, or null if it logs none.
        /// With CreateTable, that first command is the DDL.
        /// </summary>
        static string _LogFirstCommand(ILYDB db, Action action)
        {
            string command = null;
            // The ?? keeps the first command, so later logged statements do not overwrite it.
            LYSqlLogEventHandler log = (data, e) => command = command ?? e.Command;
            db.Log += log;
            action();
            db.Log -= log;
            return command;
        }

        /// <summary>
        /// The Transact-SQL jobs that SQL Server and Sybase share.
        /// </summary>
        static void _EntityJobs(ILYDB db)
        {
            // Precision 6 and scale 2 on Score must come out as Decimal(6,2) in the DDL.
            List<LYDBFieldBase> fields = new List<LYDBFieldBase> {
                new LYSqlServerField("ID", typeof(int)) { IsAutomatic = true },
                new LYSqlServerField("Name", typeof(string), 20),
                new LYSqlServerField("Score", typeof(decimal), 6, 2, true),
                new LYSqlServerField("Born", typeof(DateTime)) };
            // Precondition: the database is empty.
            Assert.False(db.TableExists("PERSON"));
            string ddl = _LogFirstCommand(db, () => Assert.True(db.CreateTable("PERSON", fields)));
            Assert.Contains("Score Decimal(6,2)", ddl);
            Assert.True(db.TableExists("PERSON"));
            Assert.Equal(new List<string> { "PERSON" }, db.GetTables());
            Assert.Equal(4, db.GetTableColumns("PERSON").Rows.Count);

            LYDataEntity<SqlPerson> entity = new LYDataEntity<SqlPerson>(db);
            DateTime born = new DateTime(2001, 2, 3, 4, 5, 6);
            // Inserts are expected to return IDs 1, 2 and 3 in order. For i = 2 the row gets Score
            // 2.25 and Born plus two days, which the Read below checks.
            for (int i = 1; i <= 3; i++)
            {
                Assert.Equal(i, entity.Insert(new SqlPerson { Name = "P" + i, Score = i + 0.25m, Born = born.AddDays(i) }));
            }
            // Only the key is set; Read fills the remaining properties from the row with ID 2.
            SqlPerson person = new SqlPerson { ID = 2 };
            Assert.True(entity.Read(person));
            Assert.Equal("P2", person.Name);
            Assert.Equal(2.25m, person.Score);
            Assert.Equal(born.AddDays(2), person.Born);
            person.Name = "Q2";
            Assert.Equal(1, entity.Update(person));
            // After this delete, rows 2 ("Q2") and 3 ("P3") remain.
            Assert.Equal(1, entity.Delete(new SqlPerson { ID = 1 }));

            LYDataPage page = entity.CreatePage();
            // With a page size of 1 in ID order, page 2 is row 3 ("P3"). RecordCount counts both
            // remaining rows, not just the page.
            List<SqlPerson> second = page.ReadPage<SqlPerson>(2, 1);
            Assert.Equal(2, page.RecordCount);
            Assert.Equal("P3", second[0].Name);
            Assert.Equal("Q2", page.ReadPage<SqlPerson>(1, 1)[0].Name);

            // Given a column name, DateTimeToString yields an SQL expression that formats the
            // column with milliseconds. Row 2 holds 2001-02-03 plus two days.
            Assert.Equal("2001-02-05 04:05:06.000", db.Scalar(string.Format("select {0} from PERSON where ID=2", db.DateTimeToString("Born"))));
            // The literal is built under en-US, and the next line checks that it reads back as the
            // same DateTime.
            Culture.Run("en-US", () => db.Execute(string.Format("update PERSON set Born={0} where ID=3", db.DateTimeToString(born))));
            Assert.Equal(born, db.Scalar<DateTime>("select Born from PERSON where ID=3"));
            // The server date must lie within one minute of the local clock.
            Assert.InRange(db.GetDate(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            Assert.True(db.Truncate("PERSON"));
        }

        [Fact]
        public void SqlServerRunsEntitiesSchemaAndDates()
        {
            // The builder writes host and port as "host,port", and DbUser comes from the uid part.
            LYConnection built = new LYSqlServerConnection("db.example", 1500, "shop", "sa", "pw");
            Assert.Equal("Server=db.example,1500;database=shop;uid=sa;pwd=pw;", built.ConnectionString);
            Assert.Equal("sa", built.CreateData().DbUser);

            ILYDB db = _Open(LYProvider.SqlServer, "uid=dbo;");
            Assert.IsType<LYSqlServer>(db);
            _EntityJobs(db);
        }

        [Fact]
        public void SybaseComesFromBothProvidersAndRunsTheEntityJobs()
        {
            // Both the Sybase15 and Sybase providers resolve to LYSybase, and Clone keeps that
            // class.
            Assert.IsType<LYSybase>(_Open(LYProvider.Sybase15, "User id=dbo;"));
            ILYDB db = _Open(LYProvider.Sybase, "User id=dbo;");
            Assert.IsType<LYSybase>(db);
            Assert.IsType<LYSybase>(db.Clone());
            _EntityJobs(db);
            // The entity finds its field class through the database class under LYDBBase.
            Assert.True(db.DropTable("PERSON"));
            // Rebuilds PERSON from SqlPerson's attributes alone, without a hand-built field list.
            Assert.True(new LYDataEntity<SqlPerson>(db).CreateTable());
        }

        [Fact]
        public void AccessCreatesInsertsTruncatesAndPages()
        {
            ILYDB db = _Open(LYProvider.Access, "Provider=Microsoft.Jet.OLEDB.4.0;User ID=admin;");
            // float maps to Real, and decimal with 8 and 2 maps to Decimal(8,2), as asserted
            // below.
            List<LYDBFieldBase> fields = new List<LYDBFieldBase> {
                new LYAccessField("ID", typeof(int)) { IsAutomatic = true },
                new LYAccessField("Name", typeof(string), 20),
                new LYAccessField("Price", typeof(decimal), 8, 2, true),
                new LYAccessField("Weight", typeof(float)),
                new LYAccessField("Sold", typeof(DateTime)) };
            string ddl = _LogFirstCommand(db, () => Assert.True(db.CreateTable("GOODS", fields)));
            Assert.Contains("Price Decimal(8,2)", ddl);
            Assert.Contains("Weight Real", ddl);
            Assert.Equal(new List<string> { "GOODS" }, db.GetTables());

            DateTime sold = new DateTime(2020, 5, 6, 7, 8, 9);
            // The raw Insert returns the new automatic ID, 1. Price and Weight are left out.
            Assert.Equal(1, db.Insert(string.Format("insert into GOODS (Name, Sold) values ('a', {0})", db.DateTimeToString(sold))));
            Assert.Equal(sold, db.Scalar<DateTime>("select Sold from GOODS where ID=1"));
            // en-GB orders day and month differently from en-US, yet the update must still store
            // exactly one day later.
            Culture.Run("en-GB", () => db.Execute(string.Format("update GOODS set Sold={0} where ID=1", db.DateTimeToString(sold.AddDays(1)))));
            Assert.Equal(sold.AddDays(1), db.Scalar<DateTime>("select Sold from GOODS where ID=1"));
            LYDataEntity<AccessGoods> entity = new LYDataEntity<AccessGoods>(db);
            // Entity inserts continue the sequence, giving IDs 2 and 3.
            Assert.Equal(2, entity.Insert(new AccessGoods { Name = "b", Sold = sold }));
            Assert.Equal(3, entity.Insert(new AccessGoods { Name = "c", Sold = sold }));
            LYDataPage page = entity.CreatePage();
            // The filter leaves "b" (ID 2) and "c" (ID 3). Sorted ID desc they read c, b, so page
            // 2 of size 1 is "b".
            page.QueryWhere = "Name<>'a'";
            page.Sort = "ID desc";
            Assert.Equal("b", page.ReadPage<AccessGoods>(2, 1)[0].Name);

            // After Truncate the automatic ID restarts, so the next insert returns 1.
            Assert.True(db.Truncate("GOODS"));
            Assert.Equal(1, entity.Insert(new AccessGoods { Name = "d", Sold = sold }));
            Assert.InRange(db.GetDate(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Theory]
        [InlineData("OpenApi.Data.LYExcel")]
        [InlineData("OpenApi.Data.LYExcel2007")]
        public void ExcelSheetsTakeRowsWithoutParametersAndImportThem(string className)
        {
            // The provider is chosen by the class name's suffix, and the test then checks that the
            // same class comes back from CreateData and Clone.
            LYProvider excel = className.EndsWith("2007") ? LYProvider.Excel2007 : LYProvider.Excel;
            ILYDB db = _Open(excel, "Provider=Microsoft.ACE.OLEDB.12.0;Extended Properties=\"Excel 8.0;HDR=Yes\";");
            Assert.Equal(className, db.GetType().FullName);
            Assert.Equal(className, db.Clone().GetType().FullName);
            // Without parameter support, entity inserts must put values into the SQL text.
            Assert.False(db.SupportParameter);

            List<LYDBFieldBase> fields = new List<LYDBFieldBase> {
                new LYExcelField("Name", typeof(string)),
                new LYExcelField("Age", typeof(int)),
                new LYExcelField("Weight", typeof(float)) };
            // float maps to Number for Excel.
            string ddl = _LogFirstCommand(db, () => Assert.True(db.CreateTable("[Staff$]", fields)));
            Assert.Contains("Weight Number", ddl);
            // GetTables lists the sheet name without the brackets used in SQL.
            Assert.Equal(new List<string> { "Staff$" }, db.GetTables());

            LYDataEntity<ExcelStaff> entity = new LYDataEntity<ExcelStaff>(db);
            // Sheets have no automatic key, so both entity and raw inserts return -1 instead of an
            // ID.
            Assert.Equal(-1, entity.Insert(new ExcelStaff { Name = "Ann", Age = 30, Weight = 55.5f }));
            Assert.Equal(-1, db.Insert("insert into [Staff$] (Name, Age, Weight) values ('Bob', 40, 70)"));

            // Sorted by Name, the rows read Ann, Bob, so Rows[1] is Bob.
            DataTable sheet = db.Read(string.Format("select * from [{0}] order by Name", entity.AttributeField.Excel.SheetName));
            ExcelStaff imported = entity.Import(sheet.Rows[1]);
            Assert.Equal("Bob", imported.Name);
            Assert.Equal(40, imported.Age);
            // Weight has no LYImport, so Import leaves it at its default even though the row holds
            // 70.
            Assert.Equal(0f, imported.Weight);
            List<ExcelStaff> staff = entity.Collection(sheet);
            Assert.Equal(2, staff.Count);
            // Collection, unlike Import, fills Weight: staff[0] is Ann, at 55.5.
            Assert.Equal(55.5f, staff[0].Weight);
            // Ordered by Age desc the rows read Bob (40), Ann (30), so Rows[1] is Ann, whose
            // Weight comes back as the double 55.5.
            Assert.Equal(55.5, db.Read("select Weight from [Staff$] order by Age desc").Rows[1][0]);
            Assert.InRange(db.GetDate(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }
    }
}
