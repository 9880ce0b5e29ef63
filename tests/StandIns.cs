using System.Runtime.CompilerServices;
using CydeDex.Stubs;

namespace CydeDex.Tests
{
    /// <summary>
    /// Starts the SQL Server and WeChat stand-ins once for the test assembly, on the ports that
    /// App.config names.
    /// </summary>
    internal static class StandIns
    {
        [ModuleInitializer]
        internal static void Start()
        {
            new SqlServerStandIn(14330).Start();
            new WeChatStandIn(18080).Start();
        }
    }
}
