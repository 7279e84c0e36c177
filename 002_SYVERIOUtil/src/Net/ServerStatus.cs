/*
 * Holds the CSTATUS result. An update is required when clientVersion is below MinVersion, e.g. 3
 * against 5.
 */
using System;

namespace SYVERIO.Util.Net
{
	public class ServerStatus
	{
		public bool Online;
		public int MinVersion;
		public int CurrentVersion;
		public String Status;
		
		public bool Available { get { return "Available" == Status; } }

		public bool UpdateRequired(int clientVersion) {
			return clientVersion < MinVersion;
		}
	}	
}
