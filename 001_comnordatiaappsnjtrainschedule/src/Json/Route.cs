/*
 * Plain route shape with an id, a name and an integer color.
 */
namespace com.nordatia.apps.njtrainschedule.Json
{
	public class Route
	{
		public int Id { get; set; }

		public string Name { get; set; }

		public int Color { get; set; }
	}
}
