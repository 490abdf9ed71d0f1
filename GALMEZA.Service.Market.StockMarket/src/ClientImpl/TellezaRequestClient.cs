using GALMEZA.Common;
using GALMEZA.Common.Logs;
using GALMEZA.Service.Market.StockMarket.ClientAbstract;
using GALMEZA.Service.Market.StockMarket.Model;
using System;
using System.Text;

namespace GALMEZA.Service.Market.StockMarket.ClientImpl
{
    public sealed class TellezaRequestClient : TellezaTcpClient, ITellezaRequestClient
    {
        public override string ClientName => "查询客户端";

        /// <summary>
        /// Options come from the "RenvaVan" config section; the agent key is UTF-8 encoded into the
        /// signing key, and AppType must fit in a short or Convert.ToInt16 throws here.
        /// </summary>
        public TellezaRequestClient() : base(new TellezaTcpOption()
        {
            AppType = Convert.ToInt16(ConfigHelper.GetConfig("RenvaVan", "Renvavan_Open_AppType")),
            SellChannel = ConfigHelper.GetConfig("RenvaVan", "Renvavan_Open_SellChannel"),
            SellClient = ConfigHelper.GetConfig("RenvaVan", "Renvavan_Open_SellClient"),
            Signkey = Encoding.UTF8.GetBytes(ConfigHelper.GetConfig("RenvaVan", "Renvavan_Interface_AgentKey"))
        }, Logger.Singleton)
        {

        }
    }

}
