/*
 * Stored route row keyed by Id, which Common fills from server JSON.
 */
namespace com.nordatia.apps.njtrainschedule.DBObjects
{
	public class Route
	{
		[SQLite.PrimaryKey]
		public int Id { get; set; }
		
		public string Name { get; set; }
		
		public int Color { get; set; }
	}
}
