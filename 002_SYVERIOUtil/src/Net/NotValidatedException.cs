/*
 * Signals that the server rejected the AUTH handshake during Connect.
 */
using System;

namespace SYVERIO.Util.Net
{
	public class NotValidatedException : Exception
	{
		public NotValidatedException()
		{
		}
	}
}
