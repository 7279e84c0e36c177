// Stand-in for Android's android.database.sqlite.SQLiteOpenHelper: opens databases/NAME in the device's data folder,
// runs OnCreate (user_version 0) or OnUpgrade (user_version below the helper's version), then sets user_version.
using System.IO;
using Android.Content;

namespace Android.Database.Sqlite
{
	public abstract class SQLiteOpenHelper : Java.Lang.Object
	{
		readonly string _name;
		readonly int _version;
		SQLiteDatabase _db;

		protected SQLiteOpenHelper (Context context, string name, SQLiteDatabase.ICursorFactory factory, int version)
		{
			_name = name;
			_version = version;
		}

		public abstract void OnCreate (SQLiteDatabase db);

		public abstract void OnUpgrade (SQLiteDatabase db, int oldVersion, int newVersion);

		public virtual SQLiteDatabase ReadableDatabase { get { return WritableDatabase; } }

		public virtual SQLiteDatabase WritableDatabase {
			get {
				if (_db != null)
					return _db;
				var db = new SQLiteDatabase (_name == null ? ":memory:" : Path.Combine (StandIn.Host.DataDir, "databases", _name));
				int old = db.Version;
				if (old != _version) {
					db.ExecSQL ("BEGIN");
					// A stored version above the helper's is overwritten with no callback, whereas
					// Android calls onDowngrade, which throws by default.
					if (old == 0)
						OnCreate (db);
					else if (old < _version)
						OnUpgrade (db, old, _version);
					db.Version = _version;
					db.ExecSQL ("COMMIT");
				}
				return _db = db;
			}
		}

		public virtual void Close ()
		{
			_db?.Close ();
			_db = null;
		}
	}
}
