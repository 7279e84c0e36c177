/*
 * Plain stop shape with an id, a name, float coordinates and a zone number.
 */
namespace com.nordatia.apps.njtrainschedule.Json
{
	public class Stop
	{
		public int Id { get; set; }

		public string Name { get; set; }

		public float Latitude { get; set; }

		public float Longitude { get; set; }

		public int ZoneId { get; set; }
	}
}
