/*
 * Runs the AppServer executable under mono on a loopback port that the constructor picks once,
 * from a listener bound to port 0. Start blocks until the first output line begins with
 * "listening". Dispose closes standard input, which ends the process's read loop, and waits for it
 * to exit, so Restart can reuse Address.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace KNmPeusaBD.Tests
{
    /// <summary>Runs the stand-in application server under Mono on a free loopback port.</summary>
    public sealed class AppServerFixture : IDisposable
    {
        public const string User = "usuario", Password = "clave", Service = "KNmPeusa";
        public readonly string Address;
        Process server;

        public AppServerFixture()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Address = "localhost:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Start();
        }

        void Start()
        {
            string bin = AppContext.BaseDirectory;
            // For a base directory ending in bin/Debug/<framework>/ this yields Debug, so the
            // AppServer build of the same configuration is started.
            string configuration = new DirectoryInfo(bin).Parent.Name;
            string exe = Path.GetFullPath(Path.Combine(bin, "../../../../stubs/AppServer/bin", configuration, "net48/AppServer.exe"));
            server = Process.Start(new ProcessStartInfo("mono", $"{exe} {Address} {Service} {User} {Password}")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            });
            string line = server.StandardOutput.ReadLine();
            if (line == null || !line.StartsWith("listening")) throw new InvalidOperationException("stand-in did not start: " + line);
            // The remaining output is drained in the background so the process never blocks on a
            // full pipe while it logs requests.
            server.StandardOutput.ReadToEndAsync();
        }

        /// <summary>Stops the stand-in, which drops every session, and starts it again on the same port.</summary>
        public void Restart()
        {
            Dispose();
            Start();
        }

        public void Dispose()
        {
            server.StandardInput.Close();
            server.WaitForExit();
        }
    }
}
