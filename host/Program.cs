using System;
using System.IO;
using System.Threading;
using Neo.Core;
using Stubs.SqlServer;

namespace FrameworkBO.Host
{
    /// <summary>
    /// The start: composes the server (<see cref="ServerHost.Start"/>) and runs until stopped.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            using (var stopped = new ManualResetEvent(false))
            using (ServerHost.Start(Console.Out))
            {
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stopped.Set(); };
                Console.WriteLine("Running; Ctrl+C stops.");
                stopped.WaitOne();
            }
            return 0;
        }
    }

    /// <summary>
    /// The server's composition, in one place that the start, the tests and tries call alike.
    /// </summary>
    public sealed class ServerHost : IDisposable
    {
        public IDataStore DataStore { get; private set; }

        public static ServerHost Start(TextWriter log)
        {
            var server = new ServerHost { DataStore = new InMemoryDataStore() };
            ObjectContext.DefaultDataStore = server.DataStore;
            log.WriteLine("Data store: in-memory stand-in for SQL Server.");
            log.WriteLine("FrameworkBO server started.");
            return server;
        }

        public void Dispose()
        {
        }
    }
}
