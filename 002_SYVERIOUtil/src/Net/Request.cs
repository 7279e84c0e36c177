/*
 * Encodes a command and an optional parameter string for the wire and reads them back in the same
 * order.
 */
using System;
using System.IO;
using SYVERIO.Util.Log;
using System.Json;
using System.Net.Sockets;

namespace SYVERIO.Util.Net
{
	public class Request
	{
		public String Command;
		public String Parameters;

		public Request() {}

        public void Serialize(Stream stream)
        {
            BinaryWriter w = new BinaryWriter(stream);
            // The leading int counts the strings that follow: 1 for a command only and 2 when
            // Parameters is set. For example, CSTATUS with no parameters writes 1 and then the
            // command.
            w.Write(Parameters == null ? 1 : 2);
            w.Write(Command);
            if (Parameters != null)
                w.Write(Parameters);
            w.Flush();
        }//Serialize

        public static Request Deserialize(Stream stream)
        {
            Request request = new Request();
            BinaryReader r = new BinaryReader(stream);            
            Int32 count = r.ReadInt32();
            request.Command = r.ReadString();
            if (count == 2)
                request.Parameters = r.ReadString();
            return request;
        }
	}//Request

}
