/*
 * Caches quote data for self-selected symbols, with one setter per market: one for Hong Kong
 * stocks and one for futures. Predicter picks a setter from a symbol's type code. GetStockInfo
 * creates a cache entry the first time a symbol is seen, then requests basic data, statistics and
 * tick subscriptions for it. The self-selected list itself lives in CurrentInfo.Instance. Market
 * callbacks write the newest price into the cached StockInfo and report it through
 * CurrentInfo.RaiseNewestPriceChanged. The futures setter checks symbols against a product table
 * that RefreshFutrueInfo loads from the futures market service.
 */
using GALMEZA.Common;
using GALMEZA.Common.Logs;
using GALMEZA.FutureMarket.Protubuf;
using GALMEZA.Service.Market;
using GALMEZA.Service.Market.FuturesMarket;
using GALMEZA.Service.Market.StockMarket;
using GALMEZA.Service.Model;
using GALMEZA.Service.Storage;
using GALMEZA.StockLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace GALMEZA.Service.DataExport
{
    public abstract class InfoSetter
    {
        /// <summary>
        /// Filled once by the static constructor. A caller can run Predicter on each setter to find
        /// the one for a symbol.
        /// </summary>
        public static readonly List<InfoSetter> SetterList;
        /// <summary>
        /// Cache keyed by symbol, one per setter. Subscriptions are built from its keys, so it must
        /// hold the symbol before SubTos runs.
        /// </summary>
        public readonly Dictionary<string, StockInfo> TotalStock = new Dictionary<string, StockInfo>();
        /// <summary>
        /// Certificates from the last subscriptions. Each new subscription receives the previous
        /// one, and UnsubscribMsg releases them.
        /// </summary>
        protected ISubscribeCert TosSubscribeResult;
        protected ISubscribeCert TosAfSubscribeResult;
        protected ISubscribeCert TosBfSubscribeResult;

        static InfoSetter()
        {
            SetterList = new List<InfoSetter>
            {
                 new InfoSetterHKStock(),
                 new InfoSetterFuture(),
            };
        }

        public abstract void GetStockBasicData(string symbol, Action<object, object> get);
        public abstract void GetStatistics(string symbol = null);
        public abstract void SubTos(string symbol);

        /// <summary>
        /// The base version accepts any non-null symbol. The subclasses replace it with type-code
        /// ranges and do not check for null.
        /// </summary>
        public virtual bool Predicter(SymbolInfo s)
        {
            return s != null;
        }

        /// <summary>
        /// Existence check before adding a self-selected symbol. The base version accepts
        /// everything, and the futures setter narrows it.
        /// </summary>
        protected virtual bool IsInfoExist(string symbol)
        {
            return true;
        }

        /// <summary>
        /// 获得对应股票的数据
        /// </summary>
        public StockInfo GetStockInfo(SymbolInfo symbolInfo)
        {
            // On a cache miss, this creates the entry and starts every data request; on a hit, it
            // only returns the cached object.
            if (!TotalStock.TryGetValue(symbolInfo.Symbol, out StockInfo stockInfo))
            {
                var symbol = symbolInfo.Symbol;
                stockInfo = StockInfo.New(symbol);
                // Adds the entry before the requests, because their callbacks and SubTos look
                // symbols up in TotalStock.
                TotalStock.Add(symbolInfo.Symbol, stockInfo);
                GetStockBasicData(symbol, null);
                GetStatistics(symbol);
                // Passes the new symbol, but both overrides subscribe using all cached keys.
                SubTos(symbol);
            }
            return stockInfo;
        }

        /// <summary>
        /// 自选股中添加对应股票
        /// </summary>
        public void AddSelfSelctedStock(SymbolInfo symbolInfo)
        {
            var symbol = symbolInfo.Symbol;
            // A symbol that is already selected is left alone, and no event is raised.
            if (CurrentInfo.Instance.SelfSelectedStock.ContainsKey(symbol))
            {
                return;
            }

            // For futures, this rejects symbols missing from the loaded product table, so nothing
            // is cached or subscribed for them.
            if (!IsInfoExist(symbol))
            {
                return;
            }

            CurrentInfo.Instance.SelfSelectedStock.Add(symbol, GetStockInfo(symbolInfo));
            CurrentInfo.Instance.RaiseSelfSelectedEvent();
        }

        /// <summary>
        /// 添加或者移除对应的股票
        /// </summary>
        public void AddOrRemoveSelfSelctedStock(SymbolInfo symbolInfo)
        {
            var symbol = symbolInfo.Symbol;
            if (!IsInfoExist(symbol))
            {
                return;
            }

            if (CurrentInfo.Instance.SelfSelectedStock.ContainsKey(symbol))
            {
                CurrentInfo.Instance.SelfSelectedStock.Remove(symbol);
                // Removes the cache entry as well, so selecting the symbol again builds a new
                // StockInfo and requests its data again. Existing subscriptions are not changed
                // here.
                TotalStock.Remove(symbolInfo.Symbol);
            }
            else
            {
                CurrentInfo.Instance.SelfSelectedStock.Add(symbol, GetStockInfo(symbolInfo));
            }
            CurrentInfo.Instance.RaiseSelfSelectedEvent();
        }

        /// <summary>
        /// 更新自选股
        /// </summary>
        public void OnRefresh()
        {
            // Requests basic data again for every cached symbol, without a callback. The results
            // land in each StockInfo.Data.
            foreach (var stock in TotalStock)
            {
                GetStockBasicData(stock.Key, null);
            }
        }

        protected void RaiseNewestPriceChanged(StockInfo stockInfo, decimal newesPrice)
        {
            CurrentInfo.Instance.RaiseNewestPriceChanged(stockInfo, newesPrice);
        }

        public virtual void UnsubscribMsg()
        {
        }
    }

    /// <summary>
    /// 港股基本信息设置
    /// </summary>
    class InfoSetterHKStock : InfoSetter
    {
        private IMarketMsg market = HsMarket.Instance;

        public override bool Predicter(SymbolInfo s)
        {
            // Codes below 11000 go here. Codes from 11000 to below 20000 go to the futures setter,
            // and codes of 20000 and above match neither.
            return s.SymbolType.Code < 11000;
        }

        public override void GetStockBasicData(string symbol, Action<object, object> get)
        {
            if (!CurrentInfo.Instance.DicTotalStockJson.TryGetValue(symbol, out SymbolInfo item))
            {
                return;
            }

            var maket = MarketType.HK;//默认值
            // Type code 10001 is requested as HKIndex; every other code in this setter uses HK.
            if (item.SymbolType.Code == 10001)
            {
                maket = MarketType.HKIndex;
            }
            // Callback for basic data. It fills the cached entry only when the reply has a symbol
            // and a non-empty Highest value, then passes the entry to get.
            void hk(object obj, object obj2)//从obj里取出去 用get 返回
            {
                if (obj is HKStockInfo info)
                {
                    if (string.IsNullOrEmpty(info.Symbol))
                    {
                        return;
                    }

                    if (!string.IsNullOrEmpty(info.Highest))
                    {
                        if (TotalStock.TryGetValue(info.Symbol, out StockInfo stockInfo))
                        {
                            stockInfo.Data = info;
                            get?.Invoke(stockInfo, null);
                        }
                        return;
                    }

                    // An empty Highest causes the request to be sent again after a one-second
                    // blocking wait, with MarketType.HK, and this repeats until the value arrives.
                    Thread.Sleep(1000);
                    HsMarket.Instance.GetMsg(hk, MarketType.HK, info.Symbol, MsgType.BasicData);
                }
            }
            HsMarket.Instance.GetMsg(hk, maket, symbol, MsgType.BasicData);
        }

        public override void GetStatistics(string symbol)
        {
            // Ignores its argument and subscribes to statistics for all cached symbols as one
            // comma-joined string.
            HsMarket.Instance.SubscribeMsg(ReceiveStatistics, MarketType.HK, string.Join(",", TotalStock.Keys), MsgType.Statistics);
        }

        private void ReceiveStatistics(object obj, object obj2)
        {
            // Statistics only update symbols that are currently self-selected, and only with a
            // positive price.
            if (obj is StockInfo newstockInfo && CurrentInfo.Instance.SelfSelectedStock.ContainsKey(newstockInfo.Symbol))
            {
                var symbol = newstockInfo.Symbol;
                if (TotalStock.TryGetValue(symbol, out StockInfo stockInfo))
                {
                    if (newstockInfo.NewestPrice > 0)
                    {
                        stockInfo.NewestPrice = newstockInfo.NewestPrice;
                        RaiseNewestPriceChanged(stockInfo, newstockInfo.NewestPrice);
                    }
                }
            }
        }

        public override void SubTos(string symbol)
        {
            var symbols = string.Join(",", TotalStock.Keys.ToArray());

            // Each of the three tick feeds is resubscribed for all cached symbols, and the
            // previous certificate is passed in.
            TosSubscribeResult = market.SubscribeMsg(ReceiveTos, MarketType.HK, symbols, MsgType.TOS, TosSubscribeResult);
            TosAfSubscribeResult = market.SubscribeMsg(ReceiveTos, MarketType.HK, symbols, MsgType.TOSBatchAf, TosAfSubscribeResult);
            TosBfSubscribeResult = market.SubscribeMsg(ReceiveTos, MarketType.HK, symbols, MsgType.TOSBatchBf, TosBfSubscribeResult);
        }

        private void ReceiveTos(object obj, object obj2)
        {
            var symbol = obj2 as string;
            // obj2 carries the symbol and obj the tick list. Each tick raises an event, so the
            // last tick in the list sets the final price.
            foreach (GALMEZA.Service.Model.Tos mtos in (List<GALMEZA.Service.Model.Tos>)obj)
            {
                if (TotalStock.TryGetValue(symbol, out StockInfo stockInfo))
                {
                    var price = decimal.Parse(mtos.Price);
                    stockInfo.NewestPrice = price;
                    RaiseNewestPriceChanged(stockInfo, price);
                }
            }
        }

        public override void UnsubscribMsg()
        {
            market?.UnsubscribMsg(TosSubscribeResult);
            market?.UnsubscribMsg(TosAfSubscribeResult);
            market?.UnsubscribMsg(TosBfSubscribeResult);
        }
    }

    /// <summary>
    /// 期货基本信息设置
    /// </summary>
    class InfoSetterFuture : InfoSetter
    {
        /// <summary>
        /// Product table by symbol. It is static, so all futures setters share it, and
        /// RefreshFutrueInfo replaces it as a whole.
        /// </summary>
        private static Dictionary<string, FutureInfo> __DicFutureInfo = new Dictionary<string, FutureInfo>();
        private static IFuturesMarketService __FuturesMarketService;
        private static IFuturesMarketService FuturesMarketService
        {
            get
            {
                // Resolves the service from the DI provider on first use, then reuses it.
                return __FuturesMarketService ??
                    (__FuturesMarketService = DIprovider.GetService<IFuturesMarketService>());
            }
        }

        public static void RefreshFutrueInfo()
        {
            try
            {
                var allFutrueInfo = FuturesMarketService.RequestFutureInfo();
                // Builds a new dictionary and swaps it in only on success. A failed load keeps the
                // previous table.
                var dicFutureInfo = new Dictionary<string, FutureInfo>(StringComparer.Ordinal);

                if (allFutrueInfo != null)
                {
                    foreach (var futureInfo in allFutrueInfo)
                    {
                        // For duplicate symbols, the first entry wins.
                        if (!dicFutureInfo.ContainsKey(futureInfo.Symbol))
                        {
                            dicFutureInfo.Add(futureInfo.Symbol, futureInfo);
                        }
                    }
                }

                __DicFutureInfo = dicFutureInfo;
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error("期货行情接口,品种信息获取失败", ex);
            }
        }

        public override bool Predicter(SymbolInfo s)
        {
            // Accepts type codes from 11000 up to but not including 20000.
            return s.SymbolType.Code >= 11000 && s.SymbolType.Code < 20000;
        }

        protected override bool IsInfoExist(string symbol)
        {
            // A symbol counts as existing only when the product table has it, so the table must be
            // loaded before futures can be selected.
            return __DicFutureInfo.ContainsKey(symbol);
        }

        public override void GetStockBasicData(string symbol, Action<object, object> get)
        {
            // Fills Data straight from the product table, and only when the symbol is both in the
            // table and in the cache.
            if (__DicFutureInfo.TryGetValue(symbol, out FutureInfo item) && TotalStock.TryGetValue(symbol, out StockInfo stockInfo))
            {
                stockInfo.Data = item;
                get?.Invoke(stockInfo, null);
            }
        }

        public override void GetStatistics(string symbol = null)
        {
        }

        public async override void SubTos(string symbol)
        {
            try
            {
                //首次查询逐笔成交
                var tosList = await FuturesMarketService.RequestTosAsync(symbol);

                // Applies the first tick of an initial query so that a price shows before any push
                // arrives.
                if (tosList != null && tosList.Count() > 0)
                {
                    TosRecieved(symbol, tosList.First());
                }

                //订阅逐笔成交更新
                var tosSubscribe = new TosSubscribe(TosRecieved, TosSubscribeResult, TotalStock.Keys.ToArray());
                // Subscribes to ticks for all cached symbols, passing the previous certificate,
                // and keeps the new one.
                TosSubscribeResult = await FuturesMarketService.SubscribeTosAsync(tosSubscribe);
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error("期货逐笔成交订阅失败.合约:" + symbol, ex);
            }
        }

        private void TosRecieved(string symbol, GALMEZA.FutureMarket.Protubuf.Tos tosFutures)
        {
            if (tosFutures != null && TotalStock.TryGetValue(symbol, out StockInfo stockInfo))
            {
                // Converts the tick price to decimal for the cached entry and the event, and
                // ignores symbols no longer in the cache.
                decimal price = (decimal)tosFutures.Price;
                stockInfo.NewestPrice = price;
                RaiseNewestPriceChanged(stockInfo, price);
            }
        }

        public override void UnsubscribMsg()
        {
            // Starts the unsubscribe without awaiting it.
            FuturesMarketService?.UnsubscribeAsync(TosSubscribeResult);
        }
    }
}
