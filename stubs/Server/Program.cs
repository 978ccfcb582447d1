// Stand-in for the RENSARIX app's remote server, written for this project: the app's real server
// cannot be had, so this small program serves what BaseService and its subclasses send and read
// (login, push registration, quizzes, notifications) from its own data file, on 127.0.0.1 only.
//
//   dotnet run --project stubs/Server -- [--port 5080] [--data sample-data.json]
//       [--user mobileApp] [--password <API_PASSWORD>] [--token-minutes 60 | --token-seconds N]
using System;
using RENSARIX.Server;

ServerOptions options;
try { options = ServerOptions.Parse(args); }
catch (ArgumentException e)
{
    Console.Error.WriteLine(e.Message);
    Console.Error.WriteLine("usage: --port N --data FILE --user NAME --password PASS --token-minutes N | --token-seconds N");
    return 2;
}
var app = ServerApp.Create(options, Console.Out);
Console.WriteLine($"RENSARIX stand-in server on http://127.0.0.1:{options.Port}/v1 (data {options.DataPath})");
app.Run();
return 0;
