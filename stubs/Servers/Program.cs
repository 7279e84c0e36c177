// Stand-in servers' entry point: the HTTP stand-in (schedule, advisories feed, event logger) and the game server
// stand-in on 127.0.0.1. Arguments: [HTTP port (8080)] [game server port (RDServerCommon.PORT_RD)].
using System;
using System.Threading;
using Servers;
using SYVERIO.Util.Net;

var http = new HttpServer(args.Length > 0 ? int.Parse(args[0]) : 8080).Start();
var game = new GameServer(args.Length > 1 ? int.Parse(args[1]) : RDServerCommon.PORT_RD).Start();
Console.WriteLine("HTTP on http://127.0.0.1:{0}, game server on 127.0.0.1:{1}", http.Port, game.Port);
Thread.Sleep(Timeout.Infinite);
