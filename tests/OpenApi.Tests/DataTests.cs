/*
 * Integration tests for the OpenApi data layer against a MariaDB server reached through the
 * MariaDb helper, plus entity tests that need no database. Person maps to ly_person, and People
 * recreates that table for each test that uses it. Staff and Team are only used in memory. The
 * tests read LYConnection's private _Connection field to check that calls leave the connection
 * closed. Tests that make tables or procedures drop them before and after their steps.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using System.Text;
using OpenApi.Data;
using OpenApi.IO;
using OpenApi.Security;
using Xunit;

namespace OpenApi.Tests
{
    /// <summary>
    /// ID is the auto-increment key and the sort field. Inserts return the new ID, and collections
    /// come back in ID order.
    /// </summary>
    [LYTableBind(Name = "ly_person", Caption = "人员")]
    public class Person : ILYDataEntity
    {
        [LYDataField(IsPrimaryKey = true, IsAutomatic = true), LYDML(IsSort = true), LYCreate(Size = 10), LYDisplay(Caption = "编号")]
        public int ID { get; set; }
        [LYDataField, LYDML, LYCreate(Size = 20), LYDisplay(Caption = "姓名")]
        public string Name { get; set; }
        [LYDataField, LYDML, LYCreate(Size = 10, Decimal = 2)]
        public decimal Salary { get; set; }
        [LYDataField, LYDML, LYCreate]
        public DateTime Birthday { get; set; }
    }

    /// <summary>Used only without a database, so its first use has none.</summary>
    public class Staff : ILYDataEntity
    {
        [LYDataField, LYDML, LYDisplay(Caption = "姓名"), LYImport(Alias = "姓名")]
        public string Name { get; set; }
        [LYDataField, LYDML, LYImport(Alias = "工资")]
        public decimal Salary { get; set; }
        /// <summary>
        /// This field is left out of alias import, yet Collection(DataTable) still fills it from a
        /// Level column, as EntitiesImportRowsByAlias checks.
        /// </summary>
        [LYDataField, LYDML, LYImport(AllowImport = false)]
        public int Level { get; set; }
    }

    /// <summary>Used only without a database: a list, a date left at its null value, and nullable values.</summary>
    public class Team : ILYDataEntity
    {
        [LYDataField]
        public List<int> Grades { get; set; }
        /// <summary>
        /// This date is left at its default, and the JSON test expects null for it.
        /// </summary>
        [LYDataField]
        public DateTime Founded { get; set; }
        [LYDataField]
        public int? Size { get; set; }
        [LYDataField]
        public DateTime? Closed { get; set; }
    }

    public class DataTests
    {
        /// <summary>
        /// Reads the private _Connection field by reflection. Renaming that field in LYConnection
        /// breaks every test that calls this.
        /// </summary>
        static ConnectionState State(ILYDB db)
        {
            FieldInfo connection = typeof(LYConnection).GetField("_Connection", BindingFlags.NonPublic | BindingFlags.Instance);
            return ((DbConnection)connection.GetValue(db.Connection)).State;
        }

        /// <summary>
        /// LYAes with LYCrypto.Key, then Base64, gives the text stored with IsEncrypt=1 in the
        /// registry and after "conn=" in a connection string.
        /// </summary>
        static string Encrypt(string text)
        {
            byte[] data = new LYAes().Encrypt(Encoding.UTF8.GetBytes(text), Encoding.UTF8.GetBytes(LYCrypto.Key));
            return Convert.ToBase64String(data);
        }

        /// <summary>
        /// Dropping and recreating the table gives each test an empty ly_person whose
        /// auto-increment starts at 1. The tests rely on IDs 1, 2 and 3.
        /// </summary>
        static LYDataEntity<Person> People(ILYDB db)
        {
            LYDataEntity<Person> people = new LYDataEntity<Person>(db);
            if (people.Exists()) people.DropTable();
            Assert.True(people.CreateTable());
            return people;
        }

        [Fact]
        public void ConnectionsOpenByNameRegistryStringAndServer()
        {
            string cipher = Encrypt(MariaDb.ConnectionString);
            // The registry key under DB holds the encrypted string, the encryption flag and the
            // provider, and LYConnection("registered") is expected to read it.
            string key = @"CurrentUser\Software\Api\OpenApi\DB\registered";
            LYRegistry.SetValue(key, "ConnectionString", cipher);
            LYRegistry.SetValue(key, "IsEncrypt", "1");
            LYRegistry.SetValue(key, "ProviderName", "MySql.Data.MySqlClient");
            // The same database is reached six ways: an app.config name, the registry, plain text,
            // encrypted text, host and port, and a socket path.
            LYConnection[] connections =
            {
                new LYConnection("mysql"),
                new LYConnection("registered"),
                new LYConnection("text", MariaDb.ConnectionString, LYProvider.MySql),
                new LYConnection("encrypted", "IsEncrypt=1;conn=" + cipher, LYProvider.MySql),
                new LYMySqlConnection(MariaDb.Get("HOST"), int.Parse(MariaDb.Get("PORT")), MariaDb.Get("DATABASE"), MariaDb.Get("USER"), MariaDb.Get("PASSWORD")),
                // A server name that is a path is MySqlConnector's Unix socket, which needs no port.
                new LYMySqlConnection(MariaDb.Get("SOCKET"), MariaDb.Get("DATABASE"), MariaDb.Get("USER"), MariaDb.Get("PASSWORD")),
            };
            foreach (LYConnection connection in connections)
            {
                // Each connection must produce an LYMySql, report the configured user and land in
                // the configured database.
                ILYDB db = connection.CreateData();
                Assert.IsType<LYMySql>(db);
                Assert.Equal(MariaDb.Get("USER"), db.DbUser);
                Assert.Equal(MariaDb.Get("DATABASE"), db.Scalar("select database()"));
            }
            // An unknown connection name throws LYDBException.
            Assert.Throws<LYDBException>(() => new LYConnection("missing"));
            // An empty name takes the application's first connection string, not machine.config's.
            Assert.Equal("oracle", new LYConnection(string.Empty).Name);
        }

        [Fact]
        public void PlainSqlReadsWritesAndLogs()
        {
            ILYDB db = MariaDb.Open();
            db.TryExecute("drop table ly_plain");
            db.Execute("create table ly_plain (ID int auto_increment primary key, NAME varchar(20))");
            LYSqlLogEventArgs log = null;
            // The handler keeps only the last event, so each check reads the most recent command.
            db.Log += (data, e) => log = e;
            // Insert returns the new auto-increment ID (1, then 2), while Execute returns the
            // affected row count.
            Assert.Equal(1, db.Insert("insert into ly_plain (NAME) values (@name)", new[] { db.CreateParameter("name", "a") }));
            Assert.Equal(2, db.Insert("insert into ly_plain (NAME) values ('b')"));
            Assert.Equal(1, db.Execute("insert into ly_plain (NAME) values ('b')"));
            Assert.True(log.Success);
            Assert.Equal(1, log.ResultCount);
            Assert.Equal("insert into ly_plain (NAME) values ('b')", log.Command);
            DbParameter none = db.CreateParameter("name", "b");
            none.Value = null;
            db.Execute("update ly_plain set NAME=@name where ID<0", new[] { none });
            // A null parameter value is written as an empty value attribute, and < in the command
            // is escaped as &lt;.
            Assert.Contains("<command>update ly_plain set NAME=@name where ID&lt;0</command><parameters><parameter name=\"name\" value=\"\" />", log.ToXml());
            Assert.Equal("<parameters><parameter name=\"name\" value=\"\" /></parameters>", log.CreateParametersXml());
            // TryExecute returns false for failing SQL instead of throwing, and the log marks the
            // failure.
            Assert.False(db.TryExecute("insert into ly_missing values (1)"));
            Assert.False(log.Success);

            // The rows are a, b, b, so Distinct gives a and b, and the reader ordered by ID desc
            // starts with b.
            Assert.Equal(3, db.Read("select * from ly_plain").Rows.Count);
            DataSet ds = new DataSet();
            Assert.True(db.Read("select NAME from ly_plain where ID=@id", new[] { db.CreateParameter("id", 1) }, ds));
            Assert.Equal("a", ds.Tables[0].Rows[0]["NAME"]);
            using (LYDataReader reader = db.CreateReader("select NAME from ly_plain order by ID desc"))
            {
                Assert.True(reader.Read());
                Assert.Equal("b", reader.ReadField<string>("NAME"));
            }
            Assert.Equal(3, db.Scalar<int>("select count(*) from ly_plain"));
            Assert.True(db.Exists("select * from ly_plain where NAME='b'"));
            Assert.False(db.Exists("select * from ly_plain where NAME='c'"));
            Assert.Equal(new[] { "a", "b" }, db.Distinct("ly_plain", "NAME").Rows.Cast<DataRow>().Select(r => (string)r[0]));
            Assert.Equal(3, db.Scalar<int?>("select count(*) from ly_plain"));
            // A parameter created with a null value writes SQL NULL, so one row then matches "is
            // null".
            Assert.Equal(1, db.Execute("update ly_plain set NAME=@name where ID=3", new[] { db.CreateParameter("name", null) }));
            Assert.Equal(1, db.Scalar<int>("select count(*) from ly_plain where NAME is null"));

            db.TryExecute("drop procedure ly_double");
            db.Execute("create procedure ly_double(in x int, out y int) set y = x * 2");
            DbParameter output = db.CreateParameter("y", DbType.Int32, 0);
            output.Direction = ParameterDirection.Output;
            // The output parameter comes back in the returned collection: 21 * 2 = 42.
            DbParameterCollection result = db.ExecuteProc("ly_double", new[] { db.CreateParameter("x", 21), output });
            Assert.Equal(42, Convert.ToInt32(result["y"].Value));
            Assert.ThrowsAny<Exception>(() => db.ExecuteProc("ly_missing", null));
            // The connection is closed even after the failed procedure call.
            Assert.Equal(ConnectionState.Closed, State(db));
            db.Execute("drop procedure ly_double");
            db.DropTable("ly_plain");
        }

        [Fact]
        public void TransactionsCommitAndSaveChangesRollsBackOnFailure()
        {
            ILYDB db = MariaDb.Open();
            LYDataEntity<Person> people = People(db);
            db.BeginTransaction();
            db.Execute("insert into ly_person (NAME) values ('a')");
            // The count inside the open transaction sees the uncommitted row.
            Assert.Equal(1, db.Scalar<int>("select count(*) from ly_person"));
            // Ending the transaction commits it: the row is later updated from a to c. The
            // transaction flag clears and the connection closes.
            db.EndTransaction();
            Assert.False(db.TranscationRunning);
            Assert.Equal(ConnectionState.Closed, State(db));

            LYDBContext context = new LYDBContext(db);
            context.CreateEntity(new Person { Name = "b" }).Insert();
            context.CreateEntity<Person>().Execute("update {table} set NAME='c' where NAME='a'");
            // Insert and Execute on context entities only queue commands until SaveChanges.
            // {table} is replaced by ly_person.
            Assert.Equal(2, context.Commands.Count);
            context.SaveChanges();
            Assert.Equal(new[] { "b", "c" }, people.Collection().Select(p => p.Name).OrderBy(n => n));

            context.CreateEntity(new Person { Name = "d" }).Insert();
            context.CreateEntity<Person>().Execute("insert into ly_missing values (1)");
            // One failing command makes SaveChanges throw, and the queued insert of d is rolled
            // back, so the count stays 2.
            Assert.Throws<LYDBException>(() => context.SaveChanges());
            Assert.Equal(2, db.Scalar<int>("select count(*) from ly_person"));
            people.DropTable();
        }

        [Fact]
        public void SchemaTablesColumnsIndexRenameTruncateDrop()
        {
            ILYDB db = MariaDb.Open();
            db.TryExecute("drop table ly_schema");
            db.TryExecute("drop table ly_schema_renamed");
            Assert.True(db.CreateTable("ly_schema", new List<LYDBFieldBase>
            {
                new LYMySqlField("id", typeof(int), 10) { IsAutomatic = true },
                new LYMySqlField("name", typeof(string), 20, false),
                new LYMySqlField("price", typeof(decimal), 8, 2, true),
            }));
            Assert.Contains("ly_schema", db.GetTables());
            Assert.True(db.TableExists("ly_schema"));
            DataTable columns = db.GetTableColumns("ly_schema");
            // Column names are compared upper-cased, since the server may report them in another
            // case.
            Assert.Equal(new[] { "ID", "NAME", "PRICE" }, columns.Rows.Cast<DataRow>().Select(r => ((string)r["COLUMN_NAME"]).ToUpper()));
            Assert.Equal(1, db.Insert("insert into ly_schema (NAME, PRICE) values ('a', 1.25)"));
            Assert.Equal(1.25m, db.Scalar<decimal>("select PRICE from ly_schema"));

            db.CreateIndex("ly_schema", "NAME,PRICE,ID");
            // The index name is expected to be idx_ followed by LYCrypto.MD5.Encrypt of the table
            // and columns joined by underscores in the given order.
            string index = "idx_" + LYCrypto.MD5.Encrypt("ly_schema_NAME_PRICE_ID", 64);
            Assert.Contains(index, db.Read("show index from ly_schema").Rows.Cast<DataRow>().Select(r => (string)r["Key_name"]));

            db.Rename("ly_schema", "ly_schema_renamed");
            Assert.False(db.TableExists("ly_schema"));
            Assert.True(db.Truncate("ly_schema_renamed"));
            Assert.Equal(0, db.Scalar<int>("select count(*) from ly_schema_renamed"));
            Assert.True(db.DropTable("ly_schema_renamed"));
            Assert.False(db.TableExists("ly_schema_renamed"));
            // GetDate reads the server clock, which must be within five minutes of the local one.
            Assert.True(Math.Abs((db.GetDate() - DateTime.Now).TotalMinutes) < 5);
        }

        [Fact]
        public void EntitiesInsertReadUpdateMergeDelete()
        {
            ILYDB db = MariaDb.Open();
            LYDataEntity<Person> people = People(db);
            Assert.True(people.Exists());
            DateTime birthday = new DateTime(1990, 5, 6, 7, 8, 9);
            int id = people.Insert(new Person { Name = "Li", Salary = 12.5m, Birthday = birthday });
            // Inserts return the new ID: 1, then 2.
            Assert.Equal(1, id);
            Assert.Equal(2, people.Insert(new Person { Name = "Wang", Salary = 3m, Birthday = birthday }));

            Person li = new Person { ID = id };
            // Read fills the entity by its primary key ID.
            Assert.True(people.Read(li));
            Assert.Equal("Li", li.Name);
            Assert.Equal(12.5m, li.Salary);
            Assert.Equal(birthday, li.Birthday);
            // DateTimeToString builds the date literal under en-US, and the row reads back one day
            // later.
            Culture.Run("en-US", () => db.Execute(string.Format("update ly_person set BIRTHDAY={0} where ID=2", db.DateTimeToString(birthday.AddDays(1)))));
            Assert.Equal(birthday.AddDays(1), db.Scalar<DateTime>("select BIRTHDAY from ly_person where ID=2"));

            li.Salary = 20m;
            Assert.Equal(1, people.Update(li));
            li.Name = "Lee";
            // Naming a field updates only that column. The later read shows both Salary 20 and the
            // new name kept.
            Assert.Equal(1, people.Update(li, "Name"));
            Person check = new Person { ID = id };
            people.Read(check);
            Assert.Equal("Lee", check.Name);
            Assert.Equal(20m, check.Salary);

            li.Name = "Merged";
            // Merge updates a row with an existing ID. For ID 99, which is absent, it inserts a
            // row and returns the automatic ID 3, not 99.
            Assert.Equal(1, people.Merge(li));
            Assert.Equal(3, people.Merge(new Person { ID = 99, Name = "New", Birthday = birthday }));
            Assert.Equal(new[] { "Merged", "Wang", "New" }, people.Collection().Select(p => p.Name));

            // Execute fills in {field}, {table} and {sort}, so the copy gets all three rows.
            people.Execute("create table ly_copy as select {field} from {table} order by {sort}");
            Assert.Equal(3, db.Scalar<int>("select count(*) from ly_copy"));
            db.DropTable("ly_copy");

            Assert.Equal(1, people.Delete(li));
            // Delete works both by entity and by key value.
            Assert.Equal(1, people.Delete(2));
            Assert.Equal(new[] { "New" }, people.Collection("select {field} from {table} order by {sort}").Select(p => p.Name));
            Assert.True(people.Truncate());
            Assert.Empty(people.Collection());
            Assert.True(people.DropTable());
            Assert.False(people.Exists());
        }

        [Fact]
        public void PagesReadWithQueryWhereAndSort()
        {
            ILYDB db = MariaDb.Open();
            LYDataEntity<Person> people = People(db);
            foreach (string name in new[] { "P1", "P2", "P3", "P4", "Q5" })
            {
                people.Insert(new Person { Name = name, Birthday = DateTime.Today });
            }
            LYDataPage page = people.CreatePage();
            page.QueryWhere = "NAME like @name";
            page.QueryWhereParameters = new[] { db.CreateParameter("name", "P%") };
            page.Sort = "ID desc";
            // The filter keeps P1 to P4. In ID-descending order these are P4, P3, P2, P1, so page
            // 2 of size 2 is P2, P1.
            Assert.Equal(new[] { "P2", "P1" }, page.ReadPage<Person>(2, 2).Select(p => p.Name));
            Assert.Equal(4, page.RecordCount);
            // 4 records at 2 per page give 2 pages.
            Assert.Equal(2, page.TotalPage);
            // Distinct keeps the where filter, so Q5 is left out.
            Assert.Equal(new[] { "P1", "P2", "P3", "P4" }, page.Distinct("NAME"));
            // All rows share today's birthday, so B ranks by NAME descending: Q5=1 … P1=5. Sorted
            // by NAME, the first row is P1 with B=5.
            LYDataPage ranks = new LYDataPage(db, "select NAME, row_number() over (partition by BIRTHDAY order by ID) A, "
                + "row_number() over (partition by BIRTHDAY order by NAME desc) B from ly_person");
            ranks.Sort = "NAME";
            using (LYDataReader reader = ranks.OpenRead())
            {
                Assert.True(reader.Read());
                Assert.Equal(5, reader.ReadField<int>("B"));
            }
            people.DropTable();
        }

        [Fact]
        public void EntitiesMakeViewsJsonXmlAndText()
        {
            LYDataEntity<Staff> staff = new LYDataEntity<Staff>();
            staff.Entity.Name = "Li";
            staff.Entity.Salary = 12.5m;
            staff.Entity.Level = 3;
            DataView view = staff.CreateView(new List<Staff> { staff.Entity });
            Assert.Equal("Li", view[0]["Name"]);
            Assert.Contains("\"Name\":\"Li\"", staff.JsonSerializer());
            Assert.Contains("Li", staff.XmlSerializer());
            // ToString gives query-string pairs in property order.
            Assert.Equal("Name=Li&Salary=12.5&Level=3", staff.ToString());
            staff.Entity.Name = "Ann \"A\" Lee";
            // Quotes in a value are escaped in JSON, and & becomes &amp; in the XML attribute.
            Assert.Contains("\"Name\":\"Ann \\\"A\\\" Lee\"", staff.JsonSerializer());
            staff.Entity.Name = "Bo & Co";
            Assert.Contains("value=\"Bo &amp; Co\"", staff.XmlSerializer());
            // Only Name has LYDisplay, so it is DisplayFields[0]. Its JSON carries the caption and
            // the type name.
            string json = staff.AttributeField.DisplayFields[0].CreateJson();
            Assert.Contains("\"caption\":\"姓名\"", json);
            Assert.Contains("\"dataType\":\"String\"", json);
            LYDataEntity<Team> team = new LYDataEntity<Team>();
            team.Entity.Grades = new List<int> { 1, 2 };
            team.Entity.Size = 5;
            team.Entity.Closed = new DateTime(2020, 1, 2);
            // The list is written as the quoted string "[1,2]", the default date as null and the
            // nullable int as a bare number.
            Assert.Contains("\"Grades\":\"[1,2]\",\"Founded\":null,\"Size\":5,\"Closed\":\"", team.JsonSerializer());
        }

        [Fact]
        public void EntitiesImportRowsByAlias()
        {
            DataTable table = new DataTable();
            table.Columns.Add("姓名");
            table.Columns.Add("工资");
            table.Rows.Add("Li", "12.5");
            // Columns are matched by their LYImport aliases, and the text "12.5" is converted to
            // decimal.
            Staff imported = new LYDataEntity<Staff>().Import(table.Rows[0]);
            Assert.Equal("Li", imported.Name);
            Assert.Equal(12.5m, imported.Salary);

            DataTable rows = new DataTable();
            rows.Columns.Add("Name");
            rows.Columns.Add("Salary", typeof(decimal));
            rows.Columns.Add("Level", typeof(int));
            rows.Rows.Add("Wang", 3m, 2);
            Staff read = new LYDataEntity<Staff>().Collection(rows).Single();
            Assert.Equal("Wang", read.Name);
            Assert.Equal(2, read.Level);
        }
    }
}
