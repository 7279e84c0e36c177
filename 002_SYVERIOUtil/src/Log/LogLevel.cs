/*
 * Log severities ordered from Fatal (0) to Verbose (4).
 */
namespace SYVERIO.Util.Log
{
	public enum LogLevel {
		Fatal, Error, Info, Debug, Verbose
	}
}
