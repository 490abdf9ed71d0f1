// Stand-ins, on 127.0.0.1 only, for the servers the client talks to: the login, trade and middle-office
// servers of this folder and the market-data servers of Market/, each on the port VTradePro/App.config points it at.
// "StandIns.exe" runs them until stopped; "StandIns.exe --write-files" writes the client's local start files and exits.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string dataDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
            try
            {
                if (args.Contains("--write-files"))
                {
                    Market.MarketData.Load(dataDir);
                    Store.Load(dataDir);
                    LocalFiles.Write();
                    return 0;
                }
                Market.MarketServers.Start(dataDir);
                Store.Load(dataDir);
                JObject ports = (JObject)Store.Config["ports"];
                PassportServer.Start((int)ports["H2"]);
                TradeLoginServer.Start((int)ports["H9"]);
                StockTradeServer.Start((int)ports["H10"]);
                RiskLoginServer.Start((int)ports["H11"]);
                HsRiskServer.Start((int)ports["H12"]);
                RiskMgtServer.Start((int)ports["H13"]);
                OmsMiddleServer.Start((int)ports["H14"]);
                LoginManageServer.Start((int)ports["H15"]);
                UserInfoServer.Start((int)ports["H16"]);
                FuturesTradeServer.Start((int)ports["H19"], (int)ports["H19login"]);
                UpdaterServer.Start((int)ports["H21"]);
                NetUtilServer.Start((int)ports["H22"]);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("stand-ins failed to start: " + ex);
                return 1;
            }
            Console.WriteLine("stand-ins running; stop with Ctrl+C");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
