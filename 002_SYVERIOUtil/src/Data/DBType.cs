/*
 * Database engines that a data layer can target.
 */
namespace SYVERIO.Util.Data
{
	public enum DBType {
		SQLite,
		SQLServer,
		MySQL
	}
}
