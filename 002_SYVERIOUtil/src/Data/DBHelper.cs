/*
 * Gives subclasses an SQLite database whose schema and migrations come from SQL scripts they
 * supply. Android's open helper calls OnCreate or OnUpgrade, which split the script on ';' and run
 * each non-blank statement in order. Query and Insert fill {0}-style placeholders with arguments
 * whose single quotes are doubled.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Database;
using Android.Database.Sqlite;
using SYVERIO.Util.Log;

namespace SYVERIO.Util.Data
{
	public abstract class DBHelper : SQLiteOpenHelper
	{
		public int Version { get; private set; }
		public string DBName { get; private set; }
		public SQLiteDatabase.ICursorFactory Factory { get; private set; }

		protected abstract string CreateSql { get; }

		protected abstract string UpgradeSql(int oldVersion, int newVersion);

		public DBHelper (Context context, string dbName, SQLiteDatabase.ICursorFactory factory, int version) : base(context, dbName, factory, version)
		{
			this.DBName = dbName;
			this.Factory = factory;
			this.Version  = version;
		}

		public override void OnCreate(SQLiteDatabase db)
		{
			Log.Log.Debug ("Creating database");
			// The split is by character, so no statement may hold ';' inside a literal or trigger
			// body. Blank pieces, such as the one after the final ';', are skipped.
			foreach (var s in this.CreateSql.Split(new char[]{';'})) {
				var st = s.Trim ();
				if (!string.Empty.Equals (st)) {
					Log.Log.Debug ("Attempting to run {0}", s);
					db.ExecSQL (s);
				}
			}
		}

		public override void OnUpgrade(SQLiteDatabase db, int oldVersion, int newVersion)
		{
			Log.Log.Info ("Upgrading Database from version {0} to {1}", oldVersion, newVersion);
			// The subclass returns the whole script for moving from oldVersion to newVersion as
			// one string.
			foreach (var s in this.UpgradeSql(oldVersion, newVersion).Split(new char[]{';'})) {
				var st = s.Trim ();
				if (!string.Empty.Equals (st)) {
					Log.Log.Debug ("Attempting to run {0}", s);
					db.ExecSQL (s);
				}
			}
		}

		public Android.Database.ICursor Query(string sql, params object[] args)
		{
			return this.ReadableDatabase.RawQuery (string.Format (sql, EscapeArgs (args)), null);
		}

		/// <summary>
		/// Only string arguments change, e.g. O'Brien becomes O''Brien for a quoted '{0}' slot.
		/// Other values pass through, and a null array stays null.
		/// </summary>
		private static object[] EscapeArgs(object[] args)
		{
			if (args == null)
				return args;
			return args.Select (a => a is string ? (object)((string)a).Replace ("'", "''") : a).ToArray ();
		}

		/// <summary>
		/// If the writable database cannot be opened, the failure is logged and the statement is
		/// dropped without an exception.
		/// </summary>
		public void Insert(string sql, params object[] args)
		{
			SQLiteDatabase db = null;
			try {
				db = this.WritableDatabase;
			} catch(Exception ex) {
				Log.Log.Error ("Unable to obtain Writable Database.", ex);
			}

			if (db == null) {
				Log.Log.Error ("Writable DB is null!");
				return;
			}

			Log.Log.Verbose ("Running SQL Query\n" + sql, args);
			db.ExecSQL (string.Format (sql, EscapeArgs (args)));
		}
	}
}
