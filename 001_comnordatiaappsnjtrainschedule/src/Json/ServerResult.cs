/*
 * Holds one trip search result: a starting route and train with departure and arrival times as
 * strings, plus a second route, train, stop and pair of times for a transfer.
 */
namespace com.nordatia.apps.njtrainschedule.Json
{
	/// <summary>
	/// Json representation of search results
	/// </summary>
	public class ServerResult
	{
		public bool IsTransfer { get; set; }

		public int StartingRoute { get; set; }

		public int StartingTrainNumber { get; set; }

		public string DepartureTime { get; set; }

		public string ArrivalTime { get; set; }

		public int TransferRoute { get; set; }

		public int TransferTrainNumber { get; set; }

		public string TransferStop { get; set; }

		public string TransferArrivalTime { get; set; }

		public string TransferDepartureTime { get; set; }
	}
}
