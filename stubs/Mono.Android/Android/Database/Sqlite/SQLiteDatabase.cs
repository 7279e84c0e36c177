// Stand-in for Android's android.database.sqlite.SQLiteDatabase: a Mono.Data.Sqlite connection to a file.
using System;
using System.Collections.Generic;
using Mono.Data.Sqlite;

namespace Android.Database.Sqlite
{
	public class SQLiteDatabase : Java.Lang.Object
	{
		public interface ICursorFactory
		{
		}

		readonly SqliteConnection _conn;

		internal SQLiteDatabase (string path)
		{
			_conn = new SqliteConnection ("Data Source=" + path);
			_conn.Open ();
		}

		internal int Version {
			get { return Convert.ToInt32 (Scalar ("PRAGMA user_version")); }
			set { ExecSQL ("PRAGMA user_version = " + value); }
		}

		object Scalar (string sql)
		{
			using (var cmd = new SqliteCommand (sql, _conn))
				return cmd.ExecuteScalar ();
		}

		public void ExecSQL (string sql)
		{
			using (var cmd = new SqliteCommand (sql, _conn))
				cmd.ExecuteNonQuery ();
		}

		public ICursor RawQuery (string sql, string[] selectionArgs)
		{
			using (var cmd = new SqliteCommand (sql, _conn)) {
				if (selectionArgs != null)
					foreach (var a in selectionArgs)
						cmd.Parameters.Add (new SqliteParameter { Value = a });
				// Every row is read into memory before the cursor is returned, whereas Android's
				// cursor fills a window of rows as it is walked.
				using (var r = cmd.ExecuteReader ()) {
					var rows = new List<object[]> ();
					while (r.Read ()) {
						var row = new object[r.FieldCount];
						r.GetValues (row);
						rows.Add (row);
					}
					return new RowsCursor (rows);
				}
			}
		}

		public void Close () { _conn.Close (); }
	}
}
