/*
 * Device platforms with fixed integer codes, starting at 1.
 */
namespace SYVERIO.Util
{
	public enum DeviceType : int {
		iPhone = 1,
		iPad = 2,
		Android = 3,
		WindowsPhone = 4
	}
}
