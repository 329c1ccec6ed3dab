// Runs the stand-in servers on their own, until a line is read from standard input.
using var server = new StandInServers.GameServer();
server.Start();
Console.WriteLine("game server and passport: " + server.Url);
Console.ReadLine();
