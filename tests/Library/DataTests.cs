/*
 * DBHandler runs SQLite statements with {0} placeholders filled in, and a quote inside a value
 * such as O'Brien is stored and matched intact; MySQL is refused with NotSupportedException. A
 * DBHelper subclass gives the creation and upgrade SQL. The table is created once, reopening at
 * the same version leaves it as it was, and opening at version 3 over 1 runs UpgradeSql(1, 3)
 * once.
 */
using System;
using System.IO;
using Android.Database;
using Android.Database.Sqlite;
using SYVERIO.Util.Data;
using Xunit;

public class DataTests
{
	[Fact]
	public void DBHandlerWritesAndReadsSQLite ()
	{
		var file = Path.Combine (Directory.CreateTempSubdirectory ().FullName, "t.db");
		var db = DBHandler.Create (file);
		db.InsertData ("CREATE TABLE t (id INTEGER, name TEXT)");
		Assert.Equal (1, db.InsertData ("INSERT INTO t VALUES ({0}, '{1}')", 5, "O'Brien"));
		Assert.Equal (1, db.InsertData ("INSERT INTO t VALUES (6, 'six')"));
		using (var r = db.GetReader ("SELECT id, name FROM t WHERE id > {0} ORDER BY id", 4)) {
			Assert.True (r.Read ());
			Assert.Equal ("O'Brien", r.GetString (1));
			Assert.True (r.Read ());
			Assert.Equal (6, r.GetInt32 (0));
			Assert.False (r.Read ());
		}
		// {0} stands bare in this SQL, yet the match on O'Brien succeeds, so a string argument is
		// passed as a value and not pasted in as text.
		using (var r = db.GetReader ("SELECT id FROM t WHERE name = {0}", "O'Brien"))
			Assert.True (r.Read () && r.GetInt32 (0) == 5);
		Assert.Throws<NotSupportedException> (() => DBHandler.Create (DBType.MySQL, "x"));
	}

	class Helper : DBHelper
	{
		public Helper (int version) : base (null, "helper.db", null, version) { }
		protected override string CreateSql { get { return "CREATE TABLE s (name TEXT); INSERT INTO s VALUES ('created');"; } }
		protected override string UpgradeSql (int oldVersion, int newVersion)
		{
			return string.Format ("INSERT INTO s VALUES ('up {0}-{1}');", oldVersion, newVersion);
		}
	}

	static string Names (ICursor c)
	{
		var s = "";
		while (c.MoveToNext ())
			s += c.GetString (0) + ";";
		return s;
	}

	[Fact]
	public void DBHelperCreatesOnceUpgradesAndQueries ()
	{
		// A fresh, empty data folder for this test; AppTests' Launch sets Host.DataDir back for
		// its own runs.
		StandIn.Host.DataDir = Directory.CreateTempSubdirectory ().FullName;
		var h = new Helper (1);
		h.Insert ("INSERT INTO s VALUES ('{0}')", "O'Brien");
		h.Close ();
		h = new Helper (1);
		Assert.Equal ("created;O'Brien;", Names (h.Query ("SELECT name FROM s")));
		h.Close ();
		h = new Helper (3);
		Assert.Equal ("created;O'Brien;up 1-3;", Names (h.Query ("SELECT name FROM s")));
		var c = h.Query ("SELECT name FROM s WHERE name = '{0}'", "O'Brien");
		Assert.Equal (1, c.Count);
		h.Close ();
	}
}
