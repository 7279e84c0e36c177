/*
 * A dialog that lists the names of Common.Stops in their order. Tapping a row stores that name in
 * SelectedStation and then raises StationSelected, so handlers read the property when the event
 * fires.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Widget;

namespace com.nordatia.apps.njtrainschedule.UI
{
	/// <summary>
	/// Lists the stations; picking one sets SelectedStation and raises StationSelected.
	/// </summary>
	public class StationPicker : Dialog
	{
		#region Fields / Properties
		private List<string> _names;

		public string SelectedStation { get; private set; }

		public event EventHandler StationSelected;
		#endregion

		#region Constructor
		public StationPicker(Context context) : base(context)
		{
			SetContentView(Resource.Layout.StationPicker);

			// The names are copied once at construction, and row positions index this list, so
			// stops added to Common.Stops later are not shown.
			_names = Common.Stops.Select(s => s.Name).ToList();
			ListView list = (ListView)FindViewById(Resource.Id.station_list);
			list.Adapter = new ArrayAdapter<string>(context, Android.Resource.Layout.SimpleListItem1, _names);
			list.ItemClick += HandleItemClick;
		}
		#endregion

		#region Event Handlers
		void HandleItemClick(object sender, AdapterView.ItemClickEventArgs e)
		{
			SelectedStation = _names[e.Position];

			if (StationSelected != null)
			{
				StationSelected(this, EventArgs.Empty);
			}
		}
		#endregion
	}
}
