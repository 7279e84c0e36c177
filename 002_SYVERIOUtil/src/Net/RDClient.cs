/*
 * Keeps one TCP connection to a game server and exchanges binary-encoded Request and Response
 * objects over it. Each command method sends a request and then blocks in Receive. Meanwhile a
 * background reader thread pulls every incoming Response off the socket and sorts it into a reply
 * queue or a push queue, and a second thread hands push messages to the subclass's
 * ProcessPushResponse. Connect validates the session with an AUTH command and replays the current
 * user, and VerifyConnection reconnects before each send or receive. CurrentClient exposes the
 * most recently constructed client.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Collections.Generic;
using SYVERIO.Util.Log;
using System.Json;

using SYVERIO.Util.IO;
using System.Linq;
using SYVERIO.Util;

namespace SYVERIO.Util.Net
{
	public abstract class RDClient {
		/// <summary>
		/// This is the upper bound Receive waits for a reply before returning an ERROR_TIMEOUT
		/// response.
		/// </summary>
		static int TCP_TIMEOUT_MILLISECONDS = 10000;
		
		public abstract RDGameType GameType { get; }
		
		/// <summary>
		/// _queueLock guards both queues. _receiveLock makes socket reads and Disconnect take
		/// turns, and _sendLock does the same for writes and Disconnect.
		/// </summary>
		private object _queueLock = new object ();
		private object _receiveLock = new object ();
		private object _sendLock = new object ();
		
		private bool _reading = false;
		/// <summary>
		/// The reader sets this when it queues a reply, and Send resets it before each request is
		/// written. Receive's wait therefore ends on a reply that arrived after the request.
		/// </summary>
		private ManualResetEvent _responseReceived = new ManualResetEvent(false);
		private Queue<Response> _responses = new Queue<Response>();
		private Queue<Response> _pushResponses = new Queue<Response>();
		
		public static RDClient CurrentClient {
			get;
			private set;
		}
		
		public static bool CanConnect {
				get {
				// Reading this property can reconnect the current client when the internet is
				// available, and any exception from Connect propagates to the caller. The result
				// only reports that the internet is available and a client exists, not whether the
				// reconnect succeeded.
				if ( CurrentClient != null && !CurrentClient.IsConnected &&
				    Download.InternetAvailable ) 
				{
					CurrentClient.Connect ();
				}

                return Download.InternetAvailable && CurrentClient != null;
			}
		}
				
		public RDClient(string server, int port)
		{
			this.Server = server;
			this.Port = port;
			
			// Each new instance replaces CurrentClient. The threads start here, but no socket
			// exists until Start or Connect runs.
			CurrentClient = this;

			_bgReader = new Thread(BgReader);
			// Background threads do not keep the process alive, and both loops run for the
			// object's lifetime.
			_bgReader.IsBackground = true;
			_bgReader.Start();

			_pushInvoker = new Thread (PushInvoker);
			_pushInvoker.IsBackground = true;
			_pushInvoker.Start ();
		}

		public void Start() {
			Connect ();
		}
		
		public void Stop() {
			Disconnect();
		}
		
		protected abstract void ProcessPushResponse(Response response);
		
		public String Server
		{ get; private set; }
		
		public int Port
		{ get; private set; }
		
		public bool IsConnected {
			get { return _client != null && _client.Connected; }
		}
		
		protected RDUser User
		{ get; set; }

		protected void Connect() {
			Log.Log.Verbose("Connecting to {0} {1}", Server, Port);
			// Cleans up any previous socket. Errors from closing an already broken connection are
			// ignored.
			if (_client != null) {
				try {
					_stream.Close();
					_client.Close();
					_stream.Dispose();
				}
				catch {}
			}
			
			// The TcpClient constructor connects synchronously and throws SocketException on
			// failure.
			_client = new TcpClient(Server, Port);
			_stream = _client.GetStream();

			// The AUTH handshake runs through Send and Receive. This works because the new socket
			// already reports Connected, so VerifyConnection does not reconnect again.
			if (!ValidateClient())
				throw new NotValidatedException();

			// After a reconnect, the server is told the previously set user again.
			if (User != null)
				SetUser(User);
		}
		
		protected void Disconnect()
		{
			Log.Log.Verbose("Disconnecting");
			// Taking both locks waits for any read or write in progress before closing. The reader
			// thread calls this while already holding _receiveLock, which works because Monitor
			// locks are re-entrant.
			lock (_receiveLock) {
				lock (_sendLock) {
					_stream?.Close ();
					_client?.Close ();
				}
			}
		}//Disconnect
		
		TcpClient _client = null;
		NetworkStream _stream = null;
		
		Thread _bgReader = null;

		void BgReader() {
			// Polls every 250 ms instead of blocking on the stream, so the socket is only read
			// once DataAvailable reports bytes.
			TimeSpan sleep = TimeSpan.FromMilliseconds (250);
			while (true)
			{
				System.Threading.Thread.Sleep (sleep);
				
				lock (_receiveLock) {
					try {
						// Reads the response from the server
						if (HasPendingResponse) {
							var response = Response.Deserialize (_stream);
							lock (_queueLock) {
								// Push messages skip the reply queue and do not wake a waiting
								// Receive. The continue leaves the lock and goes on to the next
								// poll.
								if (response.Push) {
									_pushResponses.Enqueue (response);
									continue;
								}
								_responses.Enqueue (response);
								_responseReceived.Set ();
							}
						}
						
					} catch (Exception ex) when (ex is SocketException || ex is IOException || ex is ObjectDisposedException) {
						// Socket, I/O and disposed-stream errors close the connection, so the next
						// VerifyConnection reconnects.
						Log.Log.Error ("Error reading from socket, connection terminated", ex);
						Disconnect ();
					} // try read
				}// lock
			}//while
		}//BgReader
		
		Thread _pushInvoker = null;
		
		void PushInvoker() {
			TimeSpan sleep = TimeSpan.FromMilliseconds (250);
			while (true)
			{
				System.Threading.Thread.Sleep (sleep);
				// At most one push response is dispatched per 250 ms tick.
				if (_pushResponses.Count <= 0) continue;
				
				Response r = null;
				lock (_queueLock) {
					r = _pushResponses.Dequeue ();
				}
				if (r != null) {
					// A connection-error push closes the socket before the subclass handles it, so
					// the next command reconnects.
					if (r.IsError && r.Error == RDServerCommon.ERROR_CONN) {
						Disconnect ();
					}
					
					// Runs on this thread rather than the reader, so a slow handler delays only
					// later push messages.
					ProcessPushResponse (r);
				}
			}
		}//PushInvoker
		
		protected bool VerifyConnection()
		{
			// can connect?
			if (!IsConnected) {
				Log.Log.Error ("Client-Server connection lost. Reconnecting.");
				// Only SocketException is turned into false; a NotValidatedException from Connect
				// propagates.
				try {
					Connect ();
				} catch (SocketException ex) {
					Log.Log.Error ("Unable to create Client-Server connection", ex);
					return false;
				}
			}
			
			// can send and recv
			try {
				// Reading DataAvailable throws on a failed socket, and this probe relies on that;
				// the value itself is unused.
				var avail = _stream.DataAvailable;
					if (_stream.CanRead && _stream.CanWrite)
						return true;
			} catch (SocketException ex){}
			
			Log.Log.Error ("Stream cannot be read. Reconnecting.");
			
			// When the stream is unusable, the connection is fully reset: close, reconnect (which
			// runs the AUTH handshake again) and resend the user id.
			try {
				Disconnect ();
				Connect ();
				SetUser (User);
			} catch (SocketException ex) {
				Log.Log.Error ("Unable to create Client-Server connection", ex);
				return false;
			}
			return true;
		}//verifyconnection
		
		protected Response Receive()
		{
			if (!VerifyConnection ())
				return new Response() { Error = RDServerCommon.ERROR_CONN };
			
			// Waits only when nothing is queued, so a reply already in the queue returns at once.
			// The count is checked again under the lock because the reader may be enqueuing.
			if (_responses.Count == 0) {
				_responseReceived.WaitOne (TCP_TIMEOUT_MILLISECONDS);
			}
			
			if (_responses.Count > 0) {
				lock (_queueLock) {
					if (_responses.Count > 0) {
						Log.Log.Verbose ("RDClient::Receive dequeue");
						return _responses.Dequeue ();
					}
				}
			}
			
			Log.Log.Verbose ("RDClient::Receive() timeout");
			// A timeout is reported as an error Response rather than an exception, so callers see
			// IsError true.
			return new Response() { Error = RDServerCommon.ERROR_TIMEOUT };
		}//Receive
		
		protected void Send(Request data)
		{
			// Unlike Receive, a failed connection here throws.
			if (!VerifyConnection ()) 
				throw new Exception ("Unable to connect to Server. Check your internet connection and try again.");
				
			lock (_sendLock) {
				// When the stream is null or not writable, nothing is sent, and the caller's
				// following Receive ends by timeout after 10 s.
				if (_stream != null && _stream.CanWrite) {
					Log.Log.Debug ("Sending Request {0}", data.Command);
					_responseReceived.Reset();
					data.Serialize (_stream);
					return;
				}
			}
		}

		protected bool HasPendingResponse {
			// This is true only when bytes are already buffered, which lets the reader poll
			// without blocking.
			get { return IsConnected && _stream != null && _stream.CanRead && _stream.DataAvailable; }
		}
		
		protected bool ValidateClient()
		{
			var r = new Request ();
			r.Command = "AUTH";
            // GameType is sent by its enum name and the push provider by its numeric value.
            r.Parameters = string.Format("GameType={0}&PushProvider={1}", GameType.ToString(), (int)PushProvider.Google);
			Send (r);
			return !Receive ().IsError;
		}

        #region Notifications/Push registration
        /// <summary>
        /// Sends the prebuilt registration query string unchanged. An error reply is logged and
        /// gives false; otherwise the server's acknowledgement flag is the result.
        /// </summary>
        public bool RegisterDevice(String args)
        {
            var r = new Request();
            r.Command = "CDEVREG";
            r.Parameters = args;
            Send(r);
            var response = Receive();
            if (response.IsError)
            {
                Log.Log.Error("Unable to register device with server: " + response.Error);
                return false;
            }
            return response.Acknowledged;
        }

        public bool UnregisterDevice(String deviceToken)
        {
            var r = new Request();
            r.Command = "CDEVUNREG";
            r.Parameters = deviceToken;
            Send(r);
            var response = Receive();
            if (response.IsError)
            {
                Log.Log.Error("Unable to unregister device: " + response.Error);
                return false;
            }
            return response.Acknowledged;
        }
        #endregion

        #region User login/session
        public bool SetUser (RDUser user)
        {
            User = user;
            var r = new Request ();
            r.Command = "CUSERID";
			// A null user or a non-positive id is sent as "0".
			if (user == null || user.RDUserId <= 0) {
				r.Parameters = "0";
			} else {
				r.Parameters = user.RDUserId.ToString();
			}
            Send (r);
            var response = Receive ();
            return !response.IsError;
        }//SetUser
        #endregion

        #region Server Methods
		public ServerStatus GetServerStatus()
		{
			// Connects when needed; Start can throw the same exceptions as Connect.
			if(!IsConnected)
				this.Start();
			
			Request r = new Request ();
            r.Command = "CSTATUS";
			
			Send (r);
			Response response = Receive();
			
			ServerStatus status = new ServerStatus()
			{
				Online = response != null && !response.IsError,
			};
			// A successful reply must hold MinVersion and CurrentVersion as integer strings, or
			// the indexer or Int32.Parse throws. Status is optional.
			if(status.Online)
			{
				if(response.ContainsKey("Status"))
					status.Status = response["Status"];
				
				status.MinVersion = Int32.Parse(response["MinVersion"]);
				status.CurrentVersion = Int32.Parse(response["CurrentVersion"]);
			}
			
			return status;
		}
        #endregion

        #region User Methods
		public Response AuthenticateUser(string email, string password)
		{
			var r = new Request () { 
				Command = "CAUTH"
			};
			// Values are URL-encoded; for example, a space in an email becomes "+" and "@" becomes
			// "%40". The v value is always 1.
			r.Parameters = String.Format ("e={0}&p={1}&v={2}", WebUtility.UrlEncode(email), WebUtility.UrlEncode(password), 1);
            Send(r);
			return Receive ();
		}
		
		public Response LoginUser(string email, string password, string nickname=null, string deviceuid=null)
		{
			var r = new Request () { 
				Command = "CLOGIN"
			};
            // GameType is sent as its numeric value, and u and duid are appended only when given.
            r.Parameters = string.Format("g={0}&e={1}&p={2}", (int)GameType, WebUtility.UrlEncode(email), WebUtility.UrlEncode(password));
            if (nickname != null) r.Parameters += "&u=" + WebUtility.UrlEncode(nickname);
            if (deviceuid != null) r.Parameters += "&duid=" + WebUtility.UrlEncode(deviceuid);
            Send(r);
            return Receive();
		}

        public Response GetUserFrom(string nickname=null, string fbid=null)
		{
			var r = new Request () { 
				Command = "CUSERINFO"
			};
            // A nickname takes precedence over fbid. With neither, Parameters stays null and the
            // request carries only the command.
            if (nickname != null)
                r.Parameters = "u=" + nickname;
            else if (fbid != null)
                r.Parameters = "fbid=" + fbid;
            Send(r);
			return Receive ();
		}

        public Response LinkFacebookAccount(string fbid)
        {
            var r = new Request()
            {
                Command = "CAUTH"
            };
            // Uses the same CAUTH command as AuthenticateUser, but with only an fbid parameter.
            r.Parameters = "fbid=" + fbid;
            Send(r);
            return Receive();
        }//LinkFacebookAccount

        #endregion

        #region Game Methods
		public Response GetGameList(bool all)
		{
			var r = new Request ()
			{
				Command = "CGAMELIST"
			};
			// The c value selects either all games or only current ones.
			r.Parameters = String.Format ("c={0}&g={1}", all ? "all" : "current", (int) GameType);
			Send(r);
			return Receive ();
		}

        public Response CheckNickname(string nickname)
        {
            var r = new Request()
            {
                Command = "CCHECKNICK"
            };
            r.Parameters = "u=" + nickname;
            Send(r);
            return Receive();
        }//CheckNickname
        #endregion

		public Response CreateGameWith(String opponent)
		{		
			var r = new Request () { Command = "CCGAME" };
			r.Parameters = String.Format ("o={0}", opponent);
			Send(r);
			var response = Receive ();
			
			// Unlike the other commands, an error reply is logged and turned into null rather than
			// returned.
			if(response.IsError)
				Log.Log.Error(String.Format("Error {0}",response.Error));
			else 
				return response;
			
			return null;
		}
		
		public Response SubmitForfeit(string gameuid)
		{
			var r = new Request () { Command = "CFORFEIT" };
			r.Parameters = "gameuid=" + gameuid;
			Send (r);
			var response = Receive ();
			return response;
		}//SubmitForfeit
		
		public Response MarkEndAsSeen(string gameuid)
		{
			var r = new Request () { Command = "CENDSEEN" };
			r.Parameters = "gameuid=" + gameuid;
			Send (r);
			return Receive ();
		}
		
		public Response DeclineGame(string gameuid)
		{
			var r = new Request () { Command = "CDECLINE" };
			r.Parameters = "gameuid=" + gameuid;
			Send (r);
			return Receive ();
		}
		
	}
}
