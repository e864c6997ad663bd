// Stand-in for the owner API server and its sign-in.
// Usage: dotnet run --project stubs/OwnerApi [-- PORT [DATAFILE]]   (port 4443 by default)
using System;
using System.Threading;
using OwnerApi;

int port = args.Length > 0 ? int.Parse(args[0]) : 4443;
string dataFile = args.Length > 1 ? args[1] : OwnerApiServer.DefaultDataFile;
var server = new OwnerApiServer(dataFile);
string address = server.Start(port);
Console.WriteLine("owner API stand-in on " + address + " - account " + server.Email + " / " + server.Password + ", token " + server.Token);
Thread.Sleep(Timeout.Infinite);
