using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Projects;
using JalvaDor.Core;

namespace JalvaDor.Tests
{
    // What the test classes share: the program composed as ChassisService composes it, a new connection, and the ports of the test servers.
    static class TestHost
    {
        public static ChassisService Compose()
        {
            var result = new ChassisService { CommandLineArguments = new[] { "/install" } };
            result.LoadPackages();
            return result;
        }

        /// <summary>A new connection in a new workspace.</summary>
        public static IProject NewProject(this IComponentCompositionService composition)
        {
            var projects = composition.Resolve<IProjectService>();
            return projects.CreateProject(projects.CreateSolution().RootFolder);
        }

        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>Waits until a server listens on the port of 127.0.0.1 (or its process has ended).</summary>
        public static void WaitForPort(int port, Process process = null)
        {
            for (var until = DateTime.UtcNow.AddSeconds(30); DateTime.UtcNow < until && process?.HasExited != true; Thread.Sleep(200))
            {
                try { using (new TcpClient("127.0.0.1", port)) return; }
                catch (SocketException) { }
            }
            throw new TimeoutException("no server on port " + port);
        }
    }
}
