using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using KGnCordeBD;
using Xunit;

namespace KGnCordeBD.Tests
{
    /// <summary>The stand-in application server, built by the solution and run with mono on a free loopback port.</summary>
    public sealed class StandIn : IDisposable
    {
        public readonly string Port;
        Process server;

        public StandIn()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
            // Port 0 lets the system pick a free port; the listener is released so that the server
            // can bind the port.
            listener.Stop();
            Start();
        }

        public void Start()
        {
            var root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "KGnCordeBD.slnx"))) root = Path.GetDirectoryName(root.TrimEnd('/'));
            // Takes the most recently written build found under bin, whatever its configuration
            // folder.
            var exe = Directory.GetFiles(Path.Combine(root, "stubs/KGnCordeWCF/bin"), "KGnCordeWCF.exe", SearchOption.AllDirectories)
                .OrderBy(File.GetLastWriteTime).Last();
            // Standard input is redirected and left open because the server runs until its input
            // closes.
            server = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" {Port}") { RedirectStandardInput = true, RedirectStandardOutput = true });
            var line = server.StandardOutput.ReadLine();
            // Blocks until the server prints its address after host.Open, so no test connects
            // early; null means the process exited.
            if (line == null || !line.StartsWith("listening")) throw new InvalidOperationException("the stand-in did not start: " + line);
        }

        public void Stop()
        {
            server.Kill();
            // Waits for exit so that a following Start does not race the old process for the port.
            server.WaitForExit();
        }

        /// <summary>Connects and logs in as the desktop client does.</summary>
        public KGnCorde Connect()
        {
            var corde = new KGnCorde();
            corde.Set_Appserver("localhost", Port);
            Assert.Equal(0, corde.ProgramLogin(new object[] { "admin", "admin" }, out _, out _));
            return corde;
        }

        public void Dispose() => Stop();
    }

    [CollectionDefinition("stand-in")]
    public class StandInCollection : ICollectionFixture<StandIn> { }
}
