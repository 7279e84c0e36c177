/*
 * Holds the parts of one push message, and each Has flag records whether its part was set:
 * assigning Alert or Sound sets the flag when the value is non-null, and assigning Badge sets it
 * unless the value is -1.
 */
using System.Collections.Generic;
using GCMSharp.Client;

namespace SYVERIO.Util
{
	public class PushData
	{
		private const string API_KEY = "YOUR_GCM_API_KEY";

		public PushData ()
		{
			HasAlert = false;
			HasBadge = false;
			HasSound = false;
			HasCustom = false;
		}

		public bool HasAlert { get; set; }
		public bool HasBadge { get; set; }
		public bool HasSound { get; set; }
		public bool HasCustom { get; set; }

		private string _alert;
		public string Alert { 
			get { return _alert; }
			set { _alert = value; HasAlert = _alert != null; }
		}
		/// <summary>
		/// -1 means no badge, so setting Badge to 0 sets HasBadge and setting it back to -1 clears
		/// it.
		/// </summary>
		private int _badge = -1;
		public int Badge { 
			get { return _badge; }
			set { _badge = value; HasBadge = _badge != -1; }
		}
		private string _sound;
		public string Sound { 
			get { return _sound; }
			set { _sound = value; HasSound = _sound != null; }
		}

		private Dictionary<string,object> _customObjects = new Dictionary<string, object>();
		public Dictionary<string,object> CustomData { get { return _customObjects; } }
	}
}
