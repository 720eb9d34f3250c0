/*
 * Exercises the Oracle layer LYOracle against a database reached by the TNS alias OPENAPI or by
 * host, port and SID, with MariaDB behind it, so some results are checked through
 * information_schema. OraUser and OraLoad map rows by attributes: OraUser for the entity, paging
 * and context calls, OraLoad for SQL*Loader control files built from objects. Each test opens its
 * own connection with _Open and works on table names no other test uses. The SQL*Loader test goes
 * through Sqlldr.exe with a user/password@OPENAPI login. The TNS test changes process-wide
 * settings and restores them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using OpenApi.Data;
using OpenApi.IO;
using Xunit;

namespace OpenApi.Tests
{
    [LYTableBind(Name = "T_ORA_USER")]
    public class OraUser : ILYDataEntity
    {
        /// <summary>
        /// On Insert, ID is taken from SEQ_ORA_USER.nextval, so three inserts into a fresh sequence
        /// return 1, 2 and 3.
        /// </summary>
        [LYDataField(IsPrimaryKey = true), LYDML(Sequence = "SEQ_ORA_USER.nextval", IsSort = true), LYCreate(Size = 10)]
        public int ID { get; set; }

        [LYDataField, LYDML, LYCreate(Size = 20)]
        public string Name { get; set; }

        [LYDataField(IsParameter = false), LYDML, LYCreate]
        public DateTime Born { get; set; }
    }

    /// <summary>
    /// Has only LYDataField, so it is never created through the entity. SqlLoader builds its table
    /// with LYOracleTable, and control files made from it with an empty table name load into the
    /// LYTableBind name.
    /// </summary>
    [LYTableBind(Name = "T_ORA_LOAD")]
    public class OraLoad : ILYDataEntity
    {
        [LYDataField]
        public int ID { get; set; }

        [LYDataField]
        public string Name { get; set; }

        [LYDataField]
        public DateTime Born { get; set; }
    }

    /// <summary>
    /// Oracle on the stand-in for ODP.NET over MariaDB (tests/services/oracle.sh: TNS alias OPENAPI, Sqlldr.exe).
    /// One class, so the tests that set TNS_ADMIN and ORACLE_HOME run one after another.
    /// </summary>
    public class OracleTests
    {
        static string _Env(string name)
        {
            // Only the SID has its own variable. Host, port, user and password are shared with the
            // MariaDB connection through MariaDb.Get.
            return name == "SID" ? Environment.GetEnvironmentVariable("OPENAPI_ORACLE_SID") : MariaDb.Get(name);
        }

        static LYOracle _Open()
        {
            return (LYOracle)new LYOracleConnection(_Env("HOST"), int.Parse(_Env("PORT")), _Env("SID"), _Env("USER"), _Env("PASSWORD")).CreateData();
        }

        [Fact]
        public void Connect()
        {
            // Four routes to the same database: the TNS alias, host with port and SID, a host
            // list, and the "oracle" connection string in app.config. Each must yield an LYOracle.
            List<LYConnection> connections = new List<LYConnection>
            {
                new LYOracleConnection("OPENAPI", _Env("USER"), _Env("PASSWORD")),
                new LYOracleConnection(_Env("HOST"), int.Parse(_Env("PORT")), _Env("SID"), _Env("USER"), _Env("PASSWORD")),
                new LYOracleConnection(new List<LYOracleHost> { new LYOracleHost(_Env("HOST"), int.Parse(_Env("PORT"))) }, _Env("SID"), _Env("USER"), _Env("PASSWORD")),
                new LYConnection("oracle"),
            };
            foreach (LYConnection connection in connections)
            {
                ILYDB db = connection.CreateData();
                Assert.IsType<LYOracle>(db);
                Assert.Equal(1, db.Scalar<int>("select 1 from dual"));
            }
        }

        [Fact]
        public void EntityAndSql()
        {
            LYOracle db = _Open();
            LYDataEntity<OraUser> users = new LYDataEntity<OraUser>(db);
            // Both must succeed: the table for the entity and the sequence its ID draws from.
            Assert.True(users.CreateTable() && users.CreateSequence());
            // The name is queried in lower case here, while GetTables lists it in upper case.
            Assert.True(db.TableExists("t_ora_user"));
            Assert.Contains("T_ORA_USER", db.GetTables());
            Assert.Equal(new List<string> { "ID", "NAME", "BORN" }, db.GetTableColumns("t_ora_user").ToList<string>("COLUMN_NAME"));
            Assert.Contains(_Env("USER").ToUpper(), db.GetAllUser());

            DateTime born = new DateTime(2001, 2, 3, 4, 5, 6);
            Culture.Run("en-US", () =>
            {
                Assert.Equal(new List<int> { 1, 2, 3 }, new List<string> { "a", "b", "c" }.ConvertAll(name =>
                    new LYDataEntity<OraUser>(db, new OraUser { Name = name, Born = born }).Insert()));
            });
            LYDBContext context = new LYDBContext(db);
            // Both statements take effect by SaveChanges, in order: NAME becomes 'x', then
            // 'x'||'y'. {table} is replaced by the entity's bound table name.
            context.CreateEntity<OraUser>().Execute("update {table} set NAME='x' where ID=3");
            context.CreateEntity<OraUser>().Execute("update {table} set NAME=NAME||'y' where ID=3");
            context.SaveChanges();
            Assert.Equal("xy", db.Scalar<string>("select NAME from T_ORA_USER where ID=3"));
            // Read fills the object from the row matching its primary key, here ID 2, which the
            // second insert gave the name "b".
            OraUser user = new OraUser { ID = 2 };
            LYDataEntity<OraUser> entity = new LYDataEntity<OraUser>(db, user);
            Assert.True(entity.Read());
            Assert.Equal("b", user.Name);
            Assert.Equal(born, user.Born);
            user.Name = "bee";
            // Update("Name") writes that column and reports one affected row. A fresh Read then
            // confirms the stored value.
            Assert.Equal(1, entity.Update("Name"));
            Assert.True(new LYDataEntity<OraUser>(db, user = new OraUser { ID = 2 }).Read());
            Assert.Equal("bee", user.Name);

            LYDataPage page = users.CreatePage();
            page.Sort = "ID desc";
            // Over IDs 3, 2 and 1 sorted descending, page 2 with two rows per page holds only ID
            // 1. RecordCount still counts all three rows.
            Assert.Equal(new List<int> { 1 }, page.ReadPage<OraUser>(2, 2).ConvertAll(u => u.ID));
            Assert.Equal(3, page.RecordCount);
            // The where text is passed as written, so Oracle's rownum can be used. Only ID 2, now
            // "bee", starts with b.
            page.QueryWhere = "NAME like 'b%' and rownum < 5";
            Assert.Equal(new List<int> { 2 }, page.ReadPage<OraUser>(1, 2).ConvertAll(u => u.ID));
            // Three inserts used values 1 to 3, so the next value is 4.
            Assert.Equal(4, db.GetNextSequence("SEQ_ORA_USER"));
            // GetDate reads the server clock, which is accepted within five minutes of the local
            // time.
            Assert.True((db.GetDate() - DateTime.Now).Duration() < TimeSpan.FromMinutes(5));

            Assert.True(db.CreateTable("T_ORA_PLAIN", new List<LYDBFieldBase> { new LYOracleField("ID", typeof(long), 12, 2, false),
                new LYOracleField("NOTE", typeof(string), 5000) { Comment = "free text" }, new LYOracleField("PIC", typeof(byte[])), new LYOracleField("OK", typeof(bool)) }));
            // The column comment is checked in MariaDB's information_schema, where it is stored.
            Assert.Equal("free text", db.Scalar("select column_comment from information_schema.columns where table_schema = database() and table_name = 't_ora_plain' and column_name = 'NOTE'"));
            db.Rename("T_ORA_PLAIN", "T_ORA_RENAMED");
            Assert.True(db.TableExists("T_ORA_RENAMED") && !db.TableExists("T_ORA_PLAIN"));
            // Truncate removes every row but keeps the table, which DropTable removes afterwards.
            Assert.True(users.Truncate());
            Assert.Equal(0, db.Scalar<int>("select count(*) from T_ORA_USER"));
            Assert.True(db.DropTable("T_ORA_RENAMED") && users.DropTable());
            Assert.DoesNotContain("T_ORA_USER", db.GetTables());
        }

        [Fact]
        public void TableAndPartitionDDL()
        {
            LYOracleTable table = new LYOracleTable("T_ORA_PART");
            table.Fields.Add(new LYOracleField("ID", typeof(int), 10, false) { Comment = "the key's comment" });
            table.Fields.Add(new LYOracleField("Code", typeof(int), 5));
            table.Partition = new LYOraclePartition("id");
            table.Partition.PartitionValues.Add(new LYOraclePartitionValue("low", "10"));
            table.Partition.PartitionValues.Add(new LYOraclePartitionValue("high", "MAXVALUE"));
            // Field names are upper-cased and quoted, and int fields become Number(size). Each
            // range partition is named from the partition column and its bound, so "id" and 10
            // give "id_10". The first argument, "low" or "high", does not appear in the DDL.
            Assert.Equal("CREATE TABLE T_ORA_PART (\"ID\" Number(10) not null,\"CODE\" Number(5)) PARTITION BY RANGE (\"ID\")"
                + "( PARTITION \"id_10\" VALUES LESS THAN (10), PARTITION \"id_MAXVALUE\" VALUES LESS THAN (MAXVALUE))", table.CreateDDL());
            // The single quote inside the comment is doubled for SQL.
            Assert.Equal(" Comment on Column \"T_ORA_PART\".\"ID\" is 'the key''s comment';", table.CreateCommentDDL());
            LYOracle db = _Open();
            table.Create(db);
            // Creating twice still leaves two partitions, so Create on an existing table neither
            // throws nor adds partitions.
            table.Create(db);
            Assert.Equal(2, db.Read("select partition_name from information_schema.partitions where table_schema = database() and table_name = 't_ora_part'").Rows.Count);
            Assert.Equal("the key's comment", db.Scalar("select column_comment from information_schema.columns where table_schema = database() and table_name = 't_ora_part' and column_name = 'ID'"));
            db.DropTable("T_ORA_PART");

            LYOraclePartition list = new LYOraclePartition("REGION", LYOraclePartitionType.List);
            list.PartitionValues.Add(new LYOraclePartitionValue("north", "1", "USERS"));
            LYOraclePartition hash = new LYOraclePartition("CITY", LYOraclePartitionType.Hash);
            hash.PartitionValues.Add(new LYOraclePartitionValue("a", "5"));
            hash.PartitionValues.Add(new LYOraclePartitionValue("b", "6"));
            // A list partition uses VALUES and appends the tablespace given as the third argument.
            // A hash partition lists names only.
            Assert.Equal(" PARTITION BY LIST (\"REGION\")( PARTITION \"REGION_1\" VALUES (1) TABLESPACE USERS)", list.CreateDDL());
            Assert.Equal(" PARTITION BY HASH (\"CITY\")( PARTITION \"CITY_5\", PARTITION \"CITY_6\")", hash.CreateDDL());
            // Every hash subpartition is repeated under each range partition and named by its
            // parent plus its own name, so "id_10" and "CITY_5" give "id_10_CITY_5".
            Assert.Equal(" PARTITION BY RANGE (\"ID\") SUBPARTITION BY HASH (\"CITY\")( PARTITION \"id_10\" VALUES LESS THAN (10)"
                + "( SUBPARTITION \"id_10_CITY_5\", SUBPARTITION \"id_10_CITY_6\"), PARTITION \"id_MAXVALUE\" VALUES LESS THAN (MAXVALUE)"
                + "( SUBPARTITION \"id_MAXVALUE_CITY_5\", SUBPARTITION \"id_MAXVALUE_CITY_6\"))", table.Partition.CreateDDL(hash));
            // A list partition refuses hash subpartitions, and a partition refuses itself as its
            // subpartition.
            Assert.Throws<LYDBException>(() => list.CreateDDL(hash));
            Assert.Throws<LYDBException>(() => table.Partition.CreateDDL(table.Partition));
        }

        [Fact]
        public void SqlLoader()
        {
            LYOracle db = _Open();
            LYOracleTable table = new LYOracleTable("T_ORA_LOAD");
            table.Fields.Add(new LYOracleField("ID", typeof(int), 10));
            table.Fields.Add(new LYOracleField("NAME", typeof(string), 5));
            table.Fields.Add(new LYOracleField("BORN", typeof(DateTime)));
            table.Create(db);
            // A fresh temporary folder holds the control, data and bad files and is deleted at the
            // end.
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            string userid = string.Format("{0}/{1}@OPENAPI", _Env("USER"), _Env("PASSWORD"));

            DataTable data = new DataTable();
            data.Columns.Add("ID", typeof(int));
            data.Columns.Add("NAME", typeof(string));
            data.Columns.Add("BORN", typeof(DateTime));
            DateTime born = new DateTime(2020, 5, 6, 7, 8, 9);
            // "a,b" contains the field separator, so it must still arrive as one NAME. Row 2
            // leaves NAME and BORN null, which shows later as "2:".
            data.Rows.Add(1, "a,b", born);
            data.Rows.Add(2, DBNull.Value);
            LYOracleCTL ctl = new LYOracleCTL(Path.Combine(dir, "table.ctl"), table.Name);
            Culture.Run("en-US", () =>
            {
                ctl.CreateCTL(data);
                ctl.Execute(userid);
                // After a successful load, Execute deletes the control file.
                Assert.False(File.Exists(ctl.FileName));
                for (int id = 3; id <= 4; id++)
                {
                    // The empty table name leaves the target to OraLoad's LYTableBind. The same
                    // file name is reused for IDs 3 and 4.
                    ctl = new LYOracleCTL(Path.Combine(dir, "entity.ctl"), string.Empty);
                    ctl.CreateCTL(new List<OraLoad> { new OraLoad { ID = id, Name = "e" + id, Born = born } });
                    ctl.Execute(userid);
                }
            });
            // Rows 1, 3 and 4 carry born. Row 2 has no date.
            Assert.Equal(3, db.Scalar<int>("select count(*) from T_ORA_LOAD where BORN = " + db.DateTimeToString(born)));
            // The tab-separated file is loaded in conventional mode with its first line skipped,
            // so "0 z" is dropped and only ID 5 with NAME f is added.
            ctl = new LYOracleCTL(Path.Combine(dir, "file.ctl"), table.Name) { Direct = false, Skip = 1, FieldTerminated = LYOracleCTLFieldTerminatedChar.Tab };
            ctl.Fields = table.Fields;
            ctl.CreateCTL();
            File.WriteAllText(Path.Combine(dir, "file.dat"), "0\tz\n5\tf\n");
            LYOracleCTL.Sqlldr(userid, ctl.FileName, Path.Combine(dir, "file.dat"));
            Assert.Equal("1:a,b 2: 3:e3 4:e4 5:f", db.Read("select ID || ':' || NAME as ROW_TEXT from T_ORA_LOAD order by ID").ToList<string>("ROW_TEXT").Join(" "));

            ctl = table.CreateCTL(Path.Combine(dir, "rows.ctl"));
            // Fields can be given separately or as one prepared line. The quote inside g"h is
            // kept, and the second line's text is longer than NAME's size of 5.
            ctl.AppendCTLData("6", "g\"h");
            ctl.AppendCTLData("7,\"too long\"");
            ctl.EndCreate();
            // The over-long row makes Execute throw even though ID 6 is loaded. The rejected line
            // is written to rows.ctl.bad in dir.
            Assert.Throws<LYDBException>(() => ctl.Execute(userid, dir, 10));
            Assert.Equal("7,\"too long\"", File.ReadAllText(Path.Combine(dir, "rows.ctl.bad")).Trim());
            Assert.Equal(6, db.Scalar<int>("select count(*) from T_ORA_LOAD"));
            Assert.Equal("g\"h", db.Scalar<string>("select NAME from T_ORA_LOAD where ID = 6"));
            ctl = new LYOracleCTL(Path.Combine(dir, "rows.ctl"), string.Empty);
            ctl.CreateCTL(new List<OraLoad> { new OraLoad { ID = 8, Name = "h", Born = born } });
            // A clean load through the same file name and folder succeeds after the failed one.
            ctl.Execute(userid, dir, 10);
            Assert.Equal("h", db.Scalar<string>("select NAME from T_ORA_LOAD where ID = 8"));
            // SQL*Loader's INSERT method needs an empty table, and T_ORA_LOAD already has rows, so
            // Execute throws.
            ctl = new LYOracleCTL(Path.Combine(dir, "insert.ctl"), table.Name) { LoadMethod = LYOracleCTLMethod.Insert };
            ctl.CreateCTL(data);
            Assert.Throws<LYDBException>(() => ctl.Execute(userid));
            db.DropTable(table.Name);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void ChangeNotification()
        {
            LYOracle db = _Open();
            db.Execute("create table T_ORA_NOTICE (ID Number(10))");
            // Port 0 lets the system pick a free port. The listener stops at once so the
            // notification registration can use that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string[] changed = null;
            ManualResetEventSlim notified = new ManualResetEventSlim();
            Oracle.DataAccess.Client.OnChangeEventHandler callback = (sender, e) => { changed = e.ResourceNames; notified.Set(); };
            db.RegistNotification(port, "select ID from T_ORA_NOTICE", callback);
            // Registering again without unregistering first throws.
            Assert.Throws<LYDBException>(() => db.RegistNotification(port, "select ID from T_ORA_NOTICE", callback));

            db.Execute("insert into T_ORA_NOTICE (ID) values (1)");
            Assert.True(notified.Wait(10000));
            Assert.Equal(new[] { "T_ORA_NOTICE" }, changed);
            notified.Reset();
            db.UnregistNotification();
            db.Execute("insert into T_ORA_NOTICE (ID) values (2)");
            // After UnregistNotification, inserting ID 2 raises no callback within 500 ms.
            Assert.False(notified.Wait(500));
            db.RegistNotification(port, "select ID from T_ORA_NOTICE", callback);
            db.Execute("insert into T_ORA_NOTICE (ID) values (3)");
            Assert.True(notified.Wait(10000));
            notified.Reset();
            db.Execute("delete from T_ORA_NOTICE where ID = 3");
            // A delete raises a notification as an insert does.
            Assert.True(notified.Wait(10000));
            db.UnregistNotification();
            notified.Reset();
            // The overload without a port registers as well. Unregistering right away means
            // inserting ID 4 raises nothing.
            db.RegistNotification("select ID from T_ORA_NOTICE", callback);
            db.UnregistNotification();
            db.Execute("insert into T_ORA_NOTICE (ID) values (4)");
            Assert.False(notified.Wait(500));
            db.DropTable("T_ORA_NOTICE");
        }

        [Fact]
        public void TnsNames()
        {
            // Both variables are process-wide, so they are saved here and restored in finally.
            string tnsAdmin = Environment.GetEnvironmentVariable("TNS_ADMIN"), oracleHome = Environment.GetEnvironmentVariable("ORACLE_HOME");
            string home = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            string admin = Directory.CreateDirectory(Path.Combine(home, "Network", "Admin")).FullName;
            File.WriteAllText(Path.Combine(admin, "tnsnames.ora"), "ORCL =\n  (DESCRIPTION =\n    (ADDRESS = (PROTOCOL = TCP)(HOST = db)(PORT = 1521))\n"
                + "    (CONNECT_DATA = (SID = orcl)))\n\nSALES.WORLD=(DESCRIPTION=(ADDRESS=(HOST=sales))(CONNECT_DATA=(SERVICE_NAME=sales)))\n");
            try
            {
                Environment.SetEnvironmentVariable("TNS_ADMIN", admin);
                // TNS_ADMIN names the folder that holds TNSNames.ora directly.
                Assert.Equal(admin + @"\TNSNames.ora", LYOracle.GetTNSPath());
                Environment.SetEnvironmentVariable("TNS_ADMIN", null);
                Environment.SetEnvironmentVariable("ORACLE_HOME", home);
                // Without TNS_ADMIN, ORACLE_HOME is used with Network\Admin appended.
                Assert.Equal(home + @"\Network\Admin\TNSNames.ora", LYOracle.GetTNSPath());
                // Alias names come back in file order, including the dotted one written on a
                // single line.
                Assert.Equal(new List<string> { "ORCL", "SALES.WORLD" }, LYOracle.ReadTNS());
                Environment.SetEnvironmentVariable("ORACLE_HOME", null);
                LYRegistry.SetValue(@"LocalMachine\Software\Oracle\KEY_OraDb_home1", "Oracle_Home", home);
                // With neither variable set, the home is taken from the Oracle_Home value under
                // this registry key.
                Assert.Equal(home + @"\Network\Admin\TNSNames.ora", LYOracle.GetTNSPath());
            }
            finally
            {
                Environment.SetEnvironmentVariable("TNS_ADMIN", tnsAdmin);
                Environment.SetEnvironmentVariable("ORACLE_HOME", oracleHome);
                Directory.Delete(home, true);
            }
        }
    }
}
