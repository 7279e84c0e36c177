/*
 * Row whose Id records the data version; Common writes one row per update.
 */
namespace com.nordatia.apps.njtrainschedule.DBObjects
{
	public class Version
	{
		[SQLite.PrimaryKey]
		public int Id { get; set; }
	}
}
