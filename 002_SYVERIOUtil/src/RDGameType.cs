/*
 * Games, identified by fixed integer codes starting at 1.
 */
namespace SYVERIO.Util
{
	public enum RDGameType : int
	{
		Derfwood = 1,
		RobotKing = 2,
		GnomeHunt = 3,
		Outmaneuver = 4
	}
}
