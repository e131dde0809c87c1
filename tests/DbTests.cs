using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using LANBERIO;
using SqlServerStandIn;
using Xunit;

public class DbTests
{
    /// <summary>
    /// Lazy starts the listener only on the first Value read; Port is read after Start, so the
    /// connection string carries the port the listener actually bound.
    /// </summary>
    static readonly Lazy<string> s_strConnection = new Lazy<string>(() =>
    {
        var listener = new TdsListener(Path.Combine(Path.GetTempPath(), "lanberio-tests-" + Guid.NewGuid().ToString("N") + ".db"));
        listener.Start(0);
        return "Server=127.0.0.1," + listener.Port + ";User ID=sa;Password=sa;Database=standin";
    });

    static SqlHelper Open(string strTable)
    {
        var db = new SqlHelper(s_strConnection.Value);
        // Name is unique so that a second 'a' fails on insert, and decimal(10,2) makes Price come
        // back as a decimal with scale 2.
        db.ExecuteNonQuery($"CREATE TABLE {strTable} (ID integer primary key autoincrement, Name nvarchar(50) unique, Price decimal(10,2), Note nvarchar(50))");
        return db;
    }

    static DataTable Items(DbHelper db, string strTable)
    {
        DataTable dt = db.GetDataTable($"SELECT * FROM {strTable} ORDER BY ID");
        dt.TableName = strTable;
        return dt;
    }

    [Fact]
    public void QueriesRunThroughSqlHelper()
    {
        using (var db = Open("Q"))
        {
            Assert.Equal(1, db.ExecuteNonQuery("INSERT INTO Q (Name, Price) VALUES ('pen', 1.50)"));
            // LastAutoIncrementID follows each insert: 1 after the first row, 2 after the second.
            Assert.Equal(1, db.LastAutoIncrementID);
            db.ExecuteNonQuery("INSERT INTO Q (Name, Price) VALUES ('ink', 2.25)");
            Assert.Equal(2, db.LastAutoIncrementID);
            Assert.Equal(2, Convert.ToInt32(db.ExecuteScalar("SELECT count(*) FROM Q")));
            DataTable dt = db.GetDataTable("SELECT Name, Price FROM Q ORDER BY ID");
            Assert.Equal(typeof(decimal), dt.Columns["Price"].DataType);
            Assert.Equal(2.25m, dt.Rows[1]["Price"]);
            using (var reader = db.ExecuteReader("SELECT Name FROM Q WHERE Price > 2"))
            {
                Assert.True(reader.Read());
                Assert.Equal("ink", reader.GetString(0));
                Assert.False(reader.Read());
            }
            Assert.True(db.IsTableExist("Q"));
            Assert.False(db.IsTableExist("Missing"));
            // A query on a missing table surfaces as SqlException through SqlClient.
            Assert.Throws<SqlException>(() => db.ExecuteScalar("SELECT * FROM Missing"));
        }
    }

    [Fact]
    public void TransactionsCommitRollBackAndNest()
    {
        using (var db = Open("T"))
        {
            db.BeginTransaction();
            Assert.True(db.IsHasTrans);
            // Assert.Throws needs the exact type, so a second BeginTransaction while one is open
            // throws plain Exception, not a subclass.
            Assert.Throws<Exception>(() => db.BeginTransaction());
            db.ExecuteNonQuery("INSERT INTO T (Name) VALUES ('gone')");
            db.Rollback();
            Assert.False(db.IsHasTrans);

            // Disposing without UseCommit rolls back, so 'also gone' never lands; the next block
            // sets UseCommit and keeps 'kept'.
            using (var trans = new DbHelperTransHelper(db))
            {
                db.ExecuteNonQuery("INSERT INTO T (Name) VALUES ('also gone')");
            }
            using (var trans = new DbHelperTransHelper(db))
            {
                db.ExecuteNonQuery("INSERT INTO T (Name) VALUES ('kept')");
                trans.UseCommit = true;
            }
            Assert.False(db.IsHasTrans);

            db.BeginTransaction();
            // With true and an outer transaction already open, disposing the helper leaves that
            // transaction open, so the outer Commit decides and 'outer' is kept.
            using (var inner = new DbHelperTransHelper(db, true))
            {
                db.ExecuteNonQuery("INSERT INTO T (Name) VALUES ('outer')");
            }
            Assert.True(db.IsHasTrans);
            db.Commit();
            // Select() with no filter returns all rows, giving "kept,outer".
            Assert.Equal("kept,outer", string.Join(",", Array.ConvertAll(Items(db, "T").Select(), r => r["Name"])));
        }
    }

    [Fact]
    public void CommandGeneratorSavesInsertsUpdatesAndDeletes()
    {
        using (var db = Open("G"))
        {
            db.ExecuteNonQuery("INSERT INTO G (Name, Price, Note) VALUES ('old', 1, 'n')");
            // The IDs 1, 2, 3 asserted below are the existing row plus the two inserts in
            // autoincrement order.
            DataTable dt = Items(db, "G");
            dt.Columns["ID"].AutoIncrement = true;
            dt.Rows.Add(null, "pen", 2.5m, "ignored");
            dt.Rows.Add(null, "ink", 3m, "ignored");
            using (var trans = new DbHelperTransHelper(db, true))
            using (CommandGenerator gen = trans.CreateCommandGenerator(dt))
            {
                gen.GetAutoIncField();
                // Lowercase "id" still yields "WHERE ID=" in the update and delete text below, so
                // key names match the column regardless of case.
                gen.AddPKFields("id");
                // Ignoring Note keeps it out of the INSERT, so saved rows keep Note null although
                // the DataTable holds "ignored".
                gen.AddIgnoreFields("Note");
                gen.Execute(db.Transaction, true);
                Assert.Equal(new object[] { 1, 2, 3 }, Array.ConvertAll(dt.Select(), r => r["ID"]));
                Assert.Equal("INSERT INTO G (Name,Price) VALUES (@p0,@p1)", gen.InsertCommand.CommandText);

                // Row 0 is 'old', which is deleted; row 1 is 'pen', whose Price changes to 9.
                dt.Rows[0].Delete();
                dt.Rows[1]["Price"] = 9m;
                // Name is unchanged yet appears in the SET list below because it is forced; Price
                // appears because it changed.
                gen.AddForceUpdateFields("Name");
                gen.Execute(db.Transaction, true);
                Assert.Equal("UPDATE G SET Name=@p0,Price=@p1 WHERE ID=@p2", gen.UpdateCommand.CommandText);
                Assert.Equal("DELETE FROM G WHERE ID=@p0", gen.DeleteCommand.CommandText);
            }
            DataTable saved = Items(db, "G");
            Assert.Equal(2, saved.Rows.Count);
            Assert.Equal(9m, saved.Rows[0]["Price"]);
            Assert.Equal(DBNull.Value, saved.Rows[0]["Note"]);
            Assert.Equal("ink", saved.Rows[1]["Name"]);
        }
    }

    [Fact]
    public void CommandGeneratorSendsEveryColumnType()
    {
        using (var db = new SqlHelper(s_strConnection.Value))
        {
            // Not built with Open, because this table needs one column of each type; row 7 fills
            // them all and row 8 leaves all but ID null.
            db.ExecuteNonQuery("CREATE TABLE V (ID int primary key, Big bigint, Flag bit, Ratio float, Stamp datetime, Amount decimal(12,4), Name nvarchar(20))");
            DataTable dt = db.GetDataTable("SELECT * FROM V");
            dt.TableName = "V";
            // 500 ms is exactly 150 ticks of 1/300 second, so datetime returns the stamp
            // unchanged.
            var stamp = new DateTime(2024, 2, 29, 13, 45, 30, 500);
            // 5000000000 is above int.MaxValue, so it needs the bigint column; -12.3456 fits scale
            // 4 of Amount.
            dt.Rows.Add(7, 5000000000L, true, 0.25, stamp, -12.3456m, "名字");
            dt.Rows.Add(8, null, null, null, null, null, null);
            using (CommandGenerator gen = db.CreateCommandGenerator(dt))
            {
                gen.Execute(db.Connection, null, false);
            }
            DataTable saved = db.GetDataTable("SELECT * FROM V ORDER BY ID");
            Assert.Equal(new object[] { 7, 5000000000L, true, 0.25, stamp, -12.3456m, "名字" }, saved.Rows[0].ItemArray);
            Assert.All(saved.Rows[1].ItemArray, o => Assert.True(o == DBNull.Value || o.Equals(8)));
        }
    }

    [Fact]
    public void UpdateRulesForKeysAndUnchangedRows()
    {
        using (var db = Open("U"))
        {
            db.ExecuteNonQuery("INSERT INTO U (Name, Price) VALUES ('a', 1)");
            DataTable dt = Items(db, "U");
            using (CommandGenerator gen = db.CreateCommandGenerator(dt))
            {
                gen.AutoIncField = "ID";
                dt.Rows[0]["Price"] = 2m;
                // With no key fields the modified row cannot be updated and Execute throws.
                Assert.Throws<Exception>(() => gen.Execute(db.Connection, null, false));

                gen.AddPKFields("Name");
                // The key itself changes from 'a' to 'b', yet the update still finds the stored
                // row, as the Price = 2 lookup shows.
                dt.Rows[0]["Name"] = "b";
                gen.Execute(db.Connection, null, false);
                Assert.Equal("b", db.ExecuteScalar("SELECT Name FROM U WHERE Price = 2"));

                gen.UpdateKeyUseOriginal = false;
                // Every column but ID goes into SET, key included, and with UpdateKeyUseOriginal
                // false the WHERE uses the current Name.
                gen.SetAllValues = true;
                dt.Rows[0]["Note"] = "x";
                gen.Execute(db.Connection, null, false);
                Assert.Equal("UPDATE U SET Name=@p0,Price=@p1,Note=@p2 WHERE Name=@p3", gen.UpdateCommand.CommandText);
                Assert.Equal("x", db.ExecuteScalar("SELECT Note FROM U"));

                gen.SetAllValues = false;
                // Writing the same "x" still marks the row Modified, but Execute sends nothing:
                // UpdateCommand stays null and the row ends Unchanged.
                dt.Rows[0]["Note"] = "x";
                Assert.Equal(DataRowState.Modified, dt.Rows[0].RowState);
                gen.Execute(db.Connection, null, false);
                Assert.Null(gen.UpdateCommand);
                Assert.Equal(DataRowState.Unchanged, dt.Rows[0].RowState);
            }
        }
    }

    [Fact]
    public void StepExecuteDeletesBeforeInsertingAndForceInsertCopies()
    {
        using (var db = Open("S"))
        {
            db.ExecuteNonQuery("CREATE TABLE S2 (ID integer primary key autoincrement, Name nvarchar(50) unique, Price decimal(10,2), Note nvarchar(50))");
            db.ExecuteNonQuery("INSERT INTO S (Name) VALUES ('a')");
            DataTable dt = Items(db, "S");
            dt.Rows[0].Delete();
            DataRow dr = dt.NewRow();
            dr["Name"] = "a";
            // The new 'a' sits at index 0, ahead of the deleted old 'a'.
            dt.Rows.InsertAt(dr, 0);
            using (CommandGenerator gen = db.CreateCommandGenerator(dt))
            {
                gen.AutoIncField = "ID";
                gen.SetAutoIncFieldAsPKField();
                db.BeginTransaction();
                // Execute hits the unique Name while the old 'a' still exists; the transaction
                // only lets the test undo it.
                Assert.Throws<SqlException>(() => gen.Execute(db.Transaction, false, false, false));
                db.Rollback();
                // StepExecute removes the old row first, so the insert succeeds and gets ID 2,
                // since autoincrement does not reuse 1.
                gen.StepExecute(db.Connection, null, true);
                Assert.Equal(2, dt.Rows[0]["ID"]);
            }
            using (CommandGenerator copy = db.CreateCommandGenerator(dt, "S2"))
            {
                // S2 starts empty, so finding ID 2 there shows ForceInsertExecute copied the row
                // with its own ID.
                copy.ForceInsertExecute(db.Connection, null, false, true);
            }
            Assert.Equal(2, Convert.ToInt32(db.ExecuteScalar("SELECT ID FROM S2 WHERE Name = 'a'")));
        }
    }

    [Fact]
    public void ConnectionOwnership()
    {
        SqlConnection owned;
        using (var db = new SqlHelper(s_strConnection.Value))
        {
            owned = db.Connection;
            // A helper built from a connection string owns its connection and closes it on
            // Dispose.
            Assert.True(db.NeedDispose);
        }
        Assert.Equal(ConnectionState.Closed, owned.State);

        using (var con = new SqlConnection(s_strConnection.Value))
        {
            con.Open();
            using (var db = new SqlHelper(con))
            {
                // A connection passed in is not owned, so it stays open after the helper is
                // disposed.
                Assert.False(db.NeedDispose);
                Assert.Equal(1, Convert.ToInt32(db.ExecuteScalar("SELECT 1")));
            }
            Assert.Equal(ConnectionState.Open, con.State);

            var helper = new SqlHelper(s_strConnection.Value);
            // Detach hands the connection over: the helper then holds none and its Dispose leaves
            // the detached one open.
            var detached = helper.Detach();
            helper.Dispose();
            Assert.Null(helper.Connection);
            Assert.Equal(ConnectionState.Open, detached.State);
            detached.Dispose();

            helper = new SqlHelper(s_strConnection.Value);
            var first = helper.Connection;
            // Assigning an outside connection clears NeedDispose; the test disposes the helper's
            // first connection itself.
            helper.Connection = con;
            Assert.False(helper.NeedDispose);
            helper.Dispose();
            Assert.Equal(ConnectionState.Open, con.State);
            first.Dispose();
        }
    }
}
