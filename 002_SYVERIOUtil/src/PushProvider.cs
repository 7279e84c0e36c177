/*
 * Push message services with fixed integer codes, starting at 1.
 */
namespace SYVERIO.Util
{
	public enum PushProvider : int {
		Apple = 1,
		Google = 2,
		Microsoft = 3
	}
}
