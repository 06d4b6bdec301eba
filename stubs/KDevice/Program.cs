// Starts the stand-in unit (see Unit.cs) from the command line.
using System;
using System.Threading;

namespace KDevice
{
    /// <summary>
    /// Reads the options in order, each value from the next argument; an unknown option prints a
    /// message and returns before the unit starts, otherwise the unit starts and the main thread
    /// blocks forever.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// KDevice.exe [--model PIP-4] [--port 50000] [--serial PATH] [--protocol P3000|P2000|PLumens|PLumens747|PLumens728]
        /// [--no-ethernet] [--security] [--user NAME:PASSWORD]...
        /// </summary>
        static void Main(string[] args)
        {
            Unit unit = new Unit();
            int port = 50000;
            string serial = null;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--model": unit.Model = args[++i]; break;
                    case "--port": port = int.Parse(args[++i]); break;
                    case "--serial": serial = args[++i]; break;
                    case "--protocol": unit.Protocol = args[++i]; break;
                    case "--no-ethernet": unit.Ethernet = false; break;
                    case "--security": unit.Security = true; break;
                    case "--user":
                        string[] user = args[++i].Split(':');
                        unit.Users[user[0]] = user[1];
                        break;
                    default:
                        Console.WriteLine("Unknown argument " + args[i]);
                        return;
                }
            }
            unit.Start(port, serial);
            Console.WriteLine("{0} unit ({1}) on 127.0.0.1:{2} UDP and TCP{3}", unit.Model, unit.Protocol, port,
                serial == null ? "" : " and " + serial);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
