/*
 * Shows one futures symbol in a candlestick chart, with three panes: minute K-lines, an intraday
 * time-share line and daily K-lines, and keeps the minute and time-share panes current from pushed
 * bars. A search bar drawn inside the chart, or a group-change event from another window, calls
 * SearchAsync. SearchAsync looks the symbol up, hands non-futures symbols to a stock form and
 * closes this one, or else calls Search. Search clears the chart, requests minute, time-share and
 * day data in that order, then subscribes to K-line pushes whose callback merges each bar on the
 * UI thread through BindMinDataAsync. KLineSource, TimeSource, MaxKlineTime and preClose are
 * shared between the initial load and that merging, and FillTimeShareAsync pads missing minutes
 * against the time axis.
 */
using GALMEZA.Common;
using GALMEZA.Common.Extends;
using GALMEZA.Common.Logs;
using GALMEZA.Control.Charts.CandleSticks;
using GALMEZA.Control.Charts.CandleSticks.Model;
using GALMEZA.FutureMarket.Protubuf;
using GALMEZA.Service.Market;
using GALMEZA.Service.Market.FuturesMarket;
using GALMEZA.Service.Market.FuturesMarket.Models;
using GALMEZA.Service.Storage;
using GALMEZA.Service.TradeOpenApi;
using GALMEZA.StockLibrary;
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Forms;
using GALMEZA.UI.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using static GALMEZA.Control.Bar.BarFactory;
using VTradePro.App_Code.Resources;
using VTradePro.FrmAbstract;

namespace VTradePro
{
    public partial class FrmChartFutures : SwitchableFrom, ISearchableFrom
    {
        private static readonly object lockObj = new object();
        /// <summary>
        /// Minute bars in time order; Search replaces the list, pushes change it in place, and the
        /// minute pane is re-rendered from it.
        /// </summary>
        private List<KPt> KLineSource;
        /// <summary>
        /// Time-share points that FillTimeShareAsync pads so neighbouring entries sit on
        /// neighbouring axis slots.
        /// </summary>
        private List<MinPt> TimeSource;
        private IFuturesMarketService futuresMarketService;
        private readonly ISymbolDataService symbolDataService;
        /// <summary>
        /// Time of the newest minute bar; BindMinDataAsync compares each pushed bar against it to
        /// choose between append, replace-last and patch-in-place.
        /// </summary>
        private DateTime MaxKlineTime { get; set; } = DateTime.MinValue;
        /// <summary>
        /// Replaced when a time-share response arrives; its TimeXAxis bounds the padding, and
        /// ShareTotalPointCount is passed to every time-share render.
        /// </summary>
        private TimeShareType timeShareType = new TimeShareType();
        /// <summary>
        /// Returned by SubscribeKLineAsync, handed to the next KLineSubscribe and to
        /// UnsubscribeAsync when the form closes.
        /// </summary>
        private ISubscribeCert subscribeCert;
        public string _currentSymbol;
        private VTradePro.UI.Component.CmptSearchBar cmptSearch;
        public IEnumerable<(DateTime Start, DateTime End)> TradeTimeLst;
        private float lastClosePrice;
        /// <summary>
        /// Running carry for minute conversion: each converted bar takes it as PreClose and then
        /// leaves its own Close here for the next one.
        /// </summary>
        private float preClose;
        public override FormSpecies Species => FormSpecies.Futures;
        public override FormDomain Domain => FormDomain.KLine;
        public override bool CanGroup => true;
        /// <summary>
        /// InitializeComponent must run before Init because Init configures chtMain. The static
        /// GroupStockChange handler attached here is removed again in FormClosing.
        /// </summary>
        public FrmChartFutures(IFuturesMarketService futuresMarketService, ISymbolDataService symbolDataService, IServiceProvider serviceProvider) : base(serviceProvider)
        {
            InitializeComponent();
            this.futuresMarketService = futuresMarketService;
            this.symbolDataService = symbolDataService;
            this.Model.Type = ModelEnum.FormType.KLineFuture;

            // ORs the WS_POPUP bit into the window's current style; reading Handle creates the
            // window handle at this point.
            Win32.SetWindowLong(this.Handle, Win32.GWL_STYLE, Win32.GetWindowLong(this.Handle, Win32.GWL_STYLE) | Win32.WS_POPUP);
            MinimumSize = new System.Drawing.Size(300, 300);

            this.Init();
            KLineSource = new List<KPt>();
            TimeSource = new List<MinPt>();
            this.KeyDown += new KeyEventHandler(this.FrmChart_KeyDown);
            this.chtMain.MouseClick += this.ChtMain_MouseClick;

            AppEvent.GroupStockChange += AppEvent_GroupStockChangeAsync;
            this.chtMain.CharFormSymbolChanged += this.Instance_CharFormSymbolChanged;
            this.FormClosing += FrmChartFutures_FormClosing;
            OnSizeChanged(new EventArgs());
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // chtMain is null until InitializeComponent has created it, and size changes can
            // arrive before that.
            if (chtMain != null)
            {
                chtMain.Location = new Point(2, this.ClientPadding.Top);
                // Leaves 2 px on each side, so a 680 px wide client area gives a 676 px wide
                // chart.
                chtMain.Size = new Size(this.ClientSize.Width - 4, this.ClientSize.Height - ClientPadding.Vertical - 2);
                Invalidate();
            }
        }

        /// <summary>
        /// Detaches the static event so this closed form no longer reacts to group changes, and
        /// ends the K-line push subscription.
        /// </summary>
        private void FrmChartFutures_FormClosing(object sender, FormClosingEventArgs e)
        {
            AppEvent.GroupStockChange -= AppEvent_GroupStockChangeAsync;
            this.chtMain.CharFormSymbolChanged -= this.Instance_CharFormSymbolChanged;
            futuresMarketService.UnsubscribeAsync(subscribeCert);
        }
        private void Instance_CharFormSymbolChanged(List<string> obj)
        {
            // _currentSymbol is stored upper-case, so the comparison below ignores case.
            if (obj == null || obj.Count == 0 || string.IsNullOrEmpty(_currentSymbol))
            {
                return;
            }

            foreach (string item in obj)
            {
                if (item.Equals(_currentSymbol, StringComparison.OrdinalIgnoreCase))
                {
                    this.chtMain.Invalidate();
                    return;
                }
            }
        }
        private void ChtMain_MouseClick(object sender, MouseEventArgs e)
        {
            chtMain.IsShowCrossFigure = true;
        }

        private async void AppEvent_GroupStockChangeAsync(object sender, GroupStockChangeEventArgs e)
        {
            // Reacts only to other windows in the same group that name a different, non-empty
            // symbol. Passing false keeps this form from broadcasting the change again.
            if (GroupId.Equals(e.GroupId) && (!string.IsNullOrEmpty(e.Symbol) && !e.Symbol.Equals(_currentSymbol)) && (sender != this))
            {
                if (InvokeRequired)
                {
                    // The async lambda returns to Invoke at its first await, so Invoke does not
                    // wait for the search to finish.
                    this.Invoke(new Action(async () =>
                    {
                        await SearchAsync(e.Symbol, false);
                    }));
                }
                else
                {
                    await SearchAsync(e.Symbol, false);
                }
            }
        }

        private void FrmChart_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Escape)
            {
                chtMain.IsShowCrossFigure = false;
            }
        }

        /// <summary>
        /// for the initialize phase use.
        /// </summary>
        private void Init()
        {
            Icon = Icon.FromHandle(ProRes.icon_40_kline.GetHicon());
            MouseWheel += this.FrmChart_MouseWheel;
            chtMain.DrwRightTabBar += DrwRightTabBar;
            this.ClientSize = new Size(680, 542);
            chtMain.Location = new Point(ClientPadding.Left, ClientPadding.Top);
            chtMain.Size = new Size(this.ClientSize.Width - ClientPadding.Horizontal, this.ClientSize.Height - ClientPadding.Vertical - 2);
            chtMain.BarType = BarType.FUTURES_HK;
            cmptSearch = new UI.Component.CmptSearchBar(chtMain);
            cmptSearch.DataSource = symbolDataService.SymbolInfos;
            this.cmptSearch.TextSearch.BorderColor = GALMEZA.UI.Core.Style.Color_4D597E;
            // A search typed here uses the default groupChange of true, so windows in the same
            // group follow the new symbol.
            cmptSearch.Search += async (_, e) => await SearchAsync(e.String); ;
            SendKeys.Send("{Tab}");
        }
        private void DrwRightTabBar(Graphics g, Rectangle rectangle)
        {
            // Places the search bar 450 px from the tab bar's left edge, 26 px tall and centred
            // vertically; for a 40 px tall bar at y=0 the top is (40-26)/2 = 7.
            cmptSearch.Draw(g, new Rectangle(rectangle.Left + 450, (int)(rectangle.Y + (rectangle.Height - 26) / 2f), rectangle.Width - 8 - 450, 26));
        }
        private void FrmChart_MouseWheel(object sender, MouseEventArgs e)
        {
            // Forwards the wheel only when the pointer is over the chart and the OS version is at
            // most 6 major and 1 minor. For example 6.1 passes, while 6.2 and 10.0 do not. The
            // coordinates are shifted into the chart's client space.
            if (chtMain.ClientRectangle.Contains(e.Location) && Environment.OSVersion.Version.Major <= 6 && Environment.OSVersion.Version.Minor <= 1)
            {
                chtMain.OnMouseWheelEx(new MouseEventArgs(e.Button, e.Clicks, e.X - chtMain.Location.X, e.Y - chtMain.Location.Y, e.Delta));
            }
        }
        #region implement for ISearchable

        /// <summary>
        /// search symbol.
        /// </summary>
        /// <param name="symbol"></param>
        /// <returns> return false and switch consequent form if symbol is not Futures. </returns>
        public async Task<bool> SearchAsync(string symbol, bool groupChange = true)
        {
            if (!string.IsNullOrEmpty(symbol))
            {

                this.InvokeControlValue(() =>
                 {
                     this.cmptSearch.TextSearch.Text = symbol;
                 });
                SymbolInfo symbolInfo = null;
                try
                {
                    // Exact, case-sensitive match; an unknown symbol returns false and leaves the
                    // current chart as it is.
                    symbolInfo = symbolDataService.SymbolInfos.FirstOrDefault(x => x.Symbol == symbol);
                    if (symbolInfo == null) return false;

                }
                catch (Exception)
                {
                    Logger.Singleton.Error("搜索合约：" + symbol + "错误.");
                    return false;
                }
                this._currentSymbol = symbol.ToUpper();

                // Symbol type codes below 11000 go to the stock form, and this form closes.
                // Returning false tells the caller that the symbol was not shown here.
                if (symbolInfo.SymbolType.Code < 11000)
                {
                    await SwitchAsync(FormSpecies.Sotck, symbol, false);
                    if (groupChange) AppEvent.OnGroupStockChange(this, new GroupStockChangeEventArgs(GroupId, symbol));
                    this.Close();
                    return false;
                }
                else
                {
                    // Updates the title synchronously first. Search is async void, so SearchAsync
                    // returns true before any data has loaded.
                    BeforeSearch(symbol);

                    this.Search(symbol);
                    if (groupChange) AppEvent.OnGroupStockChange(this, new GroupStockChangeEventArgs(GroupId, _currentSymbol));
                    return true;
                }
            }

            return false;
        }

        public async void Search(string symbol)
        {
            try
            {
                if (string.IsNullOrEmpty(symbol)) return;
                // Fresh empty lists and three renders blank the time-share, minute and day panes,
                // so the previous symbol stays hidden while the requests run. From these calls,
                // the Render arguments are time-share points, reference price, day bars, minute
                // bars, symbol and count.
                KLineSource = new List<KPt>();
                TimeSource = new List<MinPt>();
                chtMain.Render(TimeSource, lastClosePrice, null, null, _currentSymbol, timeShareType.ShareTotalPointCount);
                chtMain.Render(null, 0, null, KLineSource, symbol, 331);
                chtMain.Render(null, 0, KLineSource, null, _currentSymbol, 331);

                // Up to 1500 minute bars from offset 0. They are sorted ascending before
                // conversion so the preClose chain runs in time order.
                IEnumerable<MinuteKLine> minKlineLst = await futuresMarketService.RequestKLineByLimitAsync(symbol, 0, 1500);
                if (minKlineLst != null && minKlineLst.Count() > 0)
                {
                    List<KPt> lstkpt = minKlineLst.OrderBy(a => a.Time).Select(minKlineFuture => KPtConvert(minKlineFuture)).ToList();
                    BindMinKLine(lstkpt);
                    MaxKlineTime = lstkpt.Max(maxTime => maxTime.Time);
                }

                var timeShareMsg = await futuresMarketService.RequestTimeSharingChartAsync(symbol);

                if (timeShareMsg != null)
                {
                    // A new TimeShareType is built only when a response arrives. Points are bound
                    // only when Datas is non-empty, and PerClosePrice becomes the time-share
                    // reference price.
                    timeShareType = new TimeShareType();
                    timeShareType.TradeTime = timeShareMsg.TimeBuckets;
                    chtMain.TimeShareType = timeShareType;

                    if (timeShareMsg.Datas.Count() > 0)
                    {
                        List<MinPt> lstKpt = timeShareMsg.Datas.Select(timeShareFuture => MinPtConvert(timeShareFuture)).ToList();
                        lastClosePrice = (float)timeShareMsg.PerClosePrice;
                        this.BindTimeShare(lstKpt);
                    }
                }

                // Day bars are sorted inside BindDayKLine and are not kept in a field, so pushes
                // never change the day pane.
                var dayKlineMsg = await futuresMarketService.RequestDayKLineByLimitAsync(symbol, 0, 1500);
                if (dayKlineMsg != null && dayKlineMsg.Count() > 0)
                {
                    List<KPt> listDayKpt = dayKlineMsg.Select(dayKlineFuture => KPtConvert(dayKlineFuture)).ToList();
                    BindDayKLine(listDayKpt);
                }

                // The callback uses BeginInvoke so that each pushed bar is merged on the UI thread
                // without blocking the caller. The certificate passed in is the one from the
                // previous subscription, and the returned certificate replaces it.
                var kLineSubscribe = new KLineSubscribe(
                    new KLineSubscribe.KLinePushCallBack((string klineSymbol, MinuteKLine data) =>
                    {
                        this.BeginInvoke(new Action(() => BindMinDataAsync(data)));
                    }),
                    subscribeCert,
                    new string[] { symbol });
                subscribeCert = await futuresMarketService.SubscribeKLineAsync(kLineSubscribe);

                this.Desc = this.Model.Code = symbol;
                base.TitleSymbolIcon();
                this.Invalidate();
            }
            catch (Exception ex)
            {
                Logger.Singleton.Info($"查询K线数据异常：{ex.Message}");
            }
        }

        private void BeforeSearch(string symbol)
        {
            // Invoke lets this run from any thread, and it blocks until the title has been
            // updated.
            this.Invoke(new Action(() =>
             {
                 this.Desc = this.Model.Code = symbol;
                 base.TitleSymbolIcon();
                 this.Invalidate();
             }));

        }

        /// <summary>
        /// PreClose is set to the day bar's own Close. The date is parsed with DateTime.Parse under
        /// the current culture.
        /// </summary>
        private KPt KPtConvert(DayKLine dayKlineFuture)
        {
            return new KPt()
            {
                High = dayKlineFuture.High,
                Open = dayKlineFuture.Open,
                Low = dayKlineFuture.Low,
                Close = dayKlineFuture.Close,
                TurnOver = dayKlineFuture.Turnover,
                Vol = long.Parse(dayKlineFuture.Vol.ToString()),
                Time = DateTime.Parse(dayKlineFuture.Date),
                PreClose = dayKlineFuture.Close
            };
        }

        /// <summary>
        /// The order of calls matters here: converting bars with closes 10 and then 11 gives
        /// PreClose values of the prior carry and then 10. Pushed bars also pass through this
        /// method and advance the carry.
        /// </summary>
        private KPt KPtConvert(MinuteKLine kline)
        {
            KPt temp = new KPt();
            temp.High = kline.High;
            temp.Open = kline.Open;
            temp.Low = kline.Low;
            temp.Close = kline.Close;
            temp.TurnOver = kline.Turnover;
            temp.Vol = long.Parse(kline.Vol.ToString());
            temp.Time = DateTime.Parse(kline.Time);
            temp.PreClose = preClose;
            preClose = temp.Close;
            return temp;
        }
        private MinPt MinPtConvert(MinuteKLine kline)
        {
            return new MinPt()
            {
                Close = kline.Close,
                Time = DateTime.Parse(kline.Time),
                TurnOver = kline.Turnover,
                Vol = long.Parse(kline.Vol.ToString())
            };
        }

        private readonly object LockerTimeShare = new object();
        private void BindTimeShare(List<MinPt> minPts)
        {
            // Drops points after the last axis slot, or keeps all of them when the axis is empty,
            // then sorts and pads from index 0 before rendering.
            minPts = minPts.Where(a => timeShareType.TimeXAxis.Count == 0 || a.Time <= timeShareType.TimeXAxis.Last()).OrderBy(a => a.Time).ToList();
            this.TimeSource = minPts;
            FillTimeShareAsync(0);
            this.chtMain.Render(minPts, lastClosePrice, null, null, _currentSymbol, this.timeShareType.ShareTotalPointCount);
            this.chtMain.Invalidate();
        }

        /// <summary>
        /// Walks neighbouring pairs from startIdx under LockerTimeShare. A next point beyond the
        /// last axis slot triggers a full reload of the current symbol and stops the walk. A pair
        /// that is not exactly one minute apart is padded.
        /// </summary>
        private void FillTimeShareAsync(int startIdx)
        {
            try
            {
                lock (LockerTimeShare)
                {
                    if (TimeSource.Count >= 2)
                    {
                        while (startIdx < TimeSource.Count - 1)
                        {
                            if (TimeSource[startIdx + 1].Time > timeShareType.TimeXAxis.Last())
                            {
                                BeforeSearch(_currentSymbol);                               
                                Search(_currentSymbol);
                                return;
                            }
                            else if (TimeSource[startIdx].Time.AddMinutes(1) != TimeSource[startIdx + 1].Time)
                            {
                                List<MinPt> timeSourceTemp = new List<MinPt>();
                                // endIdx is the axis slot of the left point of the gap. The
                                // loop adds axis slots after it until the next slot reaches
                                // the right point's time.
                                int endIdx = timeShareType.TimeXAxis.FindIndex(a => a == TimeSource[startIdx].Time);

                                // Padding example: left point 10:00, right point 10:03, and an
                                // axis holding every minute. The loop adds 10:01 and 10:02, each
                                // with the left close and turnover and zero volume. After a gap of
                                // 11:30 to 13:00 where the axis jumps straight to 13:00, nothing
                                // is added.
                                if (endIdx > 0)
                                {
                                    while (timeShareType.TimeXAxis[endIdx + 1] < TimeSource[startIdx + 1].Time)
                                    {
                                        endIdx++;
                                        timeSourceTemp.Add(
                                            new MinPt()
                                            {
                                                Close = TimeSource[startIdx].Close,
                                                Time = timeShareType.TimeXAxis[endIdx],
                                                TurnOver = TimeSource[startIdx].TurnOver,
                                                Vol = 0
                                            });
                                    }
                                    TimeSource.InsertRange(startIdx + 1, timeSourceTemp);
                                }
                                else
                                {
                                    // Reached when the left point is not on the axis (-1) or sits
                                    // on its first slot (0). The point is removed and startIdx is
                                    // decremented, so the same index is checked again against the
                                    // following point.
                                    TimeSource.Remove(TimeSource[startIdx]);
                                    startIdx--;
                                }
                                // Skips over the inserted points; in the 10:00 to 10:03 example,
                                // startIdx advances by 2 and then by 1, landing on the 10:03
                                // point.
                                startIdx += timeSourceTemp.Count;
                            }
                            startIdx++;
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void BindMinKLine(List<KPt> lstKpt)
        {
            // Keeps a reference to this list, which later pushes change in place.
            KLineSource = lstKpt;

            this.chtMain.Render(null, 0, null, lstKpt, _currentSymbol, 331);
            this.chtMain.Invalidate();
        }

        private void BindDayKLine(List<KPt> lstKpt)
        {
            lstKpt = lstKpt.OrderBy(a => a.Time).ToList();
            this.chtMain.Render(null, 0, lstKpt, null, _currentSymbol, 331);
            this.chtMain.Invalidate();
        }

        /// <summary>
        /// Chooses one of three cases by comparing the bar's time with MaxKlineTime. A newer bar is
        /// appended to both lists, padded from the second-to-last point, and moves MaxKlineTime
        /// forward. An equal time replaces the last entries, since that bar is still forming. An
        /// older bar patches matching entries, or otherwise inserts a minute bar only.
        /// </summary>
        private void BindMinDataAsync(MinuteKLine kptSource)
        {
            KPt klineKpt = KPtConvert(kptSource);
            MinPt timeKpt = MinPtConvert(kptSource);

            if (MaxKlineTime < klineKpt.Time)
            {
                KLineSource.Add(klineKpt);
                TimeSource.Add(timeKpt);
                FillTimeShareAsync(TimeSource.Count() - 2);
                MaxKlineTime = klineKpt.Time;
            }
            else if (MaxKlineTime == klineKpt.Time)
            {
                if (KLineSource.Count > 0)
                {
                    // On a repeat of the same minute, KPtConvert has just taken PreClose from that
                    // bar's own earlier close. For example, a 10:05 bar with close 100 and
                    // PreClose 99 is updated to close 101: conversion yields PreClose 100, and
                    // this line restores 99.
                    klineKpt.PreClose = KLineSource[KLineSource.Count - 1].PreClose;
                    KLineSource[KLineSource.Count - 1] = klineKpt;
                }
                else
                {
                    KLineSource.Add(klineKpt);
                }
                if (TimeSource.Count > 0)
                {
                    TimeSource[TimeSource.Count - 1] = timeKpt;
                }
                else
                {
                    TimeSource.Add(timeKpt);
                }
            }
            else
            {
                int idx = KLineSource.FindIndex(kline => kline.Time.Subtract(klineKpt.Time).TotalSeconds == 0);
                int idxTime = TimeSource.FindIndex(kline => kline.Time == timeKpt.Time);

                if (idx >= 0 && idxTime >= 0)
                {
                    KLineSource[idx] = klineKpt;
                    TimeSource[idxTime] = timeKpt;
                    FillTimeShareAsync(idxTime);
                }
                else
                {
                    // Finds the first bar at least 60 s after the pushed one. Index 1 inserts at
                    // 0, a larger index inserts at that index, and -1 or 0 leaves the list
                    // unchanged. TimeSource is not touched in this branch.
                    int index = KLineSource.FindIndex(kline => kline.Time.Subtract(klineKpt.Time).TotalSeconds >= 60);
                    if (index > 0)
                    {
                        if (index - 1 > 0)
                        {
                            KLineSource.Insert(index, klineKpt);
                        }
                        else
                        {
                            KLineSource.Insert(0, klineKpt);
                        }
                    }
                }
            }

            // Re-renders only the time-share and minute panes; the day pane keeps its data.
            this.chtMain.Render(TimeSource, lastClosePrice, null, null, _currentSymbol, this.timeShareType.ShareTotalPointCount);
            this.chtMain.Render(null, 0, null, KLineSource, _currentSymbol, 331);

            this.chtMain.Invalidate();
        }
        /// <summary>
        /// Draws nothing; the search bar is drawn through the chart's DrwRightTabBar event instead.
        /// </summary>
        public void Draw(Graphics g, Rectangle rect)
        {

        }
        #endregion
    }
}
