// Stand-in for Android's android.database.ICursor: the rows of a query, read ahead, walked by position.
using System;
using System.Collections.Generic;

namespace Android.Database
{
	public interface ICursor : IDisposable
	{
		int Count { get; }
		bool MoveToNext ();
		string GetString (int columnIndex);
	}

	class RowsCursor : ICursor
	{
		readonly List<object[]> _rows;
		int _pos = -1;

		public RowsCursor (List<object[]> rows) { _rows = rows; }

		public int Count { get { return _rows.Count; } }
		public bool MoveToNext () { if (_pos < _rows.Count) _pos++; return _pos < _rows.Count; }
		public string GetString (int columnIndex) { var v = _rows [_pos] [columnIndex]; return v is DBNull ? null : Convert.ToString (v); }
		public void Dispose () { }
	}
}
