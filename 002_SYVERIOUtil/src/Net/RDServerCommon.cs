/*
 * Constants shared with the game server protocol: the host and ports, acknowledgement codes,
 * command names and numbered error codes. Commands are short strings that begin with "C". Error
 * codes are grouped by their hundreds digit: 1xx connection, 2xx command processing, 3xx sign-in
 * and account, 4xx games, and 5xx device registration.
 */
namespace SYVERIO.Util.Net
{
	public static class RDServerCommon {
		/// <summary>
		/// ACK_OK and ACK_END use the same strings as ERROR_CONN and ERROR_TIMEOUT, so a bare "100"
		/// or "101" has meaning only in its context.
		/// </summary>
		public const string
			NOOP								= "0",
			ACK_OK								= "100",
			ACK_END								= "101";

		public const string HOST_NAME = "game-server.example";
		public const int PORT_RD = 23230;
		public const int PORT_OM = 23232;
		public const int ACK_TIMEOUT = 5;

		public const string VALIDATE = "AUTH";

		public const int MIN_COMMAND_SIZE = 3;

		public const string COMMAND_END			= "CEND";

		public const string COMMAND_LOGIN		= "CLOGIN";
		public const string COMMAND_AUTH		= "CAUTH"; 
		public const string COMMAND_USERID   = "CUSERID";

		public const string COMMAND_CREATE_GAME  = "CCGAME";

		public const string COMMAND_FORFEIT_GAME  = "CFORFEIT";
		public const string COMMAND_DECLINE_GAME  = "CDECLINE";
		public const string COMMAND_GAMELIST = "CGAMELIST";

		public const string COMMAND_CHECK_NICK = "CCHECKNICK";

		public const string COMMAND_ENDSEEN = "CENDSEEN"; 
		public const string COMMAND_DEVICE_REGISTER = "CDEVREG";
		public const string COMMAND_DEVICE_UNREGISTER = "CDEVUNREG";
		public const string COMMAND_USERINFO = "CUSERINFO";

		public const string COMMAND_SERVER_STATUS = "CSTATUS";

		public const string ERROR_CONN									= "100"; // Couldn't connect to the server
		public const string ERROR_TIMEOUT								= "101"; // Timed out waiting for command

		/// <summary>
		/// 200 is the general processing error, and 201 to 204 reject the command itself or its
		/// parameters.
		/// </summary>
		public const string ERROR_PROCESSING						= "200";
		public const string ERROR_INVALID_COMMAND				= "201";
		public const string ERROR_MALFORMED_COMMAND			= "202";
		public const string ERROR_NOT_IDENTIFIED				= "203";
		public const string ERROR_INVALID_PARAMETER			= "204";

		/// <summary>
		/// 300 is the general authentication error, and 301 to 309 are its specific cases.
		/// </summary>
		public const string ERROR_AUTH									= "300";
		public const string ERROR_AUTH_INVALID_PASSWORD   = "301";
		public const string ERROR_AUTH_USERNAME_ALPHA		  = "302";
		public const string ERROR_AUTH_USERNAME_LENGTH		= "303";
		public const string ERROR_AUTH_PASSWORD_BLANK			= "304";
		public const string ERROR_AUTH_INVALID_EMAIL			= "305";
		public const string ERROR_AUTH_USERNAME_EXISTS		= "306";
		public const string ERROR_AUTH_EMAIL_NEXISTS			= "307";
		public const string ERROR_AUTH_USERNAME_NEXISTS  	= "308";
		public const string ERROR_AUTH_USERNAME_BLANK			= "309";

		/// <summary>
		/// 400 is the general game error, and 401 to 405 are its specific cases.
		/// </summary>
		public const string ERROR_GAME									= "400";
		public const string ERROR_GAME_NO_UUID					= "401";
		public const string ERROR_GAME_NO_RANDOM_OPP		= "402";
		public const string ERROR_GAME_NO_FORFEIT				= "403";
		public const string ERROR_GAME_NO_DECLINE				= "404";
		public const string ERROR_GAME_NOT_EXISTS				= "405";

		public const string ERROR_DEVICE_REGISTER_FAIL  = "500";
		public const string ERROR_DEVICE_UNREGISTER_FAIL= "501";
	}
}
