/*
 * Shows intraday time-share, day candle and minute candle data for one symbol in a candlestick
 * chart, with a search box drawn into the chart's right tab bar. A symbol arrives from the search
 * box, from a group broadcast or from an adjustment change, and each of these paths goes through
 * SearchAsync. SearchAsync resolves the symbol, hands symbols with a futures-range type code to
 * another form, and otherwise calls Search to send the market requests. Replies come back through
 * the Receive methods, which build each series and render it; candle replies pass through
 * ForCurrentSymbol so that a reply for an earlier search is dropped. Minute candles are cached per
 * symbol and adjustment in MinKLineData, so a repeat search asks only for the newest bar.
 */
using GALMEZA.Common;
using GALMEZA.Common.Extends;
using GALMEZA.Control.Bar;
using GALMEZA.Control.Charts.CandleSticks;
using GALMEZA.Service.DataExport;
using GALMEZA.Service.Market;
using GALMEZA.Service.Market.StockMarket;
using GALMEZA.Service.Model;
using GALMEZA.Service.Storage;
using GALMEZA.StockLibrary;
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Forms;
using GALMEZA.UI.ViewModel;
using static GALMEZA.UI.ViewModel.ModelEnum;
using VTradePro.App_Code;
using VTradePro.App_Code.Resources;
using VTradePro.FrmAbstract;
using VTradePro.UI.Component;
using GALMEZA.Service;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace VTradePro.FrmCommon
{
    public class FrmChart : SwitchableFrom, ISearchableFrom
    {
        /// <summary>
        /// Upper-cased form of the shown symbol, set by SearchAsync; it is used to match repaint
        /// and group events, to label rendered series, and as the lookup key in JudgeStockIdx.
        /// </summary>
        public string _currentSymbol;
        private IMarketMsg market;
        private CmptSearchBar cmptSearch;
        private System.Threading.Timer timer;
        private int lastTimeShareCount = 0;
        /// <summary>
        /// Number of minute candles to request: 10 for a symbol and adjustment that are not yet
        /// cached, 1 once MinKLineData holds them.
        /// </summary>
        private int MinKLineCount = 0;
        /// <summary>
        /// Static, so a single lock is shared by every chart form; it serializes the appends to
        /// lstKLineData while the paged day-candle replies come in.
        /// </summary>
        private static readonly object lockKlineMsg = new object();
        /// <summary>
        /// Minute-candle cache keyed by symbol plus adjustment name, for example "ABCPrev";
        /// ReceiveMinKLineMsg merges each reply into the entry for currentSymbolfq.
        /// </summary>
        private  Dictionary<string, List<KPt>> MinKLineData { get; }

        private FqType fqType;
        private int symbolType;
        /// <summary>
        /// Cache key of the last searched symbol and adjustment; ForCurrentSymbol compares against
        /// it to drop replies from earlier searches.
        /// </summary>
        private string currentSymbolfq;
        private readonly ISymbolDataService symbolDataService;
        /// <summary>
        /// Day candles gathered from the paged replies of the current search; Search replaces it
        /// with an empty list each time.
        /// </summary>
        private List<KPt> lstKLineData;
        private string FristSymbol;
        private System.ComponentModel.IContainer components = null;
        private CandleSticksChart chtMain;

        public override FormSpecies Species => FormSpecies.Sotck;

        public override FormDomain Domain => FormDomain.KLine;

        public override bool CanGroup => true;

        public FrmChart(ISymbolDataService SymbolDataService, IServiceProvider serviceProvider) : base(serviceProvider)
        {
            // Must run first because it creates chtMain, which Init and the event hookups below
            // use.
            InitializeComponent();
            symbolDataService = SymbolDataService;
            Model.Type = FormType.KLine;
            MinKLineData = new Dictionary<string, List<KPt>>();
            // Reads the current window style and ORs in the popup flag, so the other style bits
            // are kept.
            Win32.SetWindowLong(Handle, Win32.GWL_STYLE,Win32.GetWindowLong(Handle, Win32.GWL_STYLE) | Win32.WS_POPUP);
            // Set after InitializeComponent, so this 300x300 minimum replaces the 748x528 minimum
            // set there.
            this.MinimumSize = new Size(300, 300);

            Init();
            this.KeyDown += FrmChart_KeyDown;
            chtMain.MouseClick += ChtMain_MouseClick;
            AppEvent.GroupStockChange += AppEvent_GroupStockChangeAsync;
            chtMain.CharFormSymbolChanged += Instance_CharFormSymbolChanged;
            // FrmChart_FormClosing removes the static AppEvent handlers added here and in Init, so
            // a closed form stops receiving broadcasts.
            FormClosing += FrmChart_FormClosing;
            // Lays out the chart once for the ClientSize that Init set.
            OnSizeChanged(new EventArgs());
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Size changes can arrive before InitializeComponent has created chtMain, which is why
            // chtMain is checked for null.
            if (chtMain != null)
            {
                chtMain.Location = new Point(2, ClientPadding.Top);
                // Leaves a 2-pixel margin on the left, right and bottom. For example, a 680-wide
                // client gives a 676-wide chart.
                chtMain.Size = new Size(ClientSize.Width - 4, ClientSize.Height - ClientPadding.Vertical - 2);
                Invalidate();
            }
        }

        private void FrmChart_FormClosing(object sender, FormClosingEventArgs e)
        {
            AppEvent.GroupStockChange -= AppEvent_GroupStockChangeAsync;
            AppEvent.FqTypeChangeEvent -= FqTypeChangeAsync;
            chtMain.CharFormSymbolChanged -= Instance_CharFormSymbolChanged;
        }

        private void Instance_CharFormSymbolChanged(List<string> obj)
        {
            // Does nothing for an empty list or when no symbol is shown yet. Otherwise it repaints
            // once if any listed symbol matches the current one, ignoring case.
            if (obj == null || obj.Count == 0 || string.IsNullOrEmpty(_currentSymbol))
                return;
            foreach (var item in obj)
            {
                if (item.Equals(_currentSymbol, StringComparison.OrdinalIgnoreCase))
                {
                    chtMain.Invalidate();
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
            // Acts only on broadcasts for this form's group that name a non-empty symbol different
            // from the current one and that this form did not raise itself.
            if (GroupId.Equals(e.GroupId) && !string.IsNullOrEmpty(e.Symbol) && !e.Symbol.Equals(_currentSymbol) && sender != this)
            {
                if (InvokeRequired)
                {
                    // When the event is raised from another thread, the search is marshalled onto
                    // the UI thread.
                    Invoke(new Action(async () =>
                    {
                        // Passing groupChange false keeps the search from broadcasting the symbol
                        // back to the group; otherwise the symbol would echo between linked forms.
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
            // Escape hides the cross figure that a mouse click on the chart turns on.
            if (e.KeyData == Keys.Escape)
            {
                chtMain.IsShowCrossFigure = false;
                return;
            }
        }

        private void Init()
        {
            market = GALMEZA.Service.Market.StockMarket.HsMarket.Instance;
            Icon = Icon.FromHandle(ProRes.icon_40_kline.GetHicon());
            MouseWheel += FrmChart_MouseWheel;
            // The chart calls DrwRightTabBar while it paints its right tab bar, and that is where
            // the search box is drawn.
            chtMain.DrwRightTabBar += DrwRightTabBar;
            ClientSize = new Size(680, 542);
            chtMain.Location = new Point(ClientPadding.Left, ClientPadding.Top);
            chtMain.Size = new Size(ClientSize.Width-ClientPadding.Horizontal, ClientSize.Height - ClientPadding.Vertical-2);
            chtMain.BarType = BarFactory.BarType.STOCK_HK;
            cmptSearch = new CmptSearchBar(chtMain);
            cmptSearch.DataSource = symbolDataService.SymbolInfos;
            cmptSearch.TextSearch.BorderColor = Style.Color_4D597E;
            // User searches keep the default groupChange of true, so the chosen symbol is
            // broadcast to the form's group.
            cmptSearch.Search += async (_, e) => await SearchAsync(e.String);
            MinKLineCount = 10;
            FristSymbol = string.Empty;
            fqType = FqType.Non;
            SendKeys.Send("{Tab}");
            AppEvent.FqTypeChangeEvent += FqTypeChangeAsync;
        }
        private async void FqTypeChangeAsync(object sender, StringEventArgs e)
        {
            // int.Parse throws on a non-numeric string. Values other than 0, 1 and 2 keep the
            // current adjustment but still re-run the search.
            switch (int.Parse(e.String))
            {
                case 0:
                    fqType = FqType.Non;
                    break;
                case 1:
                    fqType = FqType.Prev;
                    break;
                case 2:
                    fqType = FqType.Next;
                    break;
                default:
                    break;
            }
            // Requests the shown symbol again under the new adjustment without broadcasting it. If
            // no symbol is shown, SearchAsync just returns false.
            await SearchAsync(_currentSymbol,false);
        }

        private void DrwRightTabBar(Graphics g, Rectangle rectangle)
        {
            // Places a 26-pixel-high search box, centred vertically, from 450 pixels right of the
            // bar's left edge to 8 pixels short of its right edge. For example, a bar at (0, 0,
            // 800, 40) gives (450, 7, 342, 26).
            cmptSearch.Draw(g, new Rectangle(rectangle.Left + 450, (int)(rectangle.Y + (rectangle.Height - 26.0f) / 2), rectangle.Width - 8 - 450, 26));
        }

        private void TimerFunc(object obj)
        {
            if (this.lastTimeShareCount < 330)
            {
                if (!string.IsNullOrEmpty(Desc))
                {
                    MinKLineCount = FristSymbol != Desc ? 10 : 1;
                    market.GetChartMsg(ReceiveTimeShare, MarketType.HK, Desc, MsgType.TimeShare, symbolType,
                        FqType.Non, 0, 0);
                    market.GetChartMsg(ForCurrentSymbol(ReceiveMinKLineMsg), MarketType.HK, Desc, MsgType.MinKline, symbolType,
                        fqType, MinKLineCount, 0);

                }
            }
        }

        private void FrmChart_MouseWheel(object sender, MouseEventArgs e)
        {
            if (chtMain.ClientRectangle.Contains(e.Location))
            {
                // Forwards the wheel to the chart, translated to chart coordinates, only when the
                // OS major version is at most 6 and the minor version is at most 1. For example,
                // 6.1 and 5.1 qualify, but 6.2 and 10.0 do not.
                if (Environment.OSVersion.Version.Major <= 6 && Environment.OSVersion.Version.Minor <= 1)
                {
                    chtMain.OnMouseWheelEx(new MouseEventArgs(e.Button, e.Clicks, e.X - chtMain.Location.X, e.Y - chtMain.Location.Y, e.Delta));
                }
            }
        }



        public async Task<bool> SearchAsync(string symbol, bool groupChange = true)//执行查询,根据查询结果初始页面上的信息
        {
            if (string.IsNullOrEmpty(symbol))
            {
                return false;
            }
            // The search box shows the requested symbol even if the lookup below fails.
            InvokeControlValue(new Action(() =>
            {
                cmptSearch.TextSearch.Text = symbol;
            }));
            SymbolInfo symbolInfo;//遍历合约

            try
            {
                // Exact, case-sensitive match on the symbol; an unknown symbol returns false
                // without sending any request.
                symbolInfo = symbolDataService.SymbolInfos.FirstOrDefault(x => x.Symbol == symbol);
                if (symbolInfo == null)
                    return false;
            }
            catch (Exception)
            {
                GALMEZA.Common.Logs.Logger.Singleton.Error("搜索合约："+ symbol + "错误.");
                return false;
            }
            Desc = Model.Code = symbol.ToUpper();
            // Type codes of 11000 and above go to a futures form: this form switches, optionally
            // broadcasts, closes itself and returns false.
            if (symbolInfo.SymbolType.Code >= 11000)//期货窗体 超过期货类型
            {
                timer?.Dispose();
                await SwitchAsync(FormSpecies.Futures, symbol, false);
                if (groupChange)
                {
                    AppEvent.OnGroupStockChange(this, new GroupStockChangeEventArgs(GroupId, symbol));
                }
                Close();
                return false;
            }
            _currentSymbol = Desc;
            MinKLineCount = 10;
            // A cached entry for this symbol and adjustment means only the newest minute candle is
            // needed, because ReceiveMinKLineMsg merges it into the cache.
            if (MinKLineData.Keys.Contains(symbol + fqType.ToString()))
            {
                MinKLineCount = 1;
            }
            // Must be set before Search so that ForCurrentSymbol captures the new key. For
            // example, "ABC" with FqType.Prev gives "ABCPrev".
            currentSymbolfq = symbol + fqType.ToString();
            symbolType = symbolInfo.SymbolType.Code;
            Desc = Model.Code = symbol;
            Search(symbol);

            if (groupChange)
            {
                AppEvent.OnGroupStockChange(this, new GroupStockChangeEventArgs(GroupId, symbol));
            }
            return true;
        }

        public void Search(string symbol)
        {
            if (string.IsNullOrEmpty(symbol) || string.IsNullOrEmpty(symbolType.ToString()))
            {
                return;
            }
            Desc = Model.Code = symbol;
            // Cleared before the day-candle pages are requested, so the replies to this search
            // build on an empty list.
            lstKLineData = new List<KPt>();
            // Time-share data is always requested unadjusted and is not wrapped by
            // ForCurrentSymbol.
            market.GetChartMsg(ReceiveTimeShare, MarketType.HK, symbol, MsgType.TimeShare, symbolType, FqType.Non, 0, 0);
            int multiple = 3;
            for (int i = 0; i < multiple; i++)//防止数据错乱（服务器上限500），否则历史K线会错乱，求的范围：1 ～ 500*multiple
            {
                // Requests three pages of 500 at offsets 0, 500 and 1000. ReceiveKLineMsg sorts
                // the merged list by time, so the order in which pages arrive does not matter.
                market.GetChartMsg(ForCurrentSymbol(ReceiveKLineMsg), MarketType.HK, symbol, MsgType.Kline, symbolType, fqType, 500 * 1, 500 * i);
            }

            market.GetChartMsg(ForCurrentSymbol(ReceiveMinKLineMsg), MarketType.HK, symbol, MsgType.MinKline, symbolType, fqType, MinKLineCount, 0);
            TitleSymbolIcon();
            Invalidate(TitleRect);
        }

        /// <summary>
        /// Hands a candle reply on only while the symbol and adjustment it was asked for are still
        /// shown, so a late reply of an earlier symbol is neither appended nor cached.
        /// </summary>
        private Action<object, object> ForCurrentSymbol(Action<object, object> receive)
        {
            // Captured when the request is made and compared when the reply arrives. For example,
            // a reply for "ABCNon" that arrives after a switch to "XYZNon" is dropped.
            string requested = currentSymbolfq;
            return (obj, obj2) =>
            {
                if (requested == currentSymbolfq)
                {
                    receive(obj, obj2);
                }
            };
        }

        public void ReceiveTimeShare(Object obj, Object obj2)
        {
            // Replies that are not a MinPt list are ignored.
            if (!(obj is List<MinPt> lstData))
            {
                return;
            }
            lastTimeShareCount = lstData.Count;
            // obj2 must be a boxed float; any other type makes this unboxing cast throw.
            float lastClose = (float)obj2;
            // For index symbols, each point is rebuilt with its turnover also passed in the volume
            // slot, truncated to long.
            if (JudgeStockIdx())
            {
                List<MinPt> lst = new List<MinPt>();
                foreach (var item in lstData)
                {
                    MinPt kPt = new MinPt(item.Time, item.Close, (long)item.TurnOver, item.TurnOver); //主要是给指数赋值
                    lst.Add(kPt);
                }
                // Time-share points and the previous close go in Render's first two arguments,
                // with both candle slots null.
                chtMain.Render(lst, (float)lastClose, null, null, _currentSymbol, 331);
            }
            else
            {
                chtMain.Render(lstData, (float)lastClose, null, null, _currentSymbol, 331);
            }
        }

        public void ReceiveKLineMsg(Object obj, Object obj2)
        {
            try
            {
                lock (lockKlineMsg)
                {
                    if (!(obj is List<KPt> lstData))
                    {
                        return;
                    }
                    if (JudgeStockIdx())
                    {
                        foreach (var item in lstData)
                        {
                            //主要是给指数赋值
                            KPt kPt = new KPt(item.Time, item.Open, item.Close, item.High, item.Low, (long)item.TurnOver, item.PreClose, item.TurnOver);
                            lstKLineData.Add(kPt);
                        }
                        // The index path also removes duplicates; both paths order oldest first.
                        var lst = lstKLineData.Distinct().OrderBy(a => a.Time).ToList();
                        // Day candles go in Render's third argument.
                        chtMain.Render(null, 0, lst, null, _currentSymbol, 331);
                    }
                    else
                    {
                        // Each reply renders the whole accumulated list again, so the chart fills
                        // in page by page.
                        lstKLineData.AddRange(lstData);
                        var lst = lstKLineData.OrderBy(a => a.Time).ToList();
                        chtMain.Render(null, 0, lst, null, _currentSymbol, 331);
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }

        }

        public void ReceiveMinKLineMsg(Object obj, Object obj2)
        {
            if (!(obj is List<KPt> kPt))
            {
                return;
            }
            List<KPt> lstData = new List<KPt>();
            List<KPt> temp = new List<KPt>();
            // Looks up the cached list for the current key; a missing entry and an empty entry
            // both count as not cached.
            foreach (KeyValuePair<string, List<KPt>> item in MinKLineData)
            {
                if (item.Key.Equals(currentSymbolfq))
                {
                    temp = item.Value;
                }
            }
            if (temp.Count == 0)
            {
                // The first reply for a key is stored as received.
                MinKLineData.AddOrUpdate(currentSymbolfq, kPt);
                temp = kPt;
            }
            else
            {
                // Keeps cached candles strictly older than the newest cached time and takes reply
                // candles from that time on, so the last cached bar is replaced by its fresh
                // version. For example, a cache of 9:30, 9:31 and 9:32 with a reply of 9:32 and
                // 9:33 becomes 9:30, 9:31, 9:32 (new) and 9:33. Reply candles older than that time
                // are dropped.
                var maxTime = temp.Select(a => a.Time).Max();
                var tempPt = kPt.Where(a => a.Time >= maxTime).ToList();
                if (tempPt != null)
                {
                    temp = temp.Where(a => a.Time < maxTime).ToList();
                    temp.AddRange(tempPt);
                    MinKLineData.AddOrUpdate(currentSymbolfq, temp);
                }
            }
            lstData = temp;
            // Makes a sorted copy for rendering; the cache keeps its merge order.
            lstData = lstData.OrderBy(a => a.Time).ToList();

            if (JudgeStockIdx())
            {
                List<KPt> lst = new List<KPt>();
                foreach (var item in lstData)
                {
                    //主要是给指数赋值
                    KPt alues = new KPt(item.Time, item.Open, item.Close, item.High, item.Low, (long)item.TurnOver, item.PreClose, item.TurnOver);
                    lst.Add(alues);
                }
                // Minute candles go in Render's fourth argument.
                chtMain.Render(null, 0, null, lst, _currentSymbol, 331);
                chtMain.Invalidate();
            }
            else
            {
                chtMain.Render(null, 0, null, lstData, _currentSymbol, 331);
                chtMain.Invalidate();
            }
        }

        private bool JudgeStockIdx()
        {
            try
            {
                // Type code 10001 marks an index, which switches the Receive methods to the
                // rebuilt-point path. Any exception during the lookup is logged and treated as not
                // an index.
                if (CurrentInfo.Instance.DicTotalStockJson.TryGetValue(_currentSymbol, out SymbolInfo model))
                {
                    if (model?.SymbolType?.Code == 10001)
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (Exception e)
            {
                GALMEZA.Common.Logs.Logger.Singleton.Error("K线JSON转对象异常。", e);
                return false;
            }
        }

        /// <summary>
        /// Left empty so no base background is painted behind the chart.
        /// </summary>
        protected override void AddBackground(Graphics g)
        {

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The sizes set here are replaced later by the constructor, Init and OnSizeChanged.
        /// </summary>
        private void InitializeComponent()
        {
            chtMain = new CandleSticksChart();
            SuspendLayout();
            chtMain.Location = new Point(3, 55);
            chtMain.Name = "chtMain";
            chtMain.Size = new Size(1572, 1086);
            chtMain.TabIndex = 0;
            AutoScaleDimensions = new SizeF(6F, 12F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(748, 528);
            Controls.Add(chtMain);
            MinimumSize = new Size(748, 528);
            Name = "FrmChart";
            Text = "K线";
            ResumeLayout(false);
        }
    }
}
