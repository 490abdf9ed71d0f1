/*
 * Shows a time-and-sales list for one futures symbol. A search bar supplies the symbol,
 * SearchAsync looks it up in the symbol list, and Search loads recent trades and then subscribes
 * to live ones. Both feed a shared ConcurrentQueue that the CmptTos table reads. Symbols whose
 * type code is below 11000 are handed to a stock-species window, and this form then closes.
 * currentSymbol decides which incoming trades are kept, group broadcasts keep windows sharing a
 * GroupId on one symbol, and closing the form detaches from broadcasts and drops the market
 * subscription.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using GALMEZA.Common;
using GALMEZA.Common.Extends;
using GALMEZA.Common.Logs;
using VTradePro.App_Code.Resources;
using GALMEZA.Service;
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Forms;
using GALMEZA.Service.Market;
using GALMEZA.Service.Market.FuturesMarket;
using GALMEZA.Service.Model;
using VTradePro.FrmAbstract;
using VTradePro.UI.Component;
using System.Linq;
using GALMEZA.Service.Storage;
using GALMEZA.ChineseBrokerCompliance;

namespace VTradePro
{
    public class FrmTosFutures : SwitchableFrom, ISearchableFrom
    {
        #region 属性
        /// <summary>
        /// 控件单元
        /// </summary>
        private CmptTos cmptTos;
        private string currentSymbol;
        private CmptSearchBar cmptSearch;
        private CmptFooter cmptFooter;

        /// <summary>
        /// 数据源
        /// </summary>
        private ConcurrentQueue<Tos> TosDataSource;
        /// <summary>
        /// 返回订阅结果
        /// </summary>
        private ISubscribeCert TosSubscribeResult;
        /// <summary>
        /// 市场数据服务
        /// </summary>
        IFuturesMarketService FuturesMarketService = null;
        private readonly ISymbolDataService symbolDataService;

        private System.ComponentModel.IContainer components;

        #endregion

        #region 重写
        /// <summary>
        /// 当前窗口的种类
        /// </summary>
        public override FormSpecies Species => FormSpecies.Futures;

        /// <summary>
        /// 当前窗口的域
        /// </summary>
        public override FormDomain Domain => FormDomain.Tos;

        /// <summary>
        /// 窗口是否可以被节点程组管理
        /// </summary>
        public override bool CanGroup => true;

        #endregion

        #region builder
        /// <summary>
        /// 构造函数
        /// </summary>
        public FrmTosFutures(IFuturesMarketService futuresMarketService, ISymbolDataService symbolDataService, IServiceProvider serviceProvider) :
            base(serviceProvider)
        {
            FuturesMarketService = futuresMarketService;
            this.symbolDataService = symbolDataService;
            InitializeComponent();

            cmptTos = new CmptTos(this);

            this.cmptTos.BackColor = GALMEZA.UI.Core.Style.BackColorProperty.GetValue<Color>(typeof(DefForm));

            this.BackColor = GALMEZA.UI.Core.Style.BackColorProperty.GetValue<Color>(typeof(DefForm));

            // WS_POPUP is ORed into the style bits read back from the handle, so the existing
            // flags are kept; reading Handle here forces the window handle to be created inside
            // the constructor.
            Win32.SetWindowLong(this.Handle, Win32.GWL_STYLE, Win32.GetWindowLong(this.Handle, Win32.GWL_STYLE) | Win32.WS_POPUP);

            ClientSize = new Size(230, 416);

            IConImage = ProRes.icon_32_tos;
            Icon = Icon.FromHandle(ProRes.icon_32_tos.GetHicon());
            this.Model.Type = GALMEZA.UI.ViewModel.ModelEnum.FormType.TosFutureForm;
            cmptSearch = new CmptSearchBar(this);
            cmptSearch.DataSource = symbolDataService.SymbolInfos;
            // Searches typed into the bar use SearchAsync's default groupChange of true, so they
            // are broadcast to the group.
            cmptSearch.Search += async (_, e) =>
            {
                await SearchAsync(e.String);
            };
            TosDataSource = new ConcurrentQueue<Tos>();
            // The table reads this same queue instance, so refreshing the display means changing
            // TosDataSource and then calling ResetAll.
            cmptTos.TosSource = TosDataSource;
            // The third column starts hidden; saved state may hide further columns when it loads.
            cmptTos.DrwTbTos.Columns[2].IsVisiable = false;

            cmptFooter = new CmptFooter(this);

            FormName = "Tos";

            // This handler is removed in the FormClosed handler; otherwise the event source would
            // keep a reference to the closed form and keep calling it.
            AppEvent.GroupStockChange += this.AppEvent_GroupStockChangeAsync;

            this.FormClosed += FrmTos_FormClosedAsync;

            this.StateLoaded += FrmTosFutures_StateLoaded;

            this.StateSaving += FrmTosFutures_StateSaving;

            this.MouseMove += FrmTos_MouseMove;
            this.MouseLeave += FrmTos_MouseLeave;
        }

        private void FrmTos_MouseLeave(object sender, EventArgs e)
        {
            // The table is reset only when the scroll bar actually changes from shown to hidden,
            // so repeated leave events cause no extra layout.
            if (cmptTos.DrwTbTos.ShowScrollBar)
            {
                cmptTos.DrwTbTos.ShowScrollBar = false;
                cmptTos.DrwTbTos.ResetTable();
            }
        }

        private void FrmTos_MouseMove(object sender, MouseEventArgs e)
        {
            // MouseMove is raised for the whole form, so the pointer is tested against the table's
            // rectangle; the scroll bar appears only over the table, and ResetTable runs only on
            // the change from hidden to shown.
            if (cmptTos.ClientRectangle.Contains(e.Location))
            {
                if (!cmptTos.DrwTbTos.ShowScrollBar)
                {
                    cmptTos.DrwTbTos.ShowScrollBar = true;
                    cmptTos.DrwTbTos.ResetTable();
                }
            }
        }

        /// <summary>
        /// Saves the indices of the currently hidden columns under the "col" key, which the
        /// StateLoaded handler reads back.
        /// </summary>
        private void FrmTosFutures_StateSaving(object sender, SatateSaveEventsArgs e)
        {
            //隐藏的列
            State["col"] = GetHideColumIndex();
        }

        /// <summary>
        /// The saved "col" value is cast with as, so anything stored there that is not an
        /// IEnumerable&lt;int&gt; arrives as null.
        /// </summary>
        private void FrmTosFutures_StateLoaded(object sender, EventArgs e)
        {
            //隐藏的列
            SetColumVisibale(State["col"] as System.Collections.Generic.IEnumerable<int>, false);
        }
        #endregion

        #region event

        private async void FrmTos_FormClosedAsync(object sender, FormClosedEventArgs e)
        {
            // The group handler is detached before the awaited unsubscribe, so no group change can
            // start a new search while the subscription is being dropped.
            AppEvent.GroupStockChange -= this.AppEvent_GroupStockChangeAsync;
            await FuturesMarketService.UnsubscribeAsync(TosSubscribeResult);
        }

        #endregion

        protected override bool IsDock => true;

        #region event

        private async void AppEvent_GroupStockChangeAsync(object sender, GroupStockChangeEventArgs e)
        {
            // Acts only on a broadcast for this window's group that carries a non-empty symbol
            // different from the current one and was not raised by this form, so a window does not
            // react to its own OnGroupStockChange call.
            if (GroupId.Equals(e.GroupId) && !string.IsNullOrEmpty(e.Symbol) && !e.Symbol.Equals(currentSymbol) && sender != this)
            {
                if (this.InvokeRequired)
                {
                    // Off the UI thread the search is marshalled with Invoke; both branches pass
                    // groupChange false, so a change received from the group is not broadcast back
                    // to it.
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
        #endregion

        #region public method
        public async Task<bool> SearchAsync(string symbol, bool groupChange = true)
        {
            bool bRet = false;

            try
            {
                if (!string.IsNullOrEmpty(symbol))
                {
                    // The search box text changes even if the symbol later turns out to be
                    // unknown.
                    InvokeControlValue(() =>
                    {
                        this.cmptSearch.TextSearch.Text = symbol;
                    });


                    SymbolInfo realtedStocks;
                    try
                    {
                        // The lookup matches the symbol exactly as given, before upper-casing; no
                        // match returns false and leaves the current data and subscription
                        // untouched.
                        realtedStocks = symbolDataService.SymbolInfos.FirstOrDefault(x => x.Symbol == symbol);
                        if (realtedStocks is null)
                        {
                            return false;
                        }
                    }
                    catch (System.Exception ep)
                    {
                        Logger.Singleton.Error("搜索合约：" + symbol + "错误.", ep);
                        return false;
                    }

                    if (realtedStocks == null)
                    {
                        return false;
                    }

                    // currentSymbol is stored upper-cased, and Search receives this value, so the
                    // live-trade filter compares upper-cased symbols.
                    currentSymbol = symbol.ToUpper();

                    // Type codes below 11000 go to the stock-species window: after the switch and
                    // an optional broadcast, this form closes and the method returns false even
                    // though the symbol was handled.
                    if (realtedStocks.SymbolType.Code < 11000)
                    {
                        await SwitchAsync(FormSpecies.Sotck, currentSymbol);

                        if (groupChange)
                        {
                            AppEvent.OnGroupStockChange(this, new GroupStockChangeEventArgs(GroupId, currentSymbol));
                        }

                        Close();
                        return false;
                    }

                    // The old trades are drained before ResetAll, so the table redraws empty while
                    // the new history is requested.
                    while (TosDataSource.Count > 0)
                    {
                        TosDataSource.TryDequeue(out Tos tos);
                    }

                    cmptTos.ResetAll();

                    // Search is async void and is not awaited, so bRet becomes true as soon as the
                    // request starts; its own errors are logged inside it and never reach this
                    // method.
                    Search(currentSymbol);

                    if (groupChange)
                    {
                        AppEvent.OnGroupStockChange(this, new GroupStockChangeEventArgs(GroupId, currentSymbol));
                    }

                    bRet = true;
                }
            }
            catch (System.Exception ep)
            {

                // Any exception, including one from SwitchAsync or the broadcast, is logged as a
                // warning and the method returns false.
                Logger.Singleton.Warn("Tos搜索错误." + ep?.ToString());
            }
            return bRet;
        }


        public async void Search(string symbol)
        {
            if (string.IsNullOrEmpty(symbol))
            {
                return;
            }

            try
            {
                // The history from RequestTosAsync is reversed before binding, so the queue holds
                // it in the opposite order to the service's list; the previous subscription result
                // is then passed into the new TosSubscribe and replaced by the returned one.
                BindTosDataSource((await FuturesMarketService.RequestTosAsync(symbol)).Reverse<GALMEZA.FutureMarket.Protubuf.Tos>());

                /// 订阅
                TosSubscribeResult = await FuturesMarketService.SubscribeTosAsync(new TosSubscribe(
                    (tosSymbol, tosFutures) =>
                            {
                                // The callback captures the symbol of this call; once a newer
                                // search changes currentSymbol, trades still arriving for the
                                // older symbol are dropped.
                                if (!symbol.Equals(currentSymbol))
                                {
                                    return;
                                }
                                // Trimming before and after the enqueue bounds the queue: at 500
                                // items the new trade makes 501 and the second check drops the
                                // earliest queued item back to 500, while a queue already above
                                // 500 shrinks by one per trade until it reaches 500.
                                if (TosDataSource.Count > 500)
                                {
                                    TosDataSource.TryDequeue(out Tos _);
                                }

                                var tos = TosConvert(tosFutures);

                                TosDataSource.Enqueue(tos);

                                if (TosDataSource.Count > 500)
                                {
                                    TosDataSource.TryDequeue(out Tos _);
                                }
                                cmptTos.ResetAll();

                            }
                           , TosSubscribeResult
                           , new[] { symbol }));

                // The symbol becomes both the description and the model code only after the
                // subscription succeeds; then the title icon is refreshed and only the title area
                // is repainted.
                Desc = Model.Code = symbol;
                TitleSymbolIcon();

                Invalidate(TitleRect);
            }
            catch (System.Exception ep)
            {
                Logger.Singleton.Warn("Tos搜索错误." + ep?.ToString());
            }
        }

        /// <summary>
        /// Replaces the queue contents with the converted items in enumeration order and redraws
        /// once at the end; an empty sequence leaves an empty table.
        /// </summary>
        public void BindTosDataSource(IEnumerable<GALMEZA.FutureMarket.Protubuf.Tos> LstTosFutures)
        {
            //清除原有数据
            while (TosDataSource.Count > 0)
            {
                TosDataSource.TryDequeue(out _);
            }

            foreach (var item in LstTosFutures)
            {
                Tos convert = TosConvert(item);

                TosDataSource.Enqueue(convert);
            }

            cmptTos.ResetAll();
        }

        /// <summary>
        /// Price and size are copied as strings. Time keeps the raw text unless DateTime.TryParse
        /// accepts it, in which case only the HH:mm:ss clock part is kept and any date part is
        /// dropped.
        /// </summary>
        public Tos TosConvert(GALMEZA.FutureMarket.Protubuf.Tos tosFutures)
        {
            var tos = new Tos
            {
                Price = tosFutures.Price.ToString(),
                Size = tosFutures.Number.ToString(),
                Time = tosFutures.Time
            };

            var dateTimet = DateTime.Now;
            if (DateTime.TryParse(tos.Time, out dateTimet))
            {
                tos.Time = dateTimet.ToString("HH:mm:ss");
            }

            // Buy and Sell map directly; any other side value is shown as Mid.
            if (tosFutures.Side == GALMEZA.FutureMarket.Protubuf.SideType.Buy)
            {
                tos.Side = Side.Buy;
            }
            else if (tosFutures.Side == GALMEZA.FutureMarket.Protubuf.SideType.Sell)
            {
                tos.Side = Side.Sell;
            }
            else
            {
                tos.Side = Side.Mid;
            }

            return tos;
        }

        #endregion

        #region method std
        protected override void AddBackground(Graphics g)
        {
            // With a 230 by 416 client size, the search bar is a 20-pixel strip at y 32, the table
            // sits at 2,58 with size 226 by 335, and the footer is the bottom 26 pixels starting
            // at y 390.
            this.cmptSearch.Draw(g, new Rectangle(base.ClientRectangle.X + base.ClientPadding.Left, 32,
            base.ClientRectangle.Width - base.ClientPadding.Horizontal, 20));

            this.cmptTos.Draw(g, new System.Drawing.Rectangle(2, 58, this.ClientSize.Width - 4, ClientSize.Height - 81));
            this.cmptFooter.Draw(g, new Rectangle(0, this.ClientRectangle.Bottom - 26, this.ClientRectangle.Width, 26));
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
        }

        /// <summary>
        /// Applies one visibility value to every given index; the StateLoaded handler calls it with
        /// false to re-hide saved columns.
        /// </summary>
        public void SetColumVisibale(IEnumerable<int> indexs, bool isVisibale)
        {
            cmptTos.DrwTbTos.Columns.SetVisibleColIdx(indexs, isVisibale);
        }
        /// <summary>
        /// Returns the indices of columns whose visibility is false, which is the set saved under
        /// "col".
        /// </summary>
        public IEnumerable<int> GetHideColumIndex()
        {
            return cmptTos.DrwTbTos.Columns.GetVisibleColIdx(false);
        }

        /// <summary>
        ///  释放任何正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源， 为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.cmptTos = new VTradePro.UI.Component.CmptTos(this);
            this.SuspendLayout();
            // 
            // cmptTos
            // 
            this.cmptTos.TosSource = null;
            // 
            // FrmTosFutures
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(228, 415);
            this.MaximizeBox = false;
            this.MinimumSize = new System.Drawing.Size(185, 160);
            this.Name = "FrmTosFutures";
            this.Text = "TOS";
            this.ResumeLayout(false);

        }
        #endregion

        #endregion


    }
}
