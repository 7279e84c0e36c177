/*
 * Defines the binary wire format of server replies and of the game data nested in them. A Response
 * carries push and error flags, an acknowledgement, a dictionary of named string results and an
 * optional game list, and each GameInfo carries its own list of GameAction entries. Every
 * Serialize writes fields in exactly the order its matching Deserialize reads them, so the two
 * must change together.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using SYVERIO.Util.Log;
using System.Net.Sockets;
using System.Linq;

namespace SYVERIO.Util.Net
{
	public class Response
	{
		public String Error;
		public bool Acknowledged;
		public List<GameInfo> GameList;	
		public bool Push;
		
		/// <summary>
		/// The indexer setter creates this on first use, so a Response with no named results keeps
		/// it null.
		/// </summary>
		private Dictionary<String, String> _result;

        public Response() {}
		public Response(String error)
		{ Error = error; }

		public Response(RDUser user)
		{
			// Copies user fields into named results. A null Nickname is stored, but Serialize
			// later skips it.
			if (user.Error != null)
				Error = user.Error;
			if(user.Email != null)
				this["Email"] = user.Email;
			this["UserId"] = user.RDUserId.ToString();
			if(user.FBID != null)
				this["FBID"] = user.FBID;
			this["Nickname"] = user.Nickname;
		}

		public Response(bool acked)
		{ Acknowledged = acked; }

		public bool IsError
		{ get { return Error != null; } }

		public bool ContainsKey(String key)
		{
			return _result != null && _result.ContainsKey(key);
		}

		public String this[String key]
		{
			// Throws when the key is missing or no result was ever set, so check ContainsKey
			// first.
			get { return _result[key]; }
			set { 
				if (_result == null)
					_result = new Dictionary<string, string>();
				_result[key] = value;
			}
		}
		
		public void Serialize(Stream stream)
		{
			BinaryWriter w = new BinaryWriter(stream);
			
			w.Write (Push);
			
			// Error text is written only when present, so this flag tells the reader whether a
			// string follows.
			w.Write (IsError);
			if (IsError)
				w.Write(Error);

			w.Write(Acknowledged);
			if (_result == null)	w.Write(0);
			else {
				// The count covers only non-null values, matching the pairs written below. For
				// example, three keys with one null value write 2 followed by two key/value pairs.
				w.Write (_result.Values.Count(v => v != null));
				foreach (var key in _result.Keys) {
					if (_result[key] != null) {
						w.Write(key);
						w.Write (_result[key]);
					}
				}
			}
			if (GameList == null) {	
				w.Write (0);
			} else {
				w.Write (GameList.Count);
				// Each game entry is written straight to the stream after the count.
				GameList.ForEach(gi => gi.Serialize(stream));
			}
			w.Flush ();
		}//Serialize

		public static Response Deserialize(Stream stream)
		{
			Response response = new Response();

			BinaryReader r = new BinaryReader(stream);
			response.Push = r.ReadBoolean ();
			
			Boolean isError = r.ReadBoolean();
			if (isError)
				response.Error = r.ReadString();

			response.Acknowledged = r.ReadBoolean();
			Int32 cnt = r.ReadInt32 ();
			if (cnt > 0) {
				for (int i = 0; i < cnt; ++i) {
					// C# evaluates the index before the assigned value, so the key is read first
					// and then its value, matching the write order.
					response[r.ReadString()] = r.ReadString();
				}
			}
			
			cnt = r.ReadInt32 ();
			// A zero count leaves GameList null, so an empty list that was sent reads back as
			// null.
			if (cnt > 0) {
				response.GameList = new List<GameInfo>();
				for (int i = 0; i < cnt; ++i) {					
					response.GameList.Add(GameInfo.Deserialize(stream));
				}
			}
            return response;
		}	
	}
	
	public class GameInfo
	{
        public String GameUid;
        public String Player1;
        public String Player2;
        public Int32 PlayerTurn;
        public Int32 WinnerId;
        public Boolean Forfeit;
        public DateTime Created;
        public Int32 BoardType;
        public DateTime LastAction;
        public Boolean EndSeen;
        public Boolean CanDecline;

		public List<GameAction> Actions;

		public void Serialize(Stream stream)
		{
			BinaryWriter w = new BinaryWriter (stream);
			// Null strings are written as empty, because BinaryWriter cannot write null, so they
			// read back as "" rather than null.
			w.Write(GameUid ?? "");
            w.Write(Player1 ?? "");
            w.Write(Player2 ?? "");
            w.Write(PlayerTurn);
            w.Write(WinnerId);
            w.Write(Forfeit);
            // Dates use the round-trip "o" format in the invariant culture, and parsing with
            // RoundtripKind restores the same value and Kind.
            w.Write(Created.ToString("o", CultureInfo.InvariantCulture));
			w.Write(BoardType);
            w.Write(LastAction.ToString("o", CultureInfo.InvariantCulture));
            w.Write(EndSeen);
            w.Write(CanDecline);
			
			if(Actions == null) {
				w.Write (0);
			} else {
				w.Write (Actions.Count);
				Actions.ForEach(a => a.Serialize(stream));
			}
			w.Flush();
		}
		
		public static GameInfo Deserialize(Stream stream)
		{
			BinaryReader r = new BinaryReader (stream);
			GameInfo gi = new GameInfo ();
			gi.GameUid = r.ReadString();
            gi.Player1 = r.ReadString();
            gi.Player2 = r.ReadString();
            gi.PlayerTurn = r.ReadInt32();
            gi.WinnerId = r.ReadInt32();
            gi.Forfeit = r.ReadBoolean();
            gi.Created = DateTime.Parse(r.ReadString(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
			gi.BoardType = r.ReadInt32();
            gi.LastAction = DateTime.Parse(r.ReadString(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            gi.EndSeen = r.ReadBoolean();
            gi.CanDecline = r.ReadBoolean();
			
			Int32 actions = r.ReadInt32();
			// As with GameList, zero actions leave Actions null.
			if(actions > 0)
			{
				gi.Actions = new List<GameAction>();
				for(int i = 0; i < actions; ++i)
				{
					gi.Actions.Add(GameAction.Deserialize(stream));
				}
			}

			return gi;
		}
	}

    public class GameAction
    {
        public Int32 OrderId;
		public Int32 UserId;
        public String Action;

        public void Serialize(Stream stream)
        {
            BinaryWriter w = new BinaryWriter(stream);
            w.Write(OrderId);
            w.Write(UserId);
            // Action is written without a null fallback, so it must be set before serializing or
            // BinaryWriter throws.
            w.Write(Action);
            w.Flush();
        }

        public static GameAction Deserialize(Stream stream)
        {
            GameAction a = new GameAction();
            BinaryReader r = new BinaryReader(stream);
            a.OrderId = r.ReadInt32();
            a.UserId = r.ReadInt32();
            a.Action = r.ReadString();
            return a;
        }
    }
}
