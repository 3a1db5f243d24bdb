// This program stands in for SQL Server, which cannot run here: a TDS server on 127.0.0.1 that runs T-SQL on SQLite.
// Usage: dotnet run --project stubs/SqlServer -- --port 14330 --data path/to/file.db --schema src/TORSATRA/Database
// (--schema may be given several times, each a folder of *.sql files run in ordinal file-name order, or a file).
// The T-SQL subset it runs is described at the top of TSqlEngine.cs.
using System;
using System.Collections.Generic;
using System.Threading;

namespace SqlServerStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 14330;
            string data = "standin.db";
            var schema = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[++i]); break;
                    case "--data": data = args[++i]; break;
                    case "--schema": schema.Add(args[++i]); break;
                    default:
                        Console.Error.WriteLine("usage: SqlServerStandIn --port N --data file.db [--schema folder-or-file ...]");
                        return 2;
                }
            }
            using var server = TdsServer.Start(port, data, schema.ToArray());
            Console.WriteLine("listening on 127.0.0.1:" + server.Port);
            Console.Out.Flush();
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
            stop.Wait();
            return 0;
        }
    }
}
