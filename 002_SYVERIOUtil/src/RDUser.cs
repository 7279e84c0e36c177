/*
 * Represents a player account and the ways to obtain one: restored from a local save, fetched from
 * the server by nickname or social ID, or signed in with email and password. Fetched users are
 * kept in a process-wide static cache keyed by the upper-cased nickname, so repeated lookups skip
 * the server. Server calls go through RDClient.CurrentClient after RDClient.CanConnect is checked.
 * Results arrive as a Response that is read by key.
 */
using System;
using System.Collections.Generic;
using SYVERIO.Util.Net;
using SYVERIO.Util.Log;
using System.Text.RegularExpressions;

namespace SYVERIO.Util
{
	public class RDUser
	{
		private static readonly int INVALID_RDUSER_ID = -1;
		private static readonly int MAX_NICK_LENGTH = 15;
		private static readonly Regex INVALID_NICK_PATTERN = new Regex ("[^a-zA-Z0-9\\-]");
		/// <summary>
		/// Keyed by the upper-cased nickname, so "bob" and "BOB" share one entry. FromNickname and
		/// LoadUserInfo add entries, and nothing here removes them.
		/// </summary>
		private static readonly Dictionary<string, RDUser> _knownUsers = new Dictionary<string, RDUser>();

		/// <summary>
		/// Creates an instance of the <see cref="SYVERIO.Util.RDUser"/> class.  This is used for
		/// when loading an RDUser that has already been authenticated from the Apps' local store.
		/// </summary>
		/// <param name="game"></param>
		/// <param name="email"></param>
		/// <param name="nickname"></param>
		/// <param name="rduserid"></param>
		/// <param name="fbid"></param>
		public static RDUser FromSave(RDGameType game, string email, string nickname, int rduserid, string fbid) {
			// Marked authenticated without contacting the server and without a password, and not
			// added to the cache.
			return new RDUser(game, email) { Nickname = nickname, RDUserId = rduserid, IsAuthenticated = true, FBID = fbid };
		}

		/// <summary>
		/// Creates an RDUser from a searched for nickname
		/// </summary>
		/// <returns>The user.</returns>
		/// <param name="nickname">Nickname to search for</param>
		public static RDUser FromNickname(RDGameType game, string nickname) {
			if (nickname == null) {
				return null;
			}

			// The lookup uses the searched nickname upper-cased, while the stored key comes from
			// the nickname the server returned.
			if (_knownUsers.ContainsKey(nickname.ToUpper())) {	
				return _knownUsers[nickname.ToUpper()];
			}

			if (RDClient.CanConnect == false) {
				throw new Exception("Internet connection is not available.");
			}

			Response response = null;
			try {
				response = RDClient.CurrentClient.GetUserFrom(nickname, null);
			} catch (Exception) {
				Log.Log.Error("Unable to load user data.");
				throw new Exception("Unable to load user data for " + nickname);
			}

			if (response.IsError) {
				Log.Log.Error("Unable to load user data: " + response.Error);
				throw new Exception("Unable to load user data for: " + response.Error);
			}

			// Users found this way are marked authenticated and cached. int.Parse throws a
			// FormatException if UserId is not numeric.
			RDUser user = new RDUser(game, response["Email"]);
			user.Nickname = response["Nickname"];
			user.RDUserId = int.Parse(response["UserId"]);
			user.FBID = response["FBID"];
			user.IsAuthenticated = true;
			user.Error = null;
			_knownUsers[user.Nickname.ToUpper()] = user;

			return user;
		}

		public static RDUser LoadUserInfo(RDGameType gametype, string nickname, string facebookid) {
			if (nickname == null && facebookid == null) {
				throw new ArgumentException("Nickname or Facebook ID must not be null.");
			}

			// With only a Facebook ID the cache is skipped, so the server is always asked.
			if (nickname != null && _knownUsers.ContainsKey(nickname.ToUpper())) {
				return _knownUsers[nickname.ToUpper()];
			}

			if (RDClient.CanConnect == false) {
				throw new Exception("Internet connection is not available.");
			}

			Response response = null;
			try {
				response = RDClient.CurrentClient.GetUserFrom(nickname, facebookid);
			} catch (Exception) {
				Log.Log.Error("Unable to load use data for " + nickname);
				throw new Exception("Unable to load user data for " + nickname);
			}

			if (response.IsError) {
				Log.Log.Error("Error getting user data for " + nickname + ": " + response.Error);
				throw new Exception("Unable to load user data - Error: " + response.Error);
			} 
			
			RDUser user = new RDUser(gametype, response["Email"]);
			user.Nickname = response["Nickname"];
			user.RDUserId = int.Parse(response["UserId"]);
			user.Email = response["Email"];
			user.FBID = response["FBID"];
			// Unlike FromNickname, users loaded here are left unauthenticated.
			user.IsAuthenticated = false;
			user.Error = null;
			_knownUsers[user.Nickname.ToUpper()] = user;

			return user;
		}

		/// <summary>
		/// Clears IsAuthenticated and Error first, so every early return leaves Error set and
		/// IsAuthenticated false. Callers check Error after the call.
		/// </summary>
		public void Authenticate() {
			IsAuthenticated = false;
			Error = null;
			if (Nickname != null) {
				// The pattern is checked before the length: "my_name" fails here on the
				// underscore, while "Player-01" passes both checks at 9 characters.
				if (!ValidateNickname (Nickname)) {
					Error = "Nickname must be alpha-numeric only.";
					Log.Log.Error ("Authentication Error: " + Error);
					return;
				}
				if (Nickname.Length > MAX_NICK_LENGTH) {
					Error = "Nickname must be at most " + MAX_NICK_LENGTH + " characters.";
					return;
				}
			}

			if (RDClient.CanConnect == false) {
				Error = "Internet connection is not available.";
				Log.Log.Error ("Authentication Error: " + Error);
				return;
			}

			// Sends the stored password and the device ID along with the email and nickname.
			Response response = RDClient.CurrentClient.LoginUser(Email, _password, Nickname, DeviceDetails.DeviceId);
			if (response.IsError) {
				Log.Log.Error("Authentication Error: " + response.Error);
				Error = response.Error;
				RDUserId = INVALID_RDUSER_ID;
				return;
			} 
			if (response.ContainsKey("UserId")) {
				RDUserId = int.Parse(response["UserId"]);
				// A UserId of 0 or below leaves the user unauthenticated with Error still null.
				IsAuthenticated = RDUserId > 0;
				if (response.ContainsKey("Nickname")) {
					Nickname = response["Nickname"];
				}
				if (response.ContainsKey("FBID")) {
					FBID = response["FBID"];
				}
			} 
		}

		public RDUser(RDGameType game, string email) {
			RDGameType = game;
			Email = email;
		}

		public RDUser(RDGameType game, string email, string password) : this (game, email) {
			SetPassword (password);
		}

		public RDUser(RDGameType game, string email, string password, string nickname, int rduserid, string fbid) : this (game, email, password) {
			Nickname = nickname; 
			RDUserId = rduserid;
			FBID = fbid;
		}

		private string _password;
		public bool IsAuthenticated { get; protected set; }
		public string Error { get; set; }
		public string Email { get; set; }
		public string Nickname { get; set; }
		public int RDUserId { get; protected set; }
		public string FBID { get; private set; }
		public RDGameType RDGameType { get; set; }

		public void SetPassword(string password) {
			_password = password;
		}
	
		public void LinkFacebook(string fbid) {
			FBID = fbid;
		}

		/// <summary>
		/// Returns true when s holds only ASCII letters, digits and hyphens. Regex.IsMatch throws
		/// on a null s.
		/// </summary>
		public static bool ValidateNickname (string s)
		{
			return INVALID_NICK_PATTERN.IsMatch (s) == false;
		}
	}
}
