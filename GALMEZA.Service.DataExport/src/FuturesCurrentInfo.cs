/*
 * Keeps futures account data for display: the futures product list, open positions with their
 * derived money figures, cancelled orders, today's orders and fills, last month's fills, and
 * pushed trade and order updates. Each Refresh or Sub method asks HsTradeFuturesClient for one
 * message type and hands it a private callback, which stores the result in a public list and
 * raises the matching event. Position figures depend on futureInfoList, so RefreshFutureInfo loads
 * it before refreshing positions. Live prices arrive by tick subscription, go through ReceiveTos
 * and UpdataFPositionPrice, and are recomputed by UpdataFPosition from shared fields under one
 * lock.
 */
using GALMEZA.Service.Market.FuturesMarket;
using GALMEZA.StockLibrary;
using GALMEZA.FutureMarket.Protubuf;
using GALMEZA.Service.Model;
using GALMEZA.Service.VTrade;
using System;
using System.Collections.Generic;
using System.Linq;
using GALMEZA.Common.Logs;
using GALMEZA.Service.Market;
using GALMEZA.Common;
using System.Text.RegularExpressions;

namespace GALMEZA.Service.DataExport
{
    public class FuturesCurrentInfo : IDisposable
    {
        /// <summary>
        /// Date string in UTC+8, computed once in the constructor and used as both ends of the
        /// one-day order and fill queries.
        /// </summary>
        private readonly string NowTime;

        /// <summary>
        /// Converts local time to UTC and then adds 8 hours, so the date follows UTC+8 whatever the
        /// machine's zone is. For example, 17:00 UTC becomes 01:00, and the date rolls to the next
        /// day.
        /// </summary>
        private FuturesCurrentInfo()
        {
            var nowtime = DateTime.Now;
            nowtime = nowtime.ToUniversalTime();
            nowtime = nowtime.AddHours(8);
            NowTime = nowtime.ToString("yyyy-MM-dd");
        }

        /// <summary>
        /// Shared instance; the constructor is private, but the setter lets callers replace it.
        /// </summary>
        public static FuturesCurrentInfo Instance { get; set; } = new FuturesCurrentInfo();

        /// <summary>
        /// 期货行情服务
        /// </summary>
        public IFuturesMarketService futuresMarketService { get; set; }
        /// <summary>
        /// Certificate from the last tick subscription. It is handed to the next TosSubscribe and
        /// used by Unsubscribe.
        /// </summary>
        private GALMEZA.Service.Market.ISubscribeCert tosSubscribeCert;
        private string[] marketSymbolArray;
        /// <summary>
        /// Set while GetFPosition handles a position batch. A callback that arrives in the
        /// meantime, including during its awaits, skips the batch.
        /// </summary>
        private bool isGetFPosition = false;
        /// <summary>
        /// ContractMulti and MortgageFundUnit are shared fields; if a position's symbol has no
        /// match in futureInfoList, both are reset to zero.
        /// </summary>
        private int ContractMulti = 0;//期货品种合约乘数
        private double MortgageFundUnit = 0;//期货持仓品种保证金
        /// <summary>
        /// Whitespace-free copy of the current position's symbol, written by UpdataFPosition to
        /// look up futureInfoList.
        /// </summary>
        private string marketSymbol = null;
        /// <summary>
        /// 单一合约持仓
        /// </summary>
        private Position symbolFPosition;
        /// <summary>
        /// Serialises price updates, which come from position loading and from thread-pool tasks
        /// started by ReceiveTos. They all write symbolFPosition and the two unit fields.
        /// </summary>
        private object lockUpdataFPositionPrice = new object();
        /// <summary>
        /// 期货持仓更新事件
        /// </summary>
        public event EventHandler FPostionDataChange;
        /// <summary>
        /// Serialises GetFuturesCancelList, so that replacing, filtering and sorting FCancelList
        /// and raising its event stay together.
        /// </summary>
        private object GetFuturesCancelListObj = new object();

        /// <summary>
        /// 期货持仓信息
        /// </summary>
        public List<Position> FPosition { get; set; }
        /// <summary>
        /// 期货品种基础信息
        /// </summary>
        public List<FutureInfo> futureInfoList { get; set; }

        /// <summary>
        /// 从行情更新期货品种信息
        /// </summary>
        public async void RefreshFutureInfo()
        {
            try
            {
                // Loads the product list first. UpdataFPosition returns early while futureInfoList
                // is null, so positions refreshed before this point get no margin or multiplier.
                futureInfoList = (await futuresMarketService.RequestFutureInfoAsync()).ToList();
                HsTradeFuturesClient.Instance.futureInfoList = futureInfoList;
                // Both refreshes only send requests; their results arrive later through the
                // callbacks.
                RefreshFuturesPosition();
                RefreshFuturesCancelList();
            }
            catch (Exception e)
            {
                Logger.Singleton.Warn($"初始化期货基础数据异常：{e}");
            }
        }

        /// <summary>
        /// 刷新期货持仓
        /// </summary>
        public void RefreshFuturesPosition()
        {
            if (VTradeFuturesLogin.FuturesPermission)
            {
                // The fourth argument is false here and in the other Refresh methods, while the
                // two Sub methods pass true.
                HsTradeFuturesClient.Instance.GetMsg(GetFPosition, MarketType.Futures, MsgType.Position, false);
            }
        }

        /// <summary>
        /// 获取期货持仓
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="obj2"></param>
        private async void GetFPosition(object obj, object obj2)
        {
            try
            {
                //防止重复订阅,限制一次调用接口(暂时采用)
                if (!isGetFPosition)
                {

                    // Replaces FPosition with the delivered list and computes each position's
                    // derived values before any listener is told.
                    isGetFPosition = true;

                    FPosition = obj as List<Position>;
                    foreach (Position position in FPosition)
                    {
                        // UpdataFPosition takes no parameters and works on symbolFPosition, so the
                        // field must be set before each call.
                        symbolFPosition = position;
                        UpdataFPosition();
                    }

                    // Raised before prices are fetched, so listeners first see values based on
                    // whatever NewestPrice each position arrived with.
                    FPostionDataChange?.Invoke(FPosition, null);

                    if (FPosition != null && FPosition.Count > 0)
                    {
                        marketSymbolArray = new string[FPosition.Count];

                        for (int i = 0; i < FPosition.Count; i++)
                        {
                            // The market service expects symbols without whitespace, while
                            // positions keep the trade form. The stripped form is used for the
                            // request and the subscription, and the original form is used for
                            // matching.
                            var marketSymbol = Regex.Replace(FPosition[i].Symbol, @"\s", "");
                            marketSymbolArray[i] = marketSymbol;
                            var toss = await futuresMarketService.RequestTosAsync(marketSymbol);
                            if (toss != null && toss.Count() != 0)
                            {
                                var price = decimal.Parse(toss.First().Price.ToString());
                                // Takes the first tick in the returned list as the current price.
                                // It passes the unstripped symbol because UpdataFPositionPrice
                                // matches Position.Symbol exactly.
                                UpdataFPositionPrice(FPosition[i].Symbol, price);
                            }
                        }
                        try
                        {
                            // Subscribes to ticks for every position symbol at once and passes the
                            // previous certificate along. The returned certificate replaces the
                            // old one.
                            var tosSubscribe = new TosSubscribe(ReceiveTos, tosSubscribeCert, marketSymbolArray);
                            tosSubscribeCert = await futuresMarketService.SubscribeTosAsync(tosSubscribe);
                        }
                        catch (Exception ex)
                        {
                            Logger.Singleton.Error($"期货持仓行情订阅异常：{ex.Message}");
                        }

                    }

                }
                // Clears the flag only after all price requests and the subscription have
                // finished.
                isGetFPosition = false;

            }
            catch (Exception e)
            {
                Logger.Singleton.Error($"持仓信息处理异常：{e.Message}");
            }
        }

        /// <summary>
        /// 取消订阅
        /// </summary>
        public async void Unsubscribe()
        {
            try
            {
                if (tosSubscribeCert != null)
                {
                    await futuresMarketService.UnsubscribeAsync(tosSubscribeCert);
                }
            }
            catch (Exception e)
            {
                Logger.Singleton.Error($"取消订阅行情异常：{e.Message}");
            }
        }

        /// <summary>
        /// 期货持仓行情更新事件
        /// </summary>
        public event EventHandler FPostionPriceDataChange;
        /// <summary>
        /// 更新期货持仓市值 盈亏比 比例
        /// </summary>
        public void UpdataFPositionPrice(string symbol, decimal price)
        {
            // Every recalculation goes through shared fields, so this lock keeps concurrent ticks
            // from mixing the fields of two positions.
            lock (lockUpdataFPositionPrice)
            {
                try
                {
                    // Every position with this symbol is updated.
                    var positionList = FPosition.Where(a => a.Symbol.Equals(symbol)).ToList();
                    foreach (var symbolPosition in positionList)
                    {
                        // This assigns the shared field that UpdataFPosition reads. The Equals
                        // check below repeats the filter and always passes.
                        symbolFPosition = symbolPosition;
                        if (symbolFPosition.Symbol.Equals(symbol))
                        {
                            symbolFPosition.NewestPrice = price;
                            UpdataFPosition();
                            // Raised once for each matching position, and carries the whole list
                            // rather than the single position.
                            FPostionPriceDataChange?.Invoke(FPosition, null);
                        }
                    }

                }
                catch (Exception e)
                {
                    Logger.Singleton.Warn($"更新持仓价格异常异常：{e.Message}");
                }

            }
        }

        private void UpdataFPosition()
        {
            // Strips whitespace to match FutureInfo.Symbol. For example, a position symbol with an
            // embedded space matches the product without it.
            marketSymbol = Regex.Replace(symbolFPosition.Symbol, @"\s", "");
            if (futureInfoList == null)
            {
                // Without product data no figure is recalculated, and the position keeps its
                // previous values.
                return;
            }
            var list = futureInfoList.Where(a => a.Symbol.Equals(marketSymbol)).ToList();
            if (list.Count > 0)
            {
                MortgageFundUnit = list[0].InitialMargin;
                // ContractSize goes through a string into Int32.Parse, so it must be a whole
                // number that fits in an int.
                ContractMulti = Int32.Parse(list[0].ContractSize.ToString());

                symbolFPosition.Name = list[0].Alias;
            }
            else
            {
                MortgageFundUnit = 0;
                ContractMulti = 0;
            }

            if (MortgageFundUnit == 0 || ContractMulti == 0)
            {
                Logger.Singleton.Info("获取合约乘数/保证金为0");
            }

            // Margin equals the product's initial margin per lot times volume. For example, 5000 ×
            // 2 lots gives 10000.
            symbolFPosition.MortgageFund = (decimal.Parse((MortgageFundUnit * symbolFPosition.Volume).ToString()));//保证金 = 保证金*量

            //计算资产余额=（最新价-成本价）×合约乘数×数量
            //计算未考虑费用的盈亏=最新价×合约乘数×数量-成交额
            decimal _AssetBalance = decimal.Parse((ContractMulti * (symbolFPosition.NewestPrice - symbolFPosition.CostPrice) * symbolFPosition.Volume).ToString(@"0.00##"));
            decimal _NoFeeProfit = (ContractMulti * symbolFPosition.NewestPrice * symbolFPosition.Volume - symbolFPosition.TurnOver);
            // For example, multiplier 10, newest 3500, cost 3400 and volume 2 give an asset
            // balance of 10 × 100 × 2 = 2000 (formatted to 2–4 decimals), and NoFeeProfit = 10 ×
            // 3500 × 2 − TurnOver = 70000 − TurnOver. For Side 2 both values are negated.
            if (symbolFPosition.Side == 2)//空卖出负号表示
            {
                _AssetBalance = -_AssetBalance;
                _NoFeeProfit = -_NoFeeProfit;
            }
            symbolFPosition.AssetBalance = _AssetBalance;
            symbolFPosition.NoFeeProfit = _NoFeeProfit;
            if (MortgageFundUnit != 0)
            {
                // With the figures above, 2000 / 10000 × 100 gives "20.0%". With zero margin the
                // ratio is skipped and the old text stays.
                var temp = _AssetBalance / symbolFPosition.MortgageFund * 100;
                symbolFPosition.AssetBalanceRatio = $@"{temp.ToString("0.0#")}%";
            }

            // Market value is the multiplier times newest price times volume, rounded to at most
            // three decimals. With the figures above, 10 × 3500 × 2 gives 70000.
            symbolFPosition.MarketValue =
                decimal.Parse((ContractMulti * symbolFPosition.NewestPrice * symbolFPosition.Volume).ToString("0.###"));
        }

        private void ReceiveTos(string symbol, GALMEZA.FutureMarket.Protubuf.Tos tos)
        {

            // Moves work off the subscription's callback thread, so ticks for different symbols
            // can run at once and are serialised only by the lock in UpdataFPositionPrice.
            System.Threading.Tasks.Task.Run(() =>
            {
                // Turns the market symbol back into the trade form, because FPosition entries are
                // matched on their trade symbol.
                string tradeSymbol = SymbolConvert.ConvertToTradeSymbol(symbol);
                if (FPosition != null)
                {
                    Position position = FPosition.FirstOrDefault(p => p.Symbol.Equals(tradeSymbol));
                    if (position != null)
                    {
                        var price = decimal.Parse((tos.Price).ToString());
                        UpdataFPositionPrice(tradeSymbol, price);
                    }
                }
            });
    
        }

        /// <summary>
        /// 期货撤单更新事件
        /// </summary>
        public event EventHandler FCancelListDataChange;

        /// <summary>
        /// 期货撤单信息
        /// </summary>
        public List<Entrust> FCancelList { get; private set; }

        
        

        /// <summary>
        /// 刷新期货撤单
        /// </summary>
        public void RefreshFuturesCancelList()
        {
            if (VTradeFuturesLogin.FuturesPermission)
            {
                HsTradeFuturesClient.Instance.GetMsg(GetFuturesCancelList, MarketType.Futures, MsgType.CancelList, false);
            }
        }

        private void GetFuturesCancelList(object obj, object obj2)
        {
            lock (GetFuturesCancelListObj)
            {
                FCancelList = obj as List<Entrust>;
                // 只显示已报，全成部成撤单,部撤
                FCancelList?.RemoveAll(m => m.EntrustState.Equals("未报"));
                // Sorts newest order first. It runs after dropping entries in the not-yet-reported
                // state.
                FCancelList = FCancelList.OrderByDescending(a => a.EntrustTime).ToList();
                FCancelListDataChange?.Invoke(FCancelList, null);
            }
        }
        /// <summary>
        /// 期货实时委托更新事件
        /// </summary>
        public event EventHandler FRealEntrustDataChange;
        /// <summary>
        /// 实时委托
        /// </summary>
        public List<Entrust> FRealEntrust { get; private set; }

        /// <summary>
        /// 刷新实时期货委托
        /// </summary>
        public void RefreshRealFuturesEntrust()
        {
            if (VTradeFuturesLogin.FuturesPermission)
            {
                // Queries orders from the UTC+8 date to the same date, which means today only.
                HsTradeFuturesClient.Instance.GetMsg(GetFuturesRealEntrust, MarketType.Futures, MsgType.RealEntrust, false,
                    NowTime, NowTime);
            }
        }

        private void GetFuturesRealEntrust(object obj, object obj2)
        {
            FRealEntrust = obj as List<Entrust>;
            // Sorts newest first by EntrustTime before listeners are notified.
            FRealEntrust = FRealEntrust.OrderByDescending(a => a.EntrustTime).ToList();
            FRealEntrustDataChange?.Invoke(FRealEntrust, null);
        }


        /// <summary>
        /// 期货实时成交更新事件
        /// </summary>
        public event EventHandler FRealDeliverDataChange;

        /// <summary>
        /// 实时成交
        /// </summary>
        public List<Deliver> FRealDeliver { get; set; }

        /// <summary>
        /// 刷新实时期货成交
        /// </summary>
        public void RefreshRealFuturesDeliver()
        {
            if (VTradeFuturesLogin.FuturesPermission)
            {
                HsTradeFuturesClient.Instance.GetMsg(GetFuturesRealDeliver, MarketType.Futures, MsgType.RealDeliver, false,
                    NowTime, NowTime);
            }
        }

        private void GetFuturesRealDeliver(object obj, object obj2)
        {
            FRealDeliver = obj as List<Deliver>;
            // Rewrites each fill time to HH:mm:ss. The query covers one day, so sorting these
            // strings in descending order puts the latest fills first.
            FRealDeliver.ForEach(a => a.DeliverTime = DateTime.Parse(a.DeliverTime).ToString("HH:mm:ss"));
            FRealDeliver = FRealDeliver.OrderByDescending(a => a.DeliverTime).ToList();
            FRealDeliverDataChange?.Invoke(FRealDeliver, null);
        }
        /// <summary>
        /// 期货历史成交更新事件
        /// </summary>
        public event EventHandler FHistoryDeliverDataChange;
        /// <summary>
        /// 最近一个月历史成交
        /// </summary>
        public List<Deliver> FHistoryDeliver { get; set; }

        /// <summary>
        /// 刷新历史期货成交
        /// </summary>
        public void RefreshFuturesHistoryDeliver()
        {
            if (VTradeFuturesLogin.FuturesPermission)
            {
                // The start is one month before local now, at midnight, and the end is the UTC+8
                // date.
                var date = DateTime.Now.AddMonths(-1).Date;
                string lastMonthDay = date.ToString("yyyy-MM-dd");
                HsTradeFuturesClient.Instance.GetMsg(GetFuturesHistoryDeliver, MarketType.Futures, MsgType.HistoryDeliver,
                    false, lastMonthDay, NowTime);
            }
        }

        private void GetFuturesHistoryDeliver(object obj, object obj2)
        {
            FHistoryDeliver = obj as List<Deliver>;
            // Rewrites fill times as MM-dd HH:mm:ss, because this range spans several days. This
            // list is not sorted here.
            FHistoryDeliver.ForEach(a => a.DeliverTime = DateTime.Parse(a.DeliverTime).ToString("MM-dd HH:mm:ss"));
            FHistoryDeliverDataChange?.Invoke(FHistoryDeliver, null);
        }

        /// <summary>
        /// 期货实时成交推送事件
        /// </summary>
        public event EventHandler SubFuturesTradeChange;
        /// <summary>
        /// 订阅实时成交
        /// </summary>
        public void SubFuturesTrade()
        {
            if (VTradeFuturesLogin.FuturesPermission)
            {
                // Unlike the Refresh methods, this passes true, and each message is forwarded as
                // it arrives through GetFuturesTradeInfo.
                HsTradeFuturesClient.Instance.GetMsg(GetFuturesTradeInfo, MarketType.Futures, MsgType.Trade, true);
            }
        }

        private void GetFuturesTradeInfo(object obj, object obj2)
        {
            // Forwards the pushed data as the event sender with no event args.
            SubFuturesTradeChange(obj, null);
        }
        /// <summary>
        /// 期货实时委托推送事件
        /// </summary>
        public event EventHandler SubFuturesOrderChange;

        /// <summary>
        /// 订阅实时委托
        /// </summary>
        public void SubFuturesOrder()
        {
            if (VTradeFuturesLogin.FuturesPermission)
            {
                HsTradeFuturesClient.Instance.GetMsg(GetFuturesOrderInfo, MarketType.Futures, MsgType.NotifyEntrust, true);
            }
        }

        private void GetFuturesOrderInfo(object obj, object obj2)
        {
            SubFuturesOrderChange(obj, null);
        }

        public void Dispose()
        {
            // Disposal only cancels the position tick subscription. The lists and event handlers
            // remain.
            this.Unsubscribe();
        }
    }
}
