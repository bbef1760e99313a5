// The host's part: starts the server stand-in on 127.0.0.1, points the app's server setting at
// it and runs MainActivity on the console host of the Android stand-in.
using System;
using Android.App;
using EvtaVo;
using EvtaVo.Server;

using (var server = new StandInServer())
{
    server.Start();
    Environment.SetEnvironmentVariable("EVTAVO_SERVER", server.Address);
    Console.WriteLine("server stand-in at " + server.Address);
    return ConsoleHost.Run<MainActivity>();
}
