/*
 * Keeps one process-wide store of the HK trading view: the self-selected stock list, positions
 * with live prices, pending orders, entrusts, fills, auto-sell records and the saved layout.
 * Requests go out through RiskMgtServer, HsTradeClient or HsMarket with a callback, and each
 * callback replaces the matching list, reshapes it and raises the matching event, so readers
 * should use the property or event payload after the event fires. Position and pending-order
 * refreshes are coalesced through a timestamp queue and a one-slot semaphore, so a burst of calls
 * becomes one query. Each position reply re-targets three tick subscriptions whose ticks update
 * price, market value and profit figures. The self-selected list is loaded from and saved to the
 * risk server, with codes checked against a lazily rebuilt symbol dictionary and handed to the
 * first InfoSetter whose predicate accepts them.
 */
namespace GALMEZA.Service.DataExport
{
    using Newtonsoft.Json.Linq;
    using GALMEZA.Common.Extends;
    using GALMEZA.Common.Logs;
    using GALMEZA.Service.Market;
    using GALMEZA.Service.Market.Abstract;
    using GALMEZA.Service.Market.FuturesMarket;
    using GALMEZA.Service.Market.StockMarket;
    using GALMEZA.Service.Market.StockMarket.Model;
    using GALMEZA.Service.Model;
    using GALMEZA.Service.RiskMgt;
    using GALMEZA.Service.Storage;
    using GALMEZA.Service.VTrade;
    using GALMEZA.Service.TradeModel.Hs.Oms;
    using GALMEZA.StockLibrary;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;

    public class CurrentInfo : IDisposable
    {
        /// <summary>
        /// Serializes GetPosition so concurrent replies replace Position and redo subscriptions one
        /// at a time.
        /// </summary>
        private object GetPositionObj = new object();
        /// <summary>
        /// Serializes GetCancelList replies.
        /// </summary>
        private object GetCancelListObj = new object();
        Service.VTrade.VTradeLogin vTradeLogin = Service.VTrade.VTradeLogin.GetInstance();

        /// <summary>
        /// Debounce windows in milliseconds: a pending-order refresh waits until its first request
        /// is older than 60 ms, a position refresh until older than 100 ms, unless more than five
        /// further requests pile up first.
        /// </summary>
        private double refreshCancelListTimeLimit = 60;
        private double refreshPositionTimeLimit = 100;
        /// <summary>
        /// Keyed by symbol; its keys are what WriteSelf saves, and RefreshSelfSelect and
        /// BatchAddSelfSelctedStock skip codes already present here.
        /// </summary>
        public Dictionary<string, StockInfo> SelfSelectedStock { get; private set; }
        /// <summary>
        /// Static, so handlers are shared by every caller; raised with SelfSelectedStock as sender
        /// and null args.
        /// </summary>
        public static event EventHandler SelfSelectedStockChange;

        public static event Action<StockInfo, decimal> SelfSelectedStockNewesPriceChanged;
        private readonly IMarketMsg _market;

        private readonly RiskMgtServer _riskMgtServer;
        /// <summary>
        /// UTC+8 calendar date (yyyy-MM-dd), computed once in the constructor and used as the end
        /// date of the history fill query; at 17:00 UTC it already reads the following day.
        /// </summary>
        private readonly string NowTime;
        #region symbolInfo
        private Dictionary<string, SymbolInfo> _DicTotalStockJson;
        /// <summary>
        /// Certificates from the last tick subscriptions made in GetPosition, passed back on
        /// resubscribe and released in Dispose.
        /// </summary>
        ISubscribeCert tosSubscribeResult;


        ISubscribeCert tosAfSubscribeResult;
        ISubscribeCert tosBfSubscribeResult;

        public ISubscribeCert TosFuturesSubscribeResult;


        private static ISymbolDataService _SymbolDataService;

        //全局存储
        private IEnumerable<SymbolInfo> oldSymbolInfoList;
        #endregion

        /// <summary>
        /// True while a GetLayout request is outstanding; written with Volatile.Write so polling
        /// threads see the change.
        /// </summary>
        public bool IsLoadingLayouData;
        private string Account => HsLogin.Instance.Account;
        #region 自选

        /// <summary>
        /// Resolved through DIprovider on first read and cached; DIprovider.Getter must be assigned
        /// by then.
        /// </summary>
        public static ISymbolDataService SymbolDataService => 
            _SymbolDataService = _SymbolDataService ?? DIprovider.GetService<ISymbolDataService>();
        

        /// <summary>
        /// 全部股票的信息
        /// </summary>
        public Dictionary<string, SymbolInfo> DicTotalStockJson
        {
            get
            {

                var tempSymbolList = SymbolDataService.SymbolInfos;

                // A new list instance from the service drops the cached dictionary so the block
                // below rebuilds it.
                if (!Object.ReferenceEquals(oldSymbolInfoList,tempSymbolList))
                {
                    oldSymbolInfoList = tempSymbolList;
                    _DicTotalStockJson = null;
                }

                if (_DicTotalStockJson == null)
                {
                    // Double-checked under a static lock so concurrent readers build the
                    // dictionary once; the inner check skips the build when another thread
                    // finished it while this one waited.
                    lock (_LockerDicTotalStockJson)
                        if (_DicTotalStockJson == null)
                        {
                            // Keeps only symbols whose SymbolType code is below 20000; a null
                            // SymbolType makes the lifted comparison false, so those symbols are
                            // dropped.
                            List<SymbolInfo> list = tempSymbolList.Where(x => x.SymbolType?.Code < 20000).ToList();
                            // Ordinal keys make lookups case-sensitive: a code typed in lower case
                            // misses an upper-case key.
                            Dictionary<string, SymbolInfo> dic = new Dictionary<string, SymbolInfo>(StringComparer.Ordinal);
                            foreach (SymbolInfo symbol in list)
                            {

                                string code = symbol.Symbol;
                                // Symbols with a null or empty code are left out since they could
                                // never be looked up.
                                if (!string.IsNullOrEmpty(code))
                                {
                                    dic.AddOrUpdate(code, symbol);
                                }
                            }
                            _DicTotalStockJson = dic;
                        }
                }
                return _DicTotalStockJson;
            }
        }
        #endregion

        /// <summary>
        /// 布局数据
        /// </summary>
        public string LayOutData { get; set; }

        private static object _LockerDicTotalStockJson = new object();
        /// <summary>
        /// Loads the saved self-selected list from the risk server and hands each new, known code
        /// to the first InfoSetter that claims it, then refreshes every setter and raises
        /// SelfSelectedStockChange. Futures info is refreshed before the request goes out.
        /// </summary>
        public void RefreshSelfSelect()
        {
            InfoSetterFuture.RefreshFutrueInfo();
            _riskMgtServer.SendMessage((result, content) =>
            {
                string symbols = string.Empty;
                string content2 = content as string;
                // A false result is treated as no saved list: a fixed default of two codes is used
                // and written back with InsertMyStock so later loads find it.
                if (!(bool)result)
                {
                    symbols = "00700.HK,03888.HK";
                    var msg = new JObject {
                                    new JProperty("Key","InsertMyStock"),
                                    new JProperty("Account", Account),
                                    new JProperty("Content", symbols)
                                    };
                    _riskMgtServer.SendMessage(null, "InsertMyStock", msg.ToString());
                }
                else
                {
                    // On success the reply content is a comma-separated code string.
                    symbols = content2;
                }
                if (symbols != string.Empty)
                {
                    string[] list = symbols.Split(',');
                    foreach (string code in list)
                    {
                        SymbolInfo symbol;
                        // Codes already selected or missing from the symbol dictionary are
                        // ignored; the break gives a symbol to only the first setter whose
                        // Predicter accepts it, so setter order decides ownership.
                        if (!SelfSelectedStock.ContainsKey(code) &&
                            DicTotalStockJson.TryGetValue(code, out symbol))
                        {
                            foreach (var setter in InfoSetter.SetterList)
                            {
                                if (setter.Predicter(symbol))
                                {
                                    setter.AddSelfSelctedStock(symbol);
                                    break;
                                }
                            }
                        }
                    }
                }

                // Every setter refreshes, whether or not any code was added.
                foreach (var setter in InfoSetter.SetterList)
                {
                    setter.OnRefresh();
                }

                // From here on, each SelfSelectedStockChange also asks every setter to recompute
                // its statistics; the raise below is the first to run it.
                SelfSelectedStockChange += (s, e) =>
                {
                    foreach (var setter in InfoSetter.SetterList)
                    {
                        setter.GetStatistics(null);
                    }
                };
                RaiseSelfSelectedEvent();
            }, "SelectMyStock", new JObject { new JProperty("Key", "SelectMyStock"), new JProperty("Account", Account) }.ToString());
        }

        /// <summary>
        /// Saves the current selection as a comma-joined key string with no callback, so a failed
        /// save is not seen here. Example: keys A and B are sent as Content "A,B".
        /// </summary>
        private void WriteSelf()
        {
            string content = string.Join(",", Instance.SelfSelectedStock.Keys);
            var msg = new JObject {
                                    new JProperty("Key","InsertMyStock"),
                                    new JProperty("Account", Account),
                                    new JProperty("Content", content)
                                    };
            _riskMgtServer.SendMessage(null,"InsertMyStock", msg.ToString());
        }

        internal void RaiseSelfSelectedEvent()
        {
            SelfSelectedStockChange?.Invoke(SelfSelectedStock, null);
        }

        internal void RaiseNewestPriceChanged(StockInfo stockInfo, decimal price)
        {
            SelfSelectedStockNewesPriceChanged?.Invoke(stockInfo, price);
        }

        /// <summary>
        /// Parses free text into codes and adds each new, known one; letters, digits and '.' build
        /// a code and any other character ends it. Example: "AB1.X; CD2" yields AB1.X and CD2.
        /// Returns how many codes passed the checks, counted even if no setter accepted the symbol.
        /// </summary>
        public int BatchAddSelfSelctedStock(string txt)
        {
            StringBuilder sb = new StringBuilder();
            int index = -1;
            int length = txt.Length;
            char c;
            List<string> codes = new List<string>();
            while (++index < length)
            {
                c = txt[index];
                if (char.IsLetterOrDigit(c) || c == '.')
                {
                    sb.Append(c);
                }
                else
                {
                    if (sb.Length > 0)
                    {
                        codes.Add(sb.ToString());
                    }
                    sb.Clear();
                }
            }

            // Flushes the last code when the text does not end with a separator.
            if (sb.Length > 0)
            {
                codes.Add(sb.ToString());
            }

            int n = 0;
            // With at least one token, the change event and the save run even if none of the codes
            // was added.
            if (codes.Count > 0)
            {
                foreach (string code in codes)
                {
                    SymbolInfo s;
                    if (!SelfSelectedStock.ContainsKey(code) &&
                        DicTotalStockJson.TryGetValue(code, out s) &&
                        s != null)
                    {
                        foreach (var setter in InfoSetter.SetterList)
                        {
                            if (setter.Predicter(s))
                            {
                                setter.AddSelfSelctedStock(s);
                                break;
                            }
                        }
                        n++;
                    }
                }
                RaiseSelfSelectedEvent();
                WriteSelf();
            }
            return n;
        }

        /// <summary>
        /// Adds the symbol if absent or removes it if present, through the first matching setter;
        /// unknown symbols return without saving. The change is saved, but this method raises no
        /// change event itself.
        /// </summary>
        public void ToggleSelfSelctedStock(string symbol)
        {
            SymbolInfo s;
            if (!DicTotalStockJson.TryGetValue(symbol, out s))
            {
                return;
            }

            foreach (var setter in InfoSetter.SetterList)
            {
                if (setter.Predicter(s))
                {
                    setter.AddOrRemoveSelfSelctedStock(s);
                    break;
                }
            }
            WriteSelf();
        }
        /// <summary>
        /// Private: construction happens only through GetInstance. Queues and semaphores are
        /// created before any request so the refresh methods never see them null.
        /// </summary>
        private CurrentInfo()
        {
            // Adding eight hours to UTC gives the UTC+8 date regardless of the machine's time
            // zone.
            NowTime = DateTime.UtcNow.AddHours(8).ToString("yyyy-MM-dd");

            refreshPositionQueue = new ConcurrentQueue<DateTime>();
            // One slot, initially free: the first RefreshPosition takes it and later calls only
            // queue timestamps until it is released.
            semaphoreSlimPosition = new SemaphoreSlim(1, 1);

            refreshCancelListQueue = new ConcurrentQueue<DateTime>();
            semaphoreSlim = new SemaphoreSlim(1, 1);

            SelfSelectedStock = new Dictionary<string, StockInfo>();
            _market = HsMarket.Instance;

            _riskMgtServer = RiskMgtServer.Instance;
            #region 加载最新布局
            RefreshLayOut();
            #endregion

            // Requests the HK broker-name table once; GetBrokerNameMap stores it in HsMarket.
            _market.GetMsg(GetBrokerNameMap, MarketType.HK, string.Empty, MsgType.BrokerName);
        }

        /// <summary>
        /// Asks the risk server for the saved layout; IsLoadingLayouData stays true until the reply
        /// arrives and LayOutData is replaced with its content.
        /// </summary>
        public void RefreshLayOut()
        {
            Volatile.Write(ref IsLoadingLayouData, true);
            _riskMgtServer.SendMessage((result, content) =>
            {
                LayOutData = content.ToString();
                Volatile.Write(ref IsLoadingLayouData, false);
            }, "GetLayout", new JObject { new JProperty("Key", "GetLayout"), new JProperty("Account", HsLogin.Instance.Account) }.ToString());
        }

        #region Position

        public event EventHandler PostionDataChange;
        /// <summary>
        /// Replaced whole by each position reply; null if the reply is not a List&lt;Position&gt;.
        /// </summary>
        public List<Position> Position { get; private set; }


        /// <summary>
        /// Goes through GetInstance on every read.
        /// </summary>
        public static CurrentInfo Instance => GetInstance();

        private ConcurrentQueue<DateTime> refreshPositionQueue;

        /// <summary>
        /// Coalesces bursts of position refresh calls into one query; does nothing without HK stock
        /// permission.
        /// </summary>
        public void RefreshPosition()
        {
            if (vTradeLogin.HKStockPermission)
            {
                refreshPositionQueue.Enqueue(DateTime.Now);
                // Wait(0) never blocks and succeeds only when no worker is running. The returned
                // task is not awaited, so the worker runs synchronously only up to its first
                // await.
                if (semaphoreSlimPosition.Wait(0))
                {
                    ExcuteRefreshPosition();
                }
            }
        }

        /// <summary>
        /// 排斥量，防止异步导致的并行执行类
        /// </summary>
        private readonly SemaphoreSlim semaphoreSlimPosition;

        /// <summary>
        /// Trace: calls at 0, 20 and 50 ms; the worker takes the 0 ms stamp, polls every 10 ms, and
        /// at about 100 ms drains the 20 and 50 ms stamps and sends a single query. Six more queued
        /// stamps send it at once.
        /// </summary>
        private async Task ExcuteRefreshPosition()
        {
            try
            {
                if (refreshPositionQueue.TryDequeue(out var refreshPositionTime))
                {
                    while (true)
                    {
                        if ((DateTime.Now - refreshPositionTime).TotalMilliseconds > refreshPositionTimeLimit || refreshPositionQueue.Count > 5)
                        {
                            while (refreshPositionQueue.TryDequeue(out var result))
                            {
                            }

                            // Fetches HK positions with 1000 and 1 in the slots where the order
                            // queries pass PageSize and PageNo; the reply goes to GetPosition.
                            HsTradeClient.Instance.GetMsg(GetPosition, MarketType.HK, MsgType.Position, false, 1000, 1);
                            return;
                        }
                        else
                        {
                            await Task.Delay(10);
                        }
                    }
                }
            }
            finally
            {
                // Released on every path, including an empty queue, so the next RefreshPosition
                // can start a worker.
                semaphoreSlimPosition.Release();
            }
        }

        /// <summary>
        /// Handles a position reply: stores it, recomputes figures from cached prices, pulls trade
        /// prints for symbols lacking live data, then points the three tick subscriptions at the
        /// current symbol set.
        /// </summary>
        private void GetPosition(object obj, object obj2)
        {
            lock (GetPositionObj)
            {
                Position = obj as List<Position>;
                UpdataPositionData();
                if (Position != null)
                {
                    for (int i = 0; i < Position.Count; i++)
                    {
                        string symbol = Position[i].Symbol;
                        List<string> subscribeCodes;
                        // A snapshot is pulled when no batch-after subscription list exists, the
                        // symbol has no cached price, or the symbol is not yet in that
                        // subscription.
                        if (!_market.subscribeClient.subscribeManager2.subscribeSymbols.TryGetValue(NotifyMsgType.TradeTickerAfBatchMsgType, out subscribeCodes) || !_market.tosCachDic.ContainsKey(symbol) || !subscribeCodes.Contains(symbol))
                        {
                            _market.GetMsg(GetMulSymbolTos, MarketType.HK, Position[i].Symbol, MsgType.TOS);
                        }
                    }
                }
                string symbols = string.Join(",", Position.Select(p => p.Symbol));
                // Each SubscribeMsg receives the previous certificate and its result is kept, so
                // the next reply and Dispose work with the latest one.
                tosSubscribeResult = _market.SubscribeMsg(ReceiveTos, MarketType.HK, symbols, MsgType.TOS, tosSubscribeResult);
                tosAfSubscribeResult = _market.SubscribeMsg(ReceiveTos, MarketType.HK, symbols, MsgType.TOSBatchAf, tosAfSubscribeResult);
                tosBfSubscribeResult = _market.SubscribeMsg(ReceiveTos, MarketType.HK, symbols, MsgType.TOSBatchBf, tosBfSubscribeResult);
            }
        }

        public event EventHandler PostionPriceDataChange;
        /// <summary>
        /// Handles a pulled trade snapshot; obj2 carries the symbol. Any parse or data error is
        /// logged and dropped.
        /// </summary>
        private void GetMulSymbolTos(object obj, object obj2)
        {
            try
            {
                if (obj is HqTradeData hqReceiveData)
                {
                    var tosArray = hqReceiveData.tos;
                    if (tosArray.Count > 0)
                    {
                        // Walks from the last print backwards and takes the first whose TrdType is
                        // not X, M or D, so prints of those types never set the price.
                        for (int i = tosArray.Count - 1; i >= 0; i--)
                        {
                            Tos tos = tosArray[i];
                            if (!tos.TrdType.Equals("X") && !tos.TrdType.Equals("M") && !tos.TrdType.Equals("D"))
                            {
                                UpdataPositionPrice(obj2.ToString(), decimal.Parse(tos.Price));
                                break;
                            }
                        }
                    }
                    else
                    {
                        // With no prints at all, the previous close price is used.
                        UpdataPositionPrice(obj2.ToString(), decimal.Parse(hqReceiveData.PreClosePrice));
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Singleton.Error($"处理tos拉取行情异常{e}");
            }
        }

        /// <summary>
        /// Handles pushed ticks on the thread pool so the feed callback returns at once; obj is the
        /// tick list and obj2 the symbol.
        /// </summary>
        private void ReceiveTos(object obj, object obj2)
        {
            Task.Run(() =>
            {
                string symbol = obj2 as string;
                List<Tos> tosList = (List<Tos>)obj;
                // Each qualifying tick overwrites the price, so the last tick in the batch that is
                // not X, M or D wins. Ticks are skipped while Position is null, and the whole
                // batch stops when the list is empty.
                foreach (var t in tosList)
                {
                    if (Position != null)
                    {
                        if (Position.Count < 1)
                        {
                            return;
                        }
                        Position position = Position.FirstOrDefault(p => p.Symbol.Equals(symbol));
                        if (position != null)
                        {
                            if (!t.TrdType.Equals("X") && !t.TrdType.Equals("M") && !t.TrdType.Equals("D"))
                            {
                                UpdataPositionPrice(symbol, decimal.Parse(t.Price.ToString()));
                            }
                        }
                    }
                }
            });
        }
        /// <summary>
        /// Recomputes every position's figures and raises PostionDataChange every time, even when
        /// Position is null.
        /// </summary>
        private void UpdataPositionData()
        {
            if (Position != null)
            {
                foreach (Position p in Position)
                {
                    //持仓初始化时，若行情病未及时推送，就会造成最新价为0,故将行情缓存中的最先级赋值过来
                    if (_market.tosCachDic.TryGetValue(p.Symbol, out var newestPrice))
                    {
                        p.NewestPrice = newestPrice;
                    }
                    // Rounds by formatting and re-parsing: "0.00##" keeps two to four decimals.
                    // Example: newest 10.5, cost 10, volume 300 gives 150, stored as 150.00.
                    p.AssetBalance = decimal.Parse(((p.NewestPrice - p.CostPrice) * p.Volume).ToString("0.00##"));

                    // Market value keeps at most three decimals: 10.5 × 300 = 3150.
                    p.MarketValue = decimal.Parse((p.NewestPrice * p.Volume).ToString("0.###"));
                    // Ratio in percent: with the example above and a CostValue of 3000, 150 / 3000
                    // × 100 = 5, shown as "5.00%".
                    decimal AssetBalanceRatio = p.AssetBalance / p.CostValue * 100;
                    p.AssetBalanceRatio = string.Format("{0}%", AssetBalanceRatio.ToString("0.00#"));
                }
            }
            PostionDataChange?.Invoke(Position, null);
        }

        /// <summary>
        /// Applies one new price to the first position with that symbol and raises
        /// PostionPriceDataChange; locked so pushed ticks and pulled snapshots do not interleave.
        /// Errors, such as a null Position list or a zero CostValue, are logged and skip the event.
        /// </summary>
        private void UpdataPositionPrice(string symbol, decimal price)
        {
            lock (UpdataPositionPriceObj)
            {
                try
                {
                    var ps = Position.Where(a => a.Symbol.Equals(symbol)).ToList();
                    if (ps.Count > 0)
                    {
                        Position p = ps[0];
                        p.NewestPrice = price;
                        p.MarketValue = decimal.Parse((price * p.Volume).ToString("0.###"));
                        p.AssetBalance = decimal.Parse(((p.NewestPrice - p.CostPrice) * p.Volume).ToString("0.00##"));
                        decimal AssetBalanceRatio = p.AssetBalance / p.CostValue * 100;
                        // Uses "0.0#" here, unlike "0.00#" in UpdataPositionData, so a 5 percent
                        // ratio shows as "5.0%".
                        p.AssetBalanceRatio = string.Format("{0}%", AssetBalanceRatio.ToString("0.0#"));
                        PostionPriceDataChange?.Invoke(Position, null);
                    }
                }
                catch (Exception e)
                {
                    Logger.Singleton.Error($"更新最先进到持仓异常:{e}");
                }
            }
        }
        #endregion

        #region 挂单列表
        private object UpdataPositionPriceObj = new object();
        private ConcurrentQueue<DateTime> refreshCancelListQueue;
        public event EventHandler CancelListDataChange;
        public List<Entrust> CancelList { get; set; }
        public List<Entrust> CancelListBuy { get; set; }
        public List<Entrust> CancelListSell { get; set; }
        /// <summary>
        /// Same coalescing as RefreshPosition, with a 60 ms window and its own queue and semaphore;
        /// the reply goes to GetCancelList.
        /// </summary>
        public void RefreshCancelList()
        {
            if (vTradeLogin.HKStockPermission)
            {
                refreshCancelListQueue.Enqueue(DateTime.Now);
                if (semaphoreSlim.Wait(0))
                {
                    ExcuteRefreshCancelList();
                }
            }
        }
        private async Task ExcuteRefreshCancelList()
        {
            try
            {
                if (refreshCancelListQueue.TryDequeue(out var refreshCancelListTime))
                {
                    while (true)
                    {
                        if ((DateTime.Now - refreshCancelListTime).TotalMilliseconds > refreshCancelListTimeLimit || refreshCancelListQueue.Count > 5)
                        {
                            while (refreshCancelListQueue.TryDequeue(out var result))
                            {
                            }

                            HsTradeClient.Instance.GetMsg(GetCancelList, MarketType.HK, MsgType.CancelList, false, PageSize, PageNo);
                            return;
                        }
                        else
                        {
                            await Task.Delay(10);
                        }

                    }
                }
            }
            finally
            {
                semaphoreSlim.Release();
            }

        }
        /// <summary>
        /// Page size and page number shared by the pending-order, entrust and fill queries; PageNo
        /// stays 1 in this class.
        /// </summary>
        public int PageSize = 20;
        private int PageNo = 1;
        private readonly SemaphoreSlim semaphoreSlim;
        /// <summary>
        /// Sorts pending orders newest first and splits them by Side, 1 into CancelListBuy and 2
        /// into CancelListSell; other Side values appear only in CancelList. A null or wrong-typed
        /// reply throws inside the try and is logged as a warning.
        /// </summary>
        private void GetCancelList(object obj, object obj2)
        {
            try
            {
                lock (GetCancelListObj)
                {
                    CancelList = obj as List<Entrust>;
                    CancelList = CancelList.OrderByDescending(a => a.EntrustTime).ToList();
                    CancelListBuy = CancelList.Where(a => a.Side == 1)?.ToList();
                    CancelListSell = CancelList.Where(a => a.Side == 2)?.ToList();
                    CancelListDataChange?.Invoke(CancelList, null);
                }
            }
            catch (Exception e)
            {
                Logger.Singleton.Warn("推送挂单到前端展示事件异常" + e);
            }
        }
        #endregion 挂单列表


        #region
        public event EventHandler RealEntrustDataChange;
        public List<Entrust> RealEntrust { get; private set; }
        public void RefreshRealEntrust()
        {
            if (vTradeLogin.HKStockPermission)
            {
                HsTradeClient.Instance.GetMsg(GetRealEntrust, MarketType.HK, MsgType.RealEntrust, false, PageSize, PageNo);
            }
        }
        /// <summary>
        /// Stores the entrust list newest first and raises RealEntrustDataChange with it.
        /// </summary>
        private void GetRealEntrust(object obj, object obj2)
        {
            RealEntrust = obj as List<Entrust>;
            RealEntrust = RealEntrust.OrderByDescending(a => a.EntrustTime).ToList();

            RealEntrustDataChange?.Invoke(RealEntrust, null);
        }
        #endregion

        #region
        public event EventHandler RealDeliverDataChange;
        public List<Deliver> RealDeliver { get; set; }
        /// <summary>
        /// 期货成交
        /// </summary>
        public List<Deliver> FRealDeliver { get; set; }
        public void RefreshRealDeliver()
        {
            if (vTradeLogin.HKStockPermission)
            {
                HsTradeClient.Instance.GetMsg(GetRealDeliver, MarketType.HK, MsgType.RealDeliver, false, PageSize, PageNo);
            }
        }
        /// <summary>
        /// Cuts each fill time to HH:mm:ss and then sorts those strings descending, which orders
        /// fills within one day newest first: "14:05:09" comes before "09:31:00". A null reply
        /// passes through as null.
        /// </summary>
        private void GetRealDeliver(object obj, object obj2)
        {
            RealDeliver = obj as List<Deliver>;
            RealDeliver?.ForEach(a => a.DeliverTime = DateTime.Parse(a.DeliverTime).ToString("HH:mm:ss"));
            RealDeliver = RealDeliver?.OrderByDescending(a => a.DeliverTime)?.ToList();
            RealDeliverDataChange?.Invoke(RealDeliver, null);
        }
        #endregion

        #region
        public event EventHandler HistoryDeliverDataChange;
        public List<Deliver> HistoryDeliver { get; set; }
        /// <summary>
        /// Queries fills from one month before the local date up to NowTime.
        /// </summary>
        public void RefreshHistoryDeliver()
        {
            if (vTradeLogin.HKStockPermission)
            {
                string startDate = DateTime.Now.AddMonths(-1).Date.ToString("yyyy-MM-dd");
                HsTradeClient.Instance.GetMsg(GetHistoryDeliver, MarketType.HK, MsgType.HistoryDeliver, false, startDate, NowTime);//YYYY-MM-DD
            }
        }

        /// <summary>
        /// Reformats fill times as MM-dd HH:mm:ss without re-sorting.
        /// </summary>
        private void GetHistoryDeliver(object obj, object obj2)
        {
            HistoryDeliver = obj as List<Deliver>;
            HistoryDeliver.ForEach(a => a.DeliverTime = DateTime.Parse(a.DeliverTime).ToString("MM-dd HH:mm:ss"));
            HistoryDeliverDataChange?.Invoke(HistoryDeliver, null);
        }
        #endregion

        #region
        public event EventHandler AutoSellDataChange;
        public List<AutoSellRecord> autoSellRecords { get; set; }
        /// <summary>
        /// Looks up auto-sell records for the current buy orders. Unless isFrist is set, it returns
        /// early when there are none; a first call with no list yet sends an empty id string.
        /// </summary>
        public void RefreshAutoSell(bool isFrist = false)
        {
            if (vTradeLogin.HKStockPermission)
            {
                if (!isFrist)
                {
                    if (CancelListBuy == null || CancelListBuy.Count == 0) { return; }
                }
                var entrustIds = CancelListBuy?.Select(a => a.EntrustId)?.ToList();
                string ids = entrustIds == null ? "" : string.Join(",", entrustIds);
                HsTradeClient.Instance.GetMsg(GetAutoSellRecord, MarketType.HK, MsgType.QueryAutoSellOrders, false, ids);
            }
        }
        /// <summary>
        /// Stores the records and raises AutoSellDataChange with them.
        /// </summary>
        private void GetAutoSellRecord(object obj, object arg2)
        {
            autoSellRecords = obj as List<AutoSellRecord>;
            AutoSellDataChange.Invoke(autoSellRecords, null);
        }
        #endregion

        #region
        public event EventHandler SubTradeChange;
        /// <summary>
        /// Forwards each trade push unchanged to SubTradeChange handlers; passes true where the
        /// one-shot queries pass false.
        /// </summary>
        public void SubTrade()
        {
            if (vTradeLogin.HKStockPermission)
            {
                HsTradeClient.Instance.GetMsg(GetTradeInfo, MarketType.HK, MsgType.Trade, true);
            }
        }
        private void GetTradeInfo(object obj, object obj2)
        {
            SubTradeChange.Invoke(obj, null);
        }

        #endregion

        #region 订单
        public event EventHandler SubOrderChange;
        /// <summary>
        /// Forwards each entrust notification unchanged to SubOrderChange handlers.
        /// </summary>
        public void SubOrder()
        {
            if (vTradeLogin.HKStockPermission)
            {
                HsTradeClient.Instance.GetMsg(GetOrderInfo, MarketType.HK, MsgType.NotifyEntrust, true);
            }
        }
        private void GetOrderInfo(object obj, object obj2)
        {
            SubOrderChange.Invoke(obj, null);
        }

        #endregion

        #region 自动卖单通知
        public event EventHandler SubAutoSellChange;
        /// <summary>
        /// Forwards each auto-sell notification unchanged to SubAutoSellChange handlers.
        /// </summary>
        public void SubAutoSellOrder()
        {
            if (vTradeLogin.HKStockPermission)
            {
                HsTradeClient.Instance.GetMsg(GetAutoSellOrderInfo, MarketType.HK, MsgType.SubAutoSell, true);
            }
        }
        private void GetAutoSellOrderInfo(object obj, object obj2)
        {
            SubAutoSellChange.Invoke(obj, null);
        }

        #endregion

        private static CurrentInfo _instance;
        private static readonly object _lock = new object();
        /// <summary>
        /// Double-checked lock so the constructor, and the layout and broker-name requests it
        /// sends, run once per process.
        /// </summary>
        private static CurrentInfo GetInstance()
        {
            if (_instance == null)
            {
                lock (_lock)
                {
                    if (_instance == null)
                    {
                        _instance = new CurrentInfo();
                    }
                }
            }
            return _instance;
        }
        #region 资源释放
        /// <summary>
        /// Releases the three tick subscriptions and every setter's subscriptions; the static
        /// instance stays in place.
        /// </summary>
        public void Dispose()
        {
            _market.UnsubscribMsg(tosSubscribeResult);
            _market.UnsubscribMsg(tosAfSubscribeResult);
            _market.UnsubscribMsg(tosBfSubscribeResult);
            foreach (var setter in InfoSetter.SetterList)
            {
                setter.UnsubscribMsg();
            }
        }
        #endregion

        /// <summary>
        /// Replaces the shared broker-name map; a payload of another type sets it to null.
        /// </summary>
        public static void GetBrokerNameMap(object obj, object obj2)
        {
            HsMarket.BrokerNameMap = obj as Dictionary<string, string>;
        }
    }
}
