using System;
using ZallaFen;

namespace DataAnalyzerExample
{
    /// <summary>
    /// Opens a MariaDB/MySQL table in VelviDor, as an outside tool does: VelviDor must have been started once.
    /// Arguments: server database user password table
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 5)
            {
                Console.Error.WriteLine("usage: DataAnalyzerExample.exe server database user password table");
                return 2;
            }
            DataAnalyzer.daExecuteAnalyzer(DataAnalyzer.daConnectionType.MySqlOrMariaDb,
                sServerName: args[0], sDataSource: args[1], sUsername: args[2], sUserPassword: args[3], sTableName: args[4]);
            return 0;
        }
    }
}
