// Stand-in for Android's android.widget.ListView, AdapterView and ArrayAdapter (Mono.Android
// binding): a list of items from an adapter; picking one raises ItemClick with its position.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public interface IListAdapter
	{
		int Count { get; }
		internal string ItemText(int position);
	}

	public class ArrayAdapter<T> : IListAdapter
	{
		readonly List<T> _items;

		/// <summary>
		/// The layout id is ignored here, whereas Android's ArrayAdapter inflates that layout for
		/// each row and shows the item's ToString in it.
		/// </summary>
		public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects) { _items = new List<T>(objects); }

		public int Count { get { return _items.Count; } }
		string IListAdapter.ItemText(int position) { return Convert.ToString(_items[position]); }
	}

	public abstract class AdapterView : ViewGroup
	{
		protected AdapterView(Context context) : base(context) { }
		protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public event EventHandler<ItemClickEventArgs> ItemClick;

		internal bool PerformItemClick(View view, int position, long id)
		{
			if (ItemClick == null) return false;
			ItemClick(this, new ItemClickEventArgs(this, view, position, id));
			return true;
		}

		public class ItemClickEventArgs : EventArgs
		{
			public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
			public AdapterView Parent { get; private set; }
			public View View { get; private set; }
			public int Position { get; private set; }
			public long Id { get; private set; }
		}
	}

	public class ListView : AdapterView
	{
		public ListView(Context context) : base(context) { }
		public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public IListAdapter Adapter { get; set; }
	}
}
