using System.Collections.Generic;

namespace com.nordatia.apps.njtrainschedule.Json
{
	/// <summary>
	/// Represents Json data returned from the server used for
	/// updating local db
	/// </summary> 
	public class Update
	{
		public int Version { get; set; }

		public IEnumerable<Stop> Stops { get; set; }

		public IEnumerable<Route> Routes { get; set; }
	}
}
