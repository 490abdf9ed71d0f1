using GALMEZA.ChineseBrokerCompliance;
using GALMEZA.Common;
using GALMEZA.Extension.DependencyInjection;
using GALMEZA.Service.AutoSell;
using GALMEZA.Service.DataExport;
using GALMEZA.Service.Market;
using GALMEZA.Service.Market.Sf.ServerImp;
using GALMEZA.Service.Market.Sf.SfMarketServer;
using GALMEZA.Service.ProLoginManage.ProLoginManageServer;
using GALMEZA.Service.ProLoginManage.ServerImp;
using GALMEZA.Service.ProOmsMiddle.DealerBossCompair;
using GALMEZA.Service.ProOmsMiddle.ProOmsMiddleDataCache;
using GALMEZA.Service.ProOmsMiddle.ProOmsMiddleManage;
using GALMEZA.Service.ProOmsMiddle.ProOmsMiddleServer;
using GALMEZA.Service.ProOmsMiddle.ServerImp;
using GALMEZA.Service.RiskMgt.HsRiskServer;
using GALMEZA.Service.RiskMgt.ServerImp;
using GALMEZA.Service.Storage;
using GALMEZA.Service.Storage.Quant;
using GALMEZA.Service.Storage.Remote;
using GALMEZA.Service.Trade.Abstract;
using GALMEZA.Service.Trade.Abstract.Interface;
using GALMEZA.Service.TradeOpenApi;
using GALMEZA.Service.TradeOpenApi.Login;
using GALMEZA.Service.TradeOpenApi.ServerImp;
using GALMEZA.Service.UserInfo;
using GALMEZA.Service.VTrade;
using GALMEZA.UI.Core;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using VTradePro.App_Code.Global;
using VTradePro.Global;

namespace VTradePro
{
    /// <summary>
    /// 依赖注入的组合根
    /// </summary>
    public class Startup
    {
        public IServiceCollection ConfiguareSeriveces(IServiceCollection services)
        {
            // 期货行情（gRPC），地址取自 FutureMarket 配置
            services.AddFutureMarket(options =>
            {
                options.QueryHost = GetEndPoint("QUERY_URL", "QUERY_PORT");
                options.SubscibeHost = GetEndPoint("SUBSRIBE_URL", "SUBSRIBE_PORT");
            });

            services.AddSingleton<IClock, Clock>();
            services.AddSingleton<ISymbolDataService, SymbolDataService>();
            services.AddSingleton<ISetDataService, SetDataService>();
            services.AddSingleton<IQuantFrmSetService, QuantFrmSetService>();
            services.AddSingleton<IIpCheckServer, IpCheckServer>();
            services.AddSingleton<IUserInforService, UserInforService>();
            services.AddSingleton<IPriceWarnMonitorService, MarketMonitorService>();
            services.AddSingleton<IL2AutoSellPlaceOrderServer, L2AutoSellPlaceOrderServer>();

            services.AddSingleton<IProOmsMiddleClient, ProOmsMiddleClient>();
            services.AddSingleton<IProOmsMiddleDataCacheServer, ProOmsMiddleDataCacheServer>();
            services.AddSingleton<IProOmsMiddleServerIo, ProOmsMiddleServerIo>();
            services.AddSingleton<IProOmsMiddleManageServer, ProOmsMiddleManageServer>();
            services.AddSingleton<IDealerBossCompairServer, DealerBossCompairServer>();
            services.AddSingleton<IProLoginManageClient, ProLoginManageClient>();
            services.AddSingleton<IProLoginManageServerIo, ProLoginManageServerIo>();
            services.AddSingleton<IHsRiskClient, HsRiskClient>();
            services.AddSingleton<IHsRiskServerIo, HsRiskServerIo>();
            services.AddSingleton<ISfMarketClient, SfMarketClient>();
            services.AddSingleton<ISfMarketServerIo, SfMarketServerIo>();
            services.AddSingleton<IApiLoginService, ApiLoginService>();
            services.AddSingleton<IAnalyzeMsg, AnalyzeMsg>();
            services.AddSingleton<IApiServerTcp, ApiServerTcp>();

            // 条件单：股票与期货各一个服务，按 "Stock"/"Futures" 取用
            services.AddSingleton<IConditionOperate, ConditionOperate>();
            services.AddSingleton(sp => new StockConditionsService(new StockMarketMonitor(), sp.GetRequiredService<IConditionOperate>()));
            services.AddSingleton(sp =>
            {
                var futuresMarket = sp.GetRequiredService<IFuturesMarketService>();
                return new FuturesConditionsService(futuresMarket, new FuturesMarketMonitor(futuresMarket), sp.GetRequiredService<IConditionOperate>());
            });
            services.AddSingleton<Func<string, IConditionService>>(sp => name => name == "Futures"
                ? (IConditionService)sp.GetRequiredService<FuturesConditionsService>()
                : sp.GetRequiredService<StockConditionsService>());

            services.AddSingleton<AlarmSetting>();

            // 本程序的窗体，生存期取自 InjectForm，未标注的每次取用新建
            foreach (Type type in Assembly.GetExecutingAssembly().GetTypes()
                .Where(t => typeof(Form).IsAssignableFrom(t) && t.IsPublic && !t.IsAbstract))
            {
                var inject = type.GetCustomAttribute<InjectFormAttribute>();
                if (inject != null && inject.Lifetime == FormLifetime.Singleton)
                {
                    services.AddSingleton(type);
                }
                else
                {
                    services.AddTransient(type);
                }
            }
            return services;
        }

        private static IPEndPoint GetEndPoint(string urlKey, string portKey)
        {
            string host = ConfigHelper.GetConfig("FutureMarket", urlKey);
            return new IPEndPoint(Dns.GetHostAddresses(host)[0], int.Parse(ConfigHelper.GetConfig("FutureMarket", portKey)));
        }
    }

    /// <summary>
    /// 组件（IModule）通过容器取服务
    /// </summary>
    public static class ModuleDIContainer
    {
        private static IServiceProvider container;

        public static IServiceProvider SetIModuleDIContainer(this IServiceCollection services)
        {
            container = services.BuildServiceProvider();
            return container;
        }

        public static T GetRequiredService<T>(this IModule module)
        {
            return container.GetRequiredService<T>();
        }
    }
}
