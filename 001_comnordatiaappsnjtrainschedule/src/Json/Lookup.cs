/*
 * Wraps a sequence of trip search results under SearchResults.
 */
using System.Collections.Generic;

namespace com.nordatia.apps.njtrainschedule.Json
{
	public class Lookup
	{
		public IEnumerable<ServerResult>  SearchResults { get; set; }
	}
}
