// The stand-ins' host: `dotnet run --project stubs [sqlPort] [weChatPort]` starts the SQL Server stand-in
// (default port 14330) and the WeChat API stand-in (default port 18080) and waits until killed.
using System;
using System.Threading;

namespace CydeDex.Stubs
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            int sqlPort = args.Length > 0 ? int.Parse(args[0]) : 14330;
            new SqlServerStandIn(sqlPort).Start();
            int weChatPort = args.Length > 1 ? int.Parse(args[1]) : 18080;
            new WeChatStandIn(weChatPort).Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + sqlPort);
            Console.WriteLine("WeChat API stand-in listening on http://127.0.0.1:" + weChatPort);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
