using GALMEZA.Service.Market.StockMarket.ClientAbstract;
using GALMEZA.Service.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Windows.Forms;
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Controls;
using GALMEZA.Service.TradeModel.Hs.Oms;
using UI.Style.Common;
using GALMEZA.Service.Trade.Abstract;
using GALMEZA.Service.Trade.Abstract.Enum;
using GALMEZA.Service.Storage;
using GALMEZA.StockLibrary;
using GALMEZA.UI.ViewModel;
using GALMEZA.Common.Extends;
using System.Collections.Concurrent;
using Microsoft.Extensions.DependencyInjection;
using VTradePro.App_Code.Resources;
using GALMEZA.Common.Logs;

namespace VTradePro.App_Code.UI.Component.CmptL2.CmptStock
{
    /// <summary>
    /// Key presses reach the private methods tagged with ShortCutObject only through
    /// ShortCuts.TryGetAction in Control_KeyDown; nothing else in this class calls them.
    /// </summary>
    [ShortCutFactory]
    public class CmptL2StockMain : AModule
    {
        #region 属性
        /// <summary>
        /// The host control that every drawn sub-component is built on. The data-event handlers
        /// test InvokeRequired and IsHandleCreated on it to marshal work onto its thread.
        /// </summary>
        private Control control;
        private VTradePro.Global.IClock clock;

        private IServiceProvider serviceProvider;
        /// <summary>
        /// Set from outside before Search is called. Search upper-cases it, and the pending-order,
        /// position and condition filters compare symbols to it with exact Equals, so a symbol in a
        /// different case matches nothing.
        /// </summary>
        public string currentSymbol { set; get; }
        /// <summary>
        /// Shows the level-one bid price text. HighlightBidding recolours its background when a
        /// pending auction order "竞价单" exists on the "买" side, and TimerFunc flashes its focus
        /// after a sell tick.
        /// </summary>
        DrwButton btnBid;
        DrwButton btnAsk;

        /// <summary>
        /// Set by ReceiveTos, where a Sell tick raises the bid flag and a Buy tick raises the ask
        /// flag; TimerFunc consumes the flags on its next 300 ms tick.
        /// </summary>
        private bool IsNeedFocusBtnBid = false;
        private bool IsNeedFocusBtnAsk = false;

        /// <summary>
        /// 显示ApiL2页面
        /// </summary>
        public bool isShowCmptL2v2 = false;

        /// <summary>
        /// Only an actual change does anything: it switches the depth component between its two
        /// layouts, restyles the broker panel with the colours of the new layout, and repaints.
        /// </summary>
        public bool IsShowCmptL2v2
        {
            set
            {
                if (isShowCmptL2v2 != value)
                {
                    isShowCmptL2v2 = value;
                    if (isShowCmptL2v2)
                    {
                        cmptL2v2Hs.ShowL2V2();
                    }
                    else
                    {
                        cmptL2v2Hs.ShowL2V1();
                    }

                    // Runs after the Show call, so CrItemBg and tbL2ForeColor are read from the
                    // layout that has just been chosen.
                    cmptL2Broker.UpdataL2Style(cmptL2v2Hs.CrItemBg, cmptL2v2Hs.tbL2ForeColor);

                    Invalidate();
                }
            }
            get
            {
                return isShowCmptL2v2;
            }
        }

        /// <summary>
        /// Thread-pool timer that runs TimerFunc every 300 ms from construction on;
        /// UnRegisterTradeEvent disposes it.
        /// </summary>
        private System.Threading.Timer timer;

        /// <summary>
        /// L2弹窗内的价格数量输入框
        /// </summary>
        public CmptL2TextBox cmptL2TextBox;

        /// <summary>
        /// L2弹窗内的卖价输入框
        /// </summary>
        public CmptL2AutoSellTextBox2 cmptL2AutoSellTextBox;

        /// <summary>
        /// 交易 L2弹窗是否弹出
        /// </summary>
        public bool isFistShowOrderFrm = false;
        private bool isOrder = false;
        /// <summary>
        /// The setter opens a login dialog only when there is no HK stock permission, no futures
        /// permission and true is requested; isOrder becomes true only if that dialog returns OK
        /// and HK permission is now granted. Without HK permission but with futures permission, or
        /// when false is requested without HK permission, isOrder keeps its old value. With HK
        /// permission, any value is stored.
        /// </summary>
        public bool IsOrder
        {
            set
            {
                if (vTradeLogin.HKStockPermission == false)
                {
                    if (value == true)
                    {
                        //没有登录股票 美股 则弹出股票登录页面
                        if (!GALMEZA.Service.VTrade.VTradeFuturesLogin.FuturesPermission)
                        {
                            //弹出股票登录页面
                            FrmStockLogin frmLogin = new FrmStockLogin();
                            // ShowDialog blocks the caller until the login form closes. A panel
                            // refresh and repaint follow only if the login really granted HK stock
                            // permission.
                            if (frmLogin.ShowDialog() == DialogResult.OK)
                            {
                                //增加重新登录后判断
                                if (vTradeLogin.HKStockPermission)
                                {
                                    // hsTradePB is fetched again from Instance after the login, so
                                    // the orders that follow use whatever client the singleton
                                    // holds now.
                                    hsTradePB = GALMEZA.Service.VTrade.HsTradeClient.Instance;
                                    RefreshPosition();
                                    Invalidate();
                                    isOrder = value;
                                }

                            }

                        }
                    }

                }
                else
                {
                    isOrder = value;
                    hsTradePB = GALMEZA.Service.VTrade.HsTradeClient.Instance;
                }

                // Runs on every set, even when the login was declined, so both boxes mirror the
                // stored isOrder value rather than the requested one.
                cmptL2TextBox.IsOrder = isOrder;
                cmptL2AutoSellTextBox.IsOrder = isOrder;
            }
            get
            {
                return isOrder;
            }
        }



        /// <summary>
        /// Tracks the tab area's state. True is the state in which Draw paints the focused tab's
        /// table and updateClientHeight grows the area; false is set when CustomShrink collapses
        /// the area to its title bar. InitTradeInfo starts it as true.
        /// </summary>
        bool L2IsShrink = false;

        /// <summary>
        /// L2V2
        /// </summary>
        public CmptL2V2Hs cmptL2v2Hs;

        /// <summary>
        /// Exactly ten rows, Level 1 to 10, created once in InitL2. ReceiveL2 overwrites their
        /// fields in place and never replaces the list, so cmptL2v2Hs.L2Source keeps pointing at
        /// the same rows.
        /// </summary>
        List<GALMEZA.Service.Model.L2> L2DataSource;
        /// <summary>
        /// Each Search passes the previous subscription certificate back into SubscribeMsg and
        /// keeps the one it returns; the same applies to the four fields below.
        /// </summary>
        GALMEZA.Service.Market.ISubscribeCert tosSubscribeResult;       // 成交
        GALMEZA.Service.Market.ISubscribeCert tosAfSubscribeResult;     // 开盘前成交
        GALMEZA.Service.Market.ISubscribeCert tosBfSubscribeResult;     // 收盘后成交
        GALMEZA.Service.Market.ISubscribeCert l2SubscribeResult;
        GALMEZA.Service.Market.ISubscribeCert brokerSubscribeResult;
        /// <summary>
        /// The depth-table rectangle from the last Draw. It stays empty until the first paint, so
        /// mouse-wheel input is ignored before then.
        /// </summary>
        private Rectangle cmptL2v2Rect;
        CmptL2Broker cmptL2Broker;

        DrwTabAccControl acdnPos;
        public DrwTable<GALMEZA.Service.Model.Entrust> tbCancelList;
        public DrwTable<GALMEZA.Service.Model.Pos> tbPos { set; get; }
        DrwTable<GALMEZA.UI.ViewModel.TakeProfitStopLoss> tbStopProfitLoss;
        DrwButton btnTabPositon;
        DrwButton btnTabCancelList;
        DrwButton btnTabStopProfitLoss;
        private IConditionService conditionService;
        private List<GALMEZA.UI.ViewModel.TakeProfitStopLoss> conditionList;
        private ISymbolDataService symbolDataService;

        /// <summary>
        /// 挂单列表
        /// </summary>
        public List<GALMEZA.Service.Model.Entrust> StockCancelList { set; get; }
        /// <summary>
        /// The empty list bound to tbPos when no position matches currentSymbol. ReceiveTos returns
        /// early while this list is bound.
        /// </summary>
        public List<GALMEZA.Service.Model.Pos> defDataSourcePos { set; get; }

        /// <summary>
        /// Captured at construction. The IsOrder setter and the expand handler in InitTradeInfo
        /// assign it again from Instance.
        /// </summary>
        GALMEZA.Service.VTrade.HsTradeClient hsTradePB = GALMEZA.Service.VTrade.HsTradeClient.Instance;
        GALMEZA.Service.Market.IMarketMsg market = GALMEZA.Service.Market.StockMarket.HsMarket.Instance;
        GALMEZA.Service.VTrade.VTradeLogin vTradeLogin = GALMEZA.Service.VTrade.VTradeLogin.GetInstance();

        /// <summary>
        /// Writing this field directly skips what the IsShowAutoSell setter does: pushing the flag
        /// to the cancel list's auto-sell box and repainting.
        /// </summary>
        public bool isShowAutoSell;

        /// <summary>
        /// 自动卖出输入框区域
        /// </summary>
        private Rectangle rctAutoSellOrder;

        /// <summary>
        /// The icons are scaled to 15x15 once at construction. The stop-profit/loss table's action
        /// column draws the hover variant while the pointer is over the icon rectangle, and the
        /// normal one otherwise.
        /// </summary>
        Bitmap bmpDelIcon = new Bitmap(ProRes.icon_cnllst_del2, 15, 15);
        Bitmap bmpDelIconHover = new Bitmap(ProRes.icon_cnllst_del_select, 15, 15);
        Bitmap bmpDelIconForbid = new Bitmap(ProRes.icon_48_del_forbid_gray, 15,15);

        /// <summary>
        /// Toggled by CmdEscape. While false, Draw hides every order box and ExcuteShortcutTrade
        /// returns without doing anything.
        /// </summary>
        public bool isShowOrderFrm = true;
        public bool IsShowAutoSell {
            get { return isShowAutoSell; }
            set
            {
                isShowAutoSell = value;
                // The cancel-list component is created later, in InitTradeInfo, so the flag is
                // forwarded only once that component exists.
                if (cmptL2TbCancelList != null)
                {
                    cmptL2TbCancelList.cmptAutoSellPriceTextBox.isShowAutoSell = isShowAutoSell;
                }
                Invalidate(); 
            }
        }
        /// <summary>
        /// When set, GetStockBasic copies its qty into the volume box once and marks it with
        /// haveFinishSetQty, so later basic-data callbacks don't overwrite what the user typed.
        /// </summary>
        public ApiShowL2 apiShowL2 { set; get; }

        /// <summary>
        /// 卖出 持仓比例 
        /// </summary>
        public double sellPositionRation { set; get; }

        /// <summary>
        /// 股票行情客户端
        /// </summary>
        private ITellezaRequestClient stockReqMarketClient;
        /// <summary>
        /// Kept in a field so UnRegisterTradeEvent can remove this exact delegate from StateChange;
        /// an anonymous lambda cannot be detached any other way.
        /// </summary>
        private EventHandler<ConnectionState> reconnectHandler;
        #endregion

        /// <summary>
        /// Created in InitTradeInfo. CmptL2Broker_shrinkEvent, the tab clicks,
        /// BindCacelListToDataSource and Draw dereference it directly, so nothing that reaches them
        /// may run before InitTradeInfo.
        /// </summary>
        public CmptL2TbCancelList cmptL2TbCancelList;

        #region 初始化

        /// <summary>
        /// Passed to CmptL2TbCancelList in InitTradeInfo, so it is assigned before that call in the
        /// constructor.
        /// </summary>
        string frmGroupId;

        /// <summary>
        /// The order of steps matters. The services must be stored before RegisterTradeEvent, which
        /// uses conditionService. Both text boxes must exist before InitL2 and InitTradeInfo
        /// install handlers that set IsOrder. InitL2 must come before the broker panel is styled,
        /// because that styling reads cmptL2v2Hs. The timer starts last, with no delay.
        /// </summary>
        public CmptL2StockMain(Control L2control,string frmGroupId, ISymbolDataService symbolDataService, VTradePro.Global.IClock clock,IConditionService conditionService,IServiceProvider serviceProvider) : base(L2control)
        {
            this.control = L2control;
            this.symbolDataService = symbolDataService;
            this.clock = clock;
            this.conditionService = conditionService;
            this.serviceProvider = serviceProvider;
            // Default sell ratio of 100.0, presumably percent.
            sellPositionRation = 100.0;

            //注册交易板块事件
            RegisterTradeEvent();

            this.frmGroupId = frmGroupId;

            this.btnBid = new DrwButton(control);
            InitBtnOnePrice(btnBid);

            this.btnAsk = new DrwButton(control);

            cmptL2AutoSellTextBox = new CmptL2AutoSellTextBox2(control);

            cmptL2TextBox = new CmptL2TextBox(control);

            InitBtnOnePrice(btnAsk);
            InitL2();
            InitTradeInfo();

            cmptL2Broker = new CmptL2Broker(control);
            cmptL2Broker.shrinkEvent += CmptL2Broker_shrinkEvent;
            cmptL2Broker.UpdataL2Style(cmptL2v2Hs.CrItemBg, cmptL2v2Hs.tbL2ForeColorV1);

            //键盘快捷键
            this.control.FindForm().KeyDown += new KeyEventHandler(this.Control_KeyDown);
            // The same handler is also hooked on the price and volume boxes, so a shortcut typed
            // while one of them has focus is matched as well.
            this.cmptL2TextBox.TxtOrderPrice.KeyDown += new KeyEventHandler(this.Control_KeyDown);
            this.cmptL2TextBox.TxtOrderVolume.KeyDown += new KeyEventHandler(this.Control_KeyDown);

            // Both order boxes share the tick-size table from symbolDataService (the auto-sell box
            // gets it in InitCmptL2AutoSellTextBox).
            cmptL2TextBox.PriceUnitInfos = symbolDataService.PriceUnitInfos;
            cmptL2TextBox.TxtOrderPrice.TextChanged += TxtOrderPrice_TextChanged;
            cmptL2TextBox.TxtOrderPrice.ShortcutsEnabled = true;
            // Turning the input method off lets digits typed into the box go straight in.
            cmptL2TextBox.TxtOrderPrice.ImeMode = ImeMode.Disable;
            cmptL2TextBox.TxtOrderVolume.ShortcutsEnabled = true;
            cmptL2TextBox.TxtOrderVolume.ImeMode = ImeMode.Disable;

            InitCmptL2AutoSellTextBox();

            L2control.MouseWheel += new MouseEventHandler(this.cmptL2StockMain_MouseWheel);
            // A due time of 0 runs the first tick at once, and then every 300 ms. The state
            // argument `this` is not read by TimerFunc.
            timer = new System.Threading.Timer(TimerFunc, this, 0, 300);

            //注册行情状态事件，断线重连重新获取L2
            stockReqMarketClient = GALMEZA.Service.Market.StockMarket.HsMarket.Instance.requestClient;
            // The handler runs on whatever thread raises StateChange. When the connection is Open
            // again and a symbol is set, it requests fresh depth and broker snapshots. The
            // subscriptions made in Search are not repeated here.
            stockReqMarketClient.StateChange += reconnectHandler = (s, e) =>
            {
                if (e == ConnectionState.Open && !string.IsNullOrEmpty(currentSymbol))
                {
                    market.GetMsg(GetL2, GALMEZA.Service.Model.MarketType.HK, currentSymbol, GALMEZA.Service.Model.MsgType.L2);
                    market.GetMsg(GetBroker, GALMEZA.Service.Model.MarketType.HK, currentSymbol, GALMEZA.Service.Model.MsgType.Broker);
                }
            };
        }
        #endregion

        /// <summary>
        /// The sender carries a boxed bool; true hides the cancel list's auto-sell price editor. A
        /// sender of any other type makes the cast throw.
        /// </summary>
        private void CmptL2Broker_shrinkEvent(object sender, EventArgs e)
        {
            if ((bool)sender)
            {
                cmptL2TbCancelList.HideTxtAutoSellPrice();
            }
        }

        private void TxtOrderPrice_TextChanged(object sender, EventArgs e)
        {
            // Keeps the auto-sell buy price in step with the order price and recomputes the sell
            // price for the current auto-sell volume. Empty or unparsable text keeps the last
            // buy price.
            if (string.IsNullOrEmpty(cmptL2TextBox.TxtOrderPrice.Text)== false && decimal.TryParse(cmptL2TextBox.TxtOrderPrice.Text, out var orderPrice))
            {
                // buyPrice is set before the recompute, so the sell price is derived from the new
                // order price. For example, text "12.34" sets buyPrice to 12.34.
                cmptL2AutoSellTextBox.buyPrice = orderPrice;
                cmptL2AutoSellTextBox.UpdateTxtSellPriceByVolume(cmptL2AutoSellTextBox.GetTxtOrderVolume());
            }
        }

        /// <summary>
        /// Gives the auto-sell boxes the same shortcut hooks, tick table and input settings as the
        /// main order boxes, so both panels behave alike under the keyboard.
        /// </summary>
        private void InitCmptL2AutoSellTextBox() {
            cmptL2AutoSellTextBox.TxtOrderPrice.KeyDown += new KeyEventHandler(this.Control_KeyDown);
            cmptL2AutoSellTextBox.TxtOrderVolume.KeyDown += new KeyEventHandler(this.Control_KeyDown);
            cmptL2AutoSellTextBox.PriceUnitInfos = symbolDataService.PriceUnitInfos;

            cmptL2AutoSellTextBox.TxtOrderPrice.ShortcutsEnabled = true;
            cmptL2AutoSellTextBox.TxtOrderPrice.ImeMode = ImeMode.Disable;
            cmptL2AutoSellTextBox.TxtOrderVolume.ShortcutsEnabled = true;
            cmptL2AutoSellTextBox.TxtOrderVolume.ImeMode = ImeMode.Disable;
        }

        /// <summary>
        /// 设置按钮的字体、背景色、前景色
        /// </summary>
        /// <param name="btn"></param>
        private void InitBtnOnePrice(DrwButton btn)
        {
            // Normal, hover and focused states get the same font and colours. The empty
            // CustomFocusedBg draws nothing in place of a focused background.
            btn.IsFillet = false;
            btn.FocusedFont = btn.Font = btn.MouseEnteredFont = FontCommon.TextFontBold;
            btn.MouseEnteredBgColor = btn.FocusedBgColor = btn.BackColor = ColorTranslator.FromHtml("#272B3D");
            btn.MouseEnteredFrColor = btn.FocusedFrColor = btn.ForeColor = ColorTranslator.FromHtml("#D1D8E1");
            btn.CustomFocusedBg = (btn1, g, rect, c) => { };
        }

        /// <summary>
        /// Wheel input is forwarded to both order components only while the pointer is inside the
        /// depth rectangle from the last paint, and both receive it whether or not they are
        /// visible.
        /// </summary>
        private void cmptL2StockMain_MouseWheel(object sender, MouseEventArgs e)
        {
            if (cmptL2v2Rect.Contains(e.Location))
            {
                cmptL2TextBox.MouseWheel(sender, e);
                cmptL2AutoSellTextBox.MouseWheel(sender, e);
            }
            
        }

        /// <summary>
        /// 买卖档价格数量行情接收
        /// </summary>
        private void InitL2()
        {
            // The Level numbers are 1-based because ReceiveL2 reads incoming level Level-1 into
            // each row.
            L2DataSource = new List<GALMEZA.Service.Model.L2>();
            L2DataSource.Add(new GALMEZA.Service.Model.L2() { Level = 1 });
            L2DataSource.Add(new GALMEZA.Service.Model.L2() { Level = 2 });
            L2DataSource.Add(new GALMEZA.Service.Model.L2() { Level = 3 });
            L2DataSource.Add(new GALMEZA.Service.Model.L2() { Level = 4 });
            L2DataSource.Add(new GALMEZA.Service.Model.L2() { Level = 5 });
            L2DataSource.Add(new GALMEZA.Service.Model.L2() { Level = 6 });
            L2DataSource.Add(new GALMEZA.Service.Model.L2() { Level = 7 });
            L2DataSource.Add(new GALMEZA.Service.Model.L2() { Level = 8 });
            L2DataSource.Add(new GALMEZA.Service.Model.L2() { Level = 9 });
            L2DataSource.Add(new GALMEZA.Service.Model.L2() { Level = 10 });

            cmptL2v2Hs = new CmptL2V2Hs(control);
            cmptL2v2Hs.bidAskGap = 2;

            cmptL2v2Hs.L2Source = L2DataSource;
            // Runs for every cell while the table paints. Only in column 2 (bid price) and column
            // 3 (ask price), and only once StockCancelList has been bound, does it call
            // L2Highlight to fill an inset rectangle behind the price.
            cmptL2v2Hs.TableL2.CustomDrawCell = (row, col, entrust, rctDrw, isSelected, g) =>
            {
                #region L2撤单橙色区域显示
                decimal tbPrice;
                if (StockCancelList != null)
                {
                    #region 橙色标记区域
                    if (entrust.BidPrice != null && col == 2 && decimal.TryParse(entrust.BidPrice, out tbPrice))
                    {
                        // The fill is inset 4 px on each side and 1 px top and bottom: a 100x20
                        // cell at (10,40) gets the rectangle (14,41,92,18).
                        Rectangle rctBgOrangeDrw = new Rectangle((int)rctDrw.Left + 4, (int)rctDrw.Top + 1, (int)rctDrw.Width - 8, (int)rctDrw.Height - 2);
                        L2Highlight(g, rctBgOrangeDrw, tbPrice);
                    }
                    if (entrust.AskPrice != null && col == 3 && decimal.TryParse(entrust.AskPrice, out tbPrice))
                    {
                        Rectangle rctBgOrangeDrw = new Rectangle((int)rctDrw.Left + 4, (int)rctDrw.Top + 1, (int)rctDrw.Width - 8, (int)rctDrw.Height - 2);
                        L2Highlight(g, rctBgOrangeDrw, tbPrice);
                    }
                    #endregion
                }

                #endregion
                    return string.Empty;
            };

            // A click on a bid or ask price parses that price. An empty or unparsable level leaves
            // the price at 0, and that 0 is still passed on. Without a symbol the click does
            // nothing further.
            cmptL2v2Hs.TableL2.CellMouseClick += (s, e) =>
            {
                if (e.Element != null)
                {
                    if (e.ColumnIndex == 2 || e.ColumnIndex == 3)
                    {
                        
                        decimal price = default(decimal);
                        switch (e.ColumnIndex)
                        {
                            case 2:
                                decimal.TryParse(e.Element.BidPrice, out price);
                                break;
                            case 3:
                                decimal.TryParse(e.Element.AskPrice, out price);
                                break;
                        }
                        if (!string.IsNullOrEmpty(currentSymbol))
                        {
                            UpdataTextBox_ByTableL2_CellMouseClick(price);
                            // Focus moves to the volume box so the quantity can be typed right
                            // after picking a price.
                            cmptL2TextBox.txtOrderVolume.Focus();
                        }
                    }
                }
            };
            // Column 2 or 3 gets White when a pending order that is not of type "竞价单" sits at
            // exactly that price; otherwise it gets Color.Empty. The comparison is on decimals, so
            // the cell text "12.3" matches a pending price of 12.30.
            cmptL2v2Hs.TableL2.CustomCellColor = (row, col, stock) =>
            {
                Color brushColor = Color.Empty;
                switch (col)
                {
                    case 2:
                        decimal tbPrice;
                        if (StockCancelList != null && stock.BidPrice != null && decimal.TryParse(stock.BidPrice, out tbPrice))
                        {
                            var temp = StockCancelList.FindAll(p => p.EntrustPrice == tbPrice && p.EntrustType != "竞价单");
                            //不是竞价且有挂单时设为白色
                            if (temp.Count > 0)
                            {
                                brushColor = Color.White;
                            }
                        }
                        break;
                    case 3:
                        decimal tbPriceAsk;
                        if (StockCancelList != null && stock.AskPrice != null && decimal.TryParse(stock.AskPrice, out tbPriceAsk))
                        {
                            var temp = StockCancelList.FindAll(p => p.EntrustPrice == tbPriceAsk && p.EntrustType != "竞价单");

                            //不是竞价且有挂单时设为白色
                            if (temp.Count > 0)
                            {
                                brushColor = Color.White;
                            }
                        }
                        break;
                }
                return brushColor;
            };
            
            cmptL2v2Hs.ClientRectangle = new Rectangle(2, 101, ClientRectangle.Width - 4, 231);


            // The auto-sell box takes the bottom-right 66x60 corner of the depth area. With the
            // rectangle above and a host width of 400, Right is 398 and Bottom is 332, which gives
            // (331,271,66,60). Draw recomputes it from the live rectangle.
            rctAutoSellOrder = new Rectangle(cmptL2v2Hs.ClientRectangle.Right - 67, cmptL2v2Hs.ClientRectangle.Bottom - 61, 66, 60);
        }

        #region L2行情区域
        /// <summary>
        /// Setting IsOrder comes first and may open the login dialog. The two flags then make
        /// CheckShowOrderFrm pass its first two tests. Both boxes get the price, with the sell
        /// price recomputed for volume 0, before the price is sent on to a trade window.
        /// </summary>
        public void UpdataTextBox_ByTableL2_CellMouseClick(decimal price) {
            //显示交易窗口
            IsOrder = true;
            isShowOrderFrm = true;
            isFistShowOrderFrm = true;
            cmptL2TextBox.Price = price;
            cmptL2AutoSellTextBox.buyPrice = price;
            cmptL2AutoSellTextBox.UpdateTxtSellPriceByVolume(0);
            Invalidate();

            FlatPriceToTradeFrm(price);
        }
        /// <summary>
        /// Walks the open forms and acts on the first visible, undisposed one that is either
        /// FrmTradeFutures or FrmTrade. A futures window is closed and replaced by an FrmTrade from
        /// the service provider before the selection event fires. With neither window open, nothing
        /// happens. Spaces are stripped from the symbol in the event arguments.
        /// </summary>
        private void FlatPriceToTradeFrm(decimal price)
        {
            var frms = Application.OpenForms;
            foreach(var item in frms)
            {
                if (item is VTradePro.FrmTradeFutures && ((Form)item).Visible && !((Form)item).IsDisposed) {
                    ((Form)item).Close();
                    VTradePro.FrmTrade frm = serviceProvider.GetService<VTradePro.FrmTrade>();
                    frm.Show();
                    GALMEZA.Common.AppEvent.OnLv2StockSelected(cmptL2v2Hs.TableL2, new GALMEZA.Common.StockTradeEventArgs(currentSymbol.Replace(" ", ""), price));
                    break;
                } else if(item is VTradePro.FrmTrade && ((Form)item).Visible && !((Form)item).IsDisposed) {
                    GALMEZA.Common.AppEvent.OnLv2StockSelected(cmptL2v2Hs.TableL2, new GALMEZA.Common.StockTradeEventArgs(currentSymbol.Replace(" ", ""), price));
                    break;
                }
            }
        }
        #endregion

        /// <summary>
        /// 持仓、挂单、盈损
        /// </summary>
        private void InitTradeInfo()
        {
            // Builds a tab strip with a 20 px title bar that starts expanded at 20 + 50 = 70 px
            // high. Its three tab buttons each select which table Draw paints.
            acdnPos = new GALMEZA.UI.Core.Controls.DrwTabAccControl(control);
            acdnPos.TitleHeight = 20;
            acdnPos.TabWidth = 0;
            acdnPos.BackColor = ColorCommon.CrTableNameBack;
            
            L2IsShrink = true;
           
            acdnPos.IsShrink = true;
            acdnPos.IsSupportShrink = true;
            acdnPos.Height = acdnPos.TitleHeight + 50;
            acdnPos.IsShowBottomLine = true;
            // The callback receives the new state and returns result, which starts as its
            // negation. Collapsing (false) returns true and cuts the height to the title bar.
            // Expanding (true) returns false, except when a login is required and fails, in which
            // case the result is flipped back to true. L2IsShrink is assigned before the login
            // check.
            acdnPos.CustomShrink = (isShrink) =>
            {
                L2IsShrink = isShrink;

                // On collapse, the cancel list's auto-sell price editor is hidden.
                if (!L2IsShrink)
                {
                    cmptL2TbCancelList.HideTxtAutoSellPrice();
                }

                var result = !isShrink;
                //设置为收缩
                if (result == true)
                {
                    acdnPos.Height = acdnPos.TitleHeight;
                }
                else
                {
                    if (vTradeLogin.HKStockPermission == false)
                    {
                        if (GALMEZA.Service.VTrade.VTradeFuturesLogin.FuturesPermission == false)
                        {
                            //弹出股票登录页面
                            FrmStockLogin frmLogin = new FrmStockLogin();
                            //增加重新登录后判断
                            if (frmLogin.ShowDialog() == DialogResult.OK && vTradeLogin.HKStockPermission)
                            {
                                RefreshPosition();
                                RefreshCancelList();
                                //绘制刷新
                                acdnPos.Invalidate();
                            }
                            else
                            {
                                result = !result;
                            }
                        }
                    }
                    else
                    {
                        hsTradePB = GALMEZA.Service.VTrade.HsTradeClient.Instance;
                    }

                    // Runs on every expand request, whatever the login outcome. With L2IsShrink
                    // set to true just above, it sets the height to 20 + 50 + 26 = 96.
                    updateClientHeight();
                }
                return result;
            };

            // The position tab starts focused, so the position table is the one drawn first and
            // RefreshTableIsHeaderSelectCol picks it.
            btnTabPositon = new DrwButton(control) { Text = "持仓", Focused = true };
            InitBtnTab(btnTabPositon);
            acdnPos.AddTab(btnTabPositon);
            btnTabPositon.Click += (s, e) =>
            {
                RefreshPosition();
                RefreshTableIsHeaderSelectCol();
                //隐藏改单输入框
                cmptL2TbCancelList.HideTxtAutoSellPrice();
            };
            btnTabCancelList = new DrwButton(control) { Text = "挂单" };
            InitBtnTab(btnTabCancelList);
            acdnPos.AddTab(btnTabCancelList);
            // Unlike the other two tabs, this one leaves the auto-sell editor alone. It asks
            // CurrentInfo to refresh the cancel list and the auto-sell data.
            btnTabCancelList.Click += (s, e) =>
            {
                RefreshCancelList();
                GALMEZA.Service.DataExport.CurrentInfo.Instance.RefreshAutoSell(false);
                RefreshTableIsHeaderSelectCol();
            };
            btnTabStopProfitLoss = new DrwButton(control) { Text = "盈损" };
            InitBtnTab(btnTabStopProfitLoss);
            acdnPos.AddTab(btnTabStopProfitLoss);
            btnTabStopProfitLoss.Click += (s, e) =>
            {
                RefreshStopProfitLoss();
                RefreshTableIsHeaderSelectCol();
                //隐藏改单输入框
                cmptL2TbCancelList.HideTxtAutoSellPrice();
            };

            //挂单列表展示表格信息
            tbCancelList = new DrwTable<GALMEZA.Service.Model.Entrust>(control);
            // The row height of 26 overrides InitTable's 20. ReSetCmptL2TextBoxControl_Focus
            // assumes the same 26 px per row, and the delete-icon width in the stop-profit/loss
            // table is taken from this value.
            InitTable(tbCancelList);
            tbCancelList.RowHeight = 26;

            // The cancel-list component receives this table and the tab button, and takes over
            // their columns, data updates and editing boxes.
            cmptL2TbCancelList = new CmptL2TbCancelList(frmGroupId, base.Control, control, clock, symbolDataService);
            cmptL2TbCancelList.InitTbCancelList(tbCancelList,btnTabCancelList);

            tbPos = new DrwTable<GALMEZA.Service.Model.Pos>(control);
            InitTable(tbPos);
            tbPos.Columns.Add(new DrwTable<GALMEZA.Service.Model.Pos>.ColumnHeader("Volume", "数量", 100));
            tbPos.Columns.Add(new DrwTable<GALMEZA.Service.Model.Pos>.ColumnHeader("CostPrice", "成本价", 140));
            tbPos.Columns.Add(new DrwTable<GALMEZA.Service.Model.Pos>.ColumnHeader("Side", "方向", 80));
            tbPos.Columns.Add(new DrwTable<GALMEZA.Service.Model.Pos>.ColumnHeader("AssetBalance", "盈亏金额", 100) { IsDrawCustom = true });
            tbPos.Columns.Add(new DrwTable<GALMEZA.Service.Model.Pos>.ColumnHeader("AssetBalanceRatio", "盈亏比例", 80) { IsDrawCustom = true });
            defDataSourcePos = new List<GALMEZA.Service.Model.Pos>();
            // Profit and ratio cells are Red when AssetBalance parses to a value of 0 or more and
            // green otherwise. For example, "-12.50" and "abc" come out green, "0" comes out red,
            // and an empty string keeps Color.Empty.
            tbPos.CustomCellColor = (row, col, pos) =>
            {
                var brushColor = Color.Empty;
                switch (col)
                {
                    case 3:
                    case 4:
                        try {
                            if (!string.IsNullOrEmpty(pos.AssetBalance))
                            {
                                if (float.TryParse(pos.AssetBalance, out var tempAssetBalance) && tempAssetBalance >= 0) {
                                    brushColor = Color.Red;
                                } else {
                                    brushColor = Color.FromArgb(0, 200, 0);
                                }
                            }
                        } catch (Exception) { }
                        break;
                }
                return brushColor;
            };

            // Binding an empty list up front means tbPos.DataSource is never null, which
            // ReceiveTos and TableDraw rely on.
            tbPos.DataSource = defDataSourcePos;

            //条件订单列表展示表格信息
            tbStopProfitLoss = new DrwTable<TakeProfitStopLoss>(control);
            InitTable(tbStopProfitLoss);

            tbStopProfitLoss.Columns.Add(new DrwTable<TakeProfitStopLoss>.ColumnHeader("ConditionType", "类型", 120));
            tbStopProfitLoss.Columns.Add(new DrwTable<TakeProfitStopLoss>.ColumnHeader("Lots", "数量", 100));
            tbStopProfitLoss.Columns.Add(new DrwTable<TakeProfitStopLoss>.ColumnHeader("TriggerPrice", "触发价", 140));
            tbStopProfitLoss.Columns.Add(new DrwTable<TakeProfitStopLoss>.ColumnHeader("BuyOrSell", "方向", 80));
            // Inserted at index 4, after the four data columns, as the custom-drawn action column
            // that holds the delete icon.
            tbStopProfitLoss.Columns.Insert(4, new DrwTable<TakeProfitStopLoss>.ColumnHeader("", "操作", 80)
            {
                IsDrawCustom = true,
            });

            tbStopProfitLoss.DataSource = new List<TakeProfitStopLoss>();

            // The icon rectangle starts 6 px right and 4 px down from the cell corner. It is
            // tbCancelList.RowHeight (26) wide and as tall as the cell. Hover is judged from the
            // current cursor position converted to client coordinates, so the hover look only
            // changes when the table repaints.
            tbStopProfitLoss.CustomDrawCell = (row, col, entrust, rctDrw, isSelected, g) =>
            {
                if (col == 4)
                {
                    int noDataWidth = tbCancelList.RowHeight;
                    int iconX = (int)rctDrw.Left + 6;
                    int iconY = (int)rctDrw.Top + 4;
                    Rectangle iconRect = new Rectangle(iconX, iconY, noDataWidth, (int)rctDrw.Height);
                    Rectangle iconDrawSrc = new Rectangle(0, 0, noDataWidth, (int)rctDrw.Height);

                    if (iconRect.Contains(control.PointToClient(Control.MousePosition)))
                    {
                        g.DrawImage(bmpDelIconHover, iconRect, iconDrawSrc, GraphicsUnit.Pixel);
                    }
                    else
                    {
                        g.DrawImage(bmpDelIcon, iconRect, iconDrawSrc, GraphicsUnit.Pixel);
                    }
                }
                return string.Empty;
            };
            // The direction column and the action column are always coloured Red, whatever they
            // contain.
            tbStopProfitLoss.CustomCellColor = (row, col, stock) =>
            {
                Color brushColor = Color.Empty;
                switch (col)
                {
                    case 3:
                        brushColor = Color.Red;
                        break;
                    case 4:
                        brushColor = Color.Red;
                        break;
                }
                return brushColor;
            };
            // A click cancels a condition only while the stop-profit/loss tab is focused, the
            // column is 4, and the click lands in a square at the cell's top-left whose side is
            // the cell height. A cell at (300,60) that is 20 high accepts clicks in
            // (300,60,20,20). After CancleOne the table is rebuilt.
            tbStopProfitLoss.CellMouseClick += (s, e) =>
            {
                if (btnTabStopProfitLoss.Focused && e.ColumnIndex == 4)
                {
                    var cellRect = e.CellRectangle;
                    var x = (int)cellRect.Left;
                    var y = (int)cellRect.Top;
                    var width = (int)cellRect.Height;
                    var iconRect = new Rectangle(x, y, width, width);

                    if (iconRect.Contains(e.Location))
                    {
                        if (e.Element.ID != null)
                        {
                            conditionService.CancleOne(e.Element.ID);
                            RefreshStopProfitLoss();
                        }
                    }
                }
            };
        }

        /// <summary>
        /// 刷新表格内部标题文本点击效果
        /// </summary>
        private void RefreshTableIsHeaderSelectCol()
        {
            // The header-click flag is cleared on all three tables and then set only on the table
            // whose tab is focused, checked in the order positions, pending orders, conditions.
            tbPos.Columns.IsHeaderSelectCol = false;
            tbCancelList.Columns.IsHeaderSelectCol = false;
            tbStopProfitLoss.Columns.IsHeaderSelectCol = false;
            if (btnTabPositon.Focused)
            {
                tbPos.Columns.IsHeaderSelectCol = true;
                return;
            }
            if (btnTabCancelList.Focused)
            {
                tbCancelList.Columns.IsHeaderSelectCol = true;
                return;
            }
            if (btnTabStopProfitLoss.Focused)
            {
                tbStopProfitLoss.Columns.IsHeaderSelectCol = true;
                return;
            }
        }

        #region 注册交易板块事件
        /// <summary>
        /// Position data changes and position price changes share one handler, so both rebind the
        /// position table from the list they carry.
        /// </summary>
        private void RegisterTradeEvent()
        {
            //挂单修改事件
            GALMEZA.Service.DataExport.CurrentInfo.Instance.CancelListDataChange += CurrentInfo_CancelListDataChange;
            //持仓修改事件 交易数据 B单个数据修改
            GALMEZA.Service.DataExport.CurrentInfo.Instance.PostionDataChange += CurrentInfo_PostionDataChange;
            //G 交易中行情返回数据 给持仓行情字段相关进行赋新值
            GALMEZA.Service.DataExport.CurrentInfo.Instance.PostionPriceDataChange += CurrentInfo_PostionDataChange;

            //条件订单事件缓存更改
            conditionService.ConditionChange += ConditionService_ConditionChange;
        }

        /// <summary>
        /// 窗口关闭时注销交易板块事件并停止闪烁计时器
        /// </summary>
        public void UnRegisterTradeEvent()
        {
            // Detaches exactly what the constructor attached, plus the cancel list's own
            // registrations, and stops the flash timer. The window and text-box KeyDown and
            // MouseWheel handlers are left attached.
            GALMEZA.Service.DataExport.CurrentInfo.Instance.CancelListDataChange -= CurrentInfo_CancelListDataChange;
            GALMEZA.Service.DataExport.CurrentInfo.Instance.PostionDataChange -= CurrentInfo_PostionDataChange;
            GALMEZA.Service.DataExport.CurrentInfo.Instance.PostionPriceDataChange -= CurrentInfo_PostionDataChange;
            conditionService.ConditionChange -= ConditionService_ConditionChange;
            stockReqMarketClient.StateChange -= reconnectHandler;
            cmptL2TbCancelList.UnRegisterTradeData();
            timer.Dispose();
        }

        private void CurrentInfo_CancelListDataChange(object s, EventArgs e)
        {
            // Data events can arrive off the UI thread. Invoke blocks the raising thread until
            // the list is bound on the UI thread. A window closed while the event was on its way
            // has no handle to invoke on, so the event is dropped.
            if (!control.InvokeRequired)
            {
                BindCacelListToDataSource(s);
            }
            else if (control.IsHandleCreated)
            {
                control.Invoke(new Action(() =>
                {
                    BindCacelListToDataSource(s);
                }));
            }
        }

        /// <summary>
        /// Handled the same way as the pending-order event: Invoke blocks the raising thread, and
        /// the event is dropped when the window has no handle.
        /// </summary>
        private void CurrentInfo_PostionDataChange(object s, EventArgs e)
        {
            if (!control.InvokeRequired)
            {
                BindPostionData(s);
            }
            else if (control.IsHandleCreated)
            {
                control.Invoke(new Action(() =>
                {
                    BindPostionData(s);
                }));
            }
        }

        /// <summary>
        /// The changed id is not used; the whole condition table is rebuilt from conditionService.
        /// </summary>
        private void ConditionService_ConditionChange(object sender, string id)
        {
            RefreshStopProfitLoss();
        }

        /// <summary>
        /// A null payload binds an empty list. Otherwise the payload is filtered to currentSymbol.
        /// A payload that is not a List of Entrust makes the Where call throw; that exception is
        /// logged, the previous list stays bound, and the repaint still runs.
        /// </summary>
        private void BindCacelListToDataSource(object s)
        {
            try
            {
                if (s == null)
                {
                    StockCancelList = new List<GALMEZA.Service.Model.Entrust>();
                }
                else
                {
                    var cacelList = s as List<GALMEZA.Service.Model.Entrust>;
                    StockCancelList = cacelList.Where(p => p.Symbol.Equals(currentSymbol)).ToList();
                }
                tbCancelList.DataSource = StockCancelList;
                
                cmptL2TbCancelList.UpdateCancelListData(StockCancelList);
                
                // The tab title carries the count: three matching orders give "挂单(3)", and none
                // gives "挂单".
                btnTabCancelList.Text = StockCancelList.Count > 0 ? string.Format("挂单({0})", StockCancelList.Count) : "挂单";

                // These calls run after StockCancelList is assigned, because HighlightBidding
                // searches it for auction orders on each side.
                HighlightBidding(btnBid, "买", "#FF7700", "#F14343");
                HighlightBidding(btnAsk, "卖", "#3379F3", "#3FB776");
            }
            catch (Exception ex)
            {
                GALMEZA.Common.Logs.Logger.Singleton.Info("绑定挂单数据异常：" + ex.Message);
            }
            Invalidate();
        }

        #endregion

        /// <summary>
        /// d挂单、持仓表头样式
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="tb"></param>
        private void InitTable<T>(DrwTable<T> tb)
        {
            // These are the shared header and grid styles for the three tables; the cancel list
            // afterwards overrides the row height.
            tb.IsResetOnDataSourceChange = false;
            tb.RowHeight = 20;
            tb.IsDrawHGrid = true;
            tb.IsDrawVGrid = true;
            tb.Columns.IsDragHeaderOrder = true;
            tb.Columns.IsHeaderSelectCol = true;
            tb.StringFormat = StringFormats.MiddleLeft;
            tb.HeaderBackColor = ColorTranslator.FromHtml("#272B3D");
            tb.HeaderFont = FontCommon.TabbarFont2;
            tb.Font = FontCommon.TextFontSmall;
            tb.ForeColor = FontColorCommon.CrTableContent;
            tb.HeaderColor = ColorTranslator.FromHtml("#9FA5BB"); 
            tb.ItemBackColor = ColorTranslator.FromHtml("#272B3D");
            tb.GridColor = ColorCommon.CrTableGrid;
        }

        /// <summary>
        /// 条件单转盈损格式
        /// </summary>
        /// <param name="condition"></param>
        private void ConvertTakeProfitStopLoss(IEnumerable<Condition> condition)
        {
            // Each condition becomes one display row whose direction, type and status are the enum
            // descriptions, so later filters compare against description text.
            conditionList = condition.Select(item =>
            {
                return new TakeProfitStopLoss
                {
                    BuyOrSell = item.Direction.GetDescription(),
                    ConditionType = (item.ConditionType.GetDescription()),
                    Status = (item.Status.GetDescription()),
                    ID = item.ID,
                    TriggerPrice = item.TriggerPrice.Value,
                    Lots = item.Count,
                    Symbol = item.Symbol

                };
            }).ToList();

            if (conditionList != null)
            {
                // Sorts by status description text, then by OrderTime with the newest first.
                conditionList = conditionList.OrderBy(m => m.Status).ThenByDescending(m => m.OrderTime).ToList();
            }
        }

        /// <summary>
        /// 头部图文交易表格
        /// </summary>
        /// <param name="tab"></param>
        private void InitBtnTab(DrwButton tab)
        {
            // The focused background is filled with the same header colour as BackColor, and the
            // fonts match, so a focused tab differs from the others only by its text colour.
            tab.TextFormat = StringFormats.BottomCenter;
            tab.ForeColor = FontColorCommon.TabbarColor;
            tab.MouseEnteredFrColor = FontColorCommon.SelectedTabbarColor;
            tab.BackColor = ColorCommon.CrTableHeaderBack;
            tab.FocusedBgColor = tab.MouseEnteredBgColor = ColorCommon.CrTableHeaderBack;
            Font tmpFont = FontCommon.TabbarFont2;
            tab.Font = tab.MouseEnteredFont = tmpFont;
            tab.FocusedFont = FontCommon.TabbarFont2;
            tab.FocusedFrColor = FontColorCommon.SelectedTabbarColor;
            tab.CustomFocusedBg = CustomTabFocusedBg;
        }

        /// <summary>
        /// 标签页选中时的背景
        /// </summary>
        /// <param name="btn"></param>
        /// <param name="g"></param>
        /// <param name="rect"></param>
        /// <param name="color"></param>
        private void CustomTabFocusedBg(DrwButton btn, Graphics g, Rectangle rect, Color color)
        {
            using (SolidBrush brush = new SolidBrush(ColorCommon.CrTableHeaderBack))
            {
                g.FillRectangle(brush, rect);
            }
        }

        #region 触发查询股票的L2以及订阅公共数据以及请求公共数据
        /// <summary>
        /// 触发查询股票的L2
        /// </summary>
        /// <returns></returns>
        public bool Search()
        {
            // Returns false and changes nothing unless the upper-cased symbol is five digits, a
            // dot and "H" with an optional "K". For example, "00700.hk" passes and is stored as
            // "00700.HK", while "700.HK" fails. Once the pattern matches, the result is true even
            // if the market requests threw and were logged.
            bool result = false;
            if (!string.IsNullOrEmpty(currentSymbol) && Regex.IsMatch(currentSymbol.ToUpper(), @"^\d{5}\.HK?$"))
            {
                //此处将bugt订阅号助记转为大写
                currentSymbol = currentSymbol.ToUpper();
                try
                {
                    //如果cache里面没有该数据则去服务器获取
                    if (!market.basicDataCachDic.ContainsKey(currentSymbol))
                    {
                        market.GetMsg(GetStockBasic, GALMEZA.Service.Model.MarketType.HK, currentSymbol, GALMEZA.Service.Model.MsgType.BasicData);
                    }
                    else
                    {
                        GetStockBasic(null, null);
                    }
                    // Snapshots are requested first so the panel fills at once; the subscriptions
                    // below then keep it current.
                    market.GetMsg(GetL2, GALMEZA.Service.Model.MarketType.HK, currentSymbol, GALMEZA.Service.Model.MsgType.L2);
                    market.GetMsg(GetBroker, GALMEZA.Service.Model.MarketType.HK, currentSymbol, GALMEZA.Service.Model.MsgType.Broker);

                    //订阅tos
                    tosSubscribeResult = market.SubscribeMsg(ReceiveTos, GALMEZA.Service.Model.MarketType.HK, currentSymbol, GALMEZA.Service.Model.MsgType.TOS, tosSubscribeResult);
                    //订阅tos 开盘前成交
                    tosAfSubscribeResult = market.SubscribeMsg(ReceiveTos, GALMEZA.Service.Model.MarketType.HK, currentSymbol, GALMEZA.Service.Model.MsgType.TOSBatchAf, tosAfSubscribeResult);
                    //订阅tos 收盘后成交
                    tosBfSubscribeResult = market.SubscribeMsg(ReceiveTos, GALMEZA.Service.Model.MarketType.HK, currentSymbol, GALMEZA.Service.Model.MsgType.TOSBatchBf, tosBfSubscribeResult);
                    //订阅L2
                    l2SubscribeResult = market.SubscribeMsg(ReceiveL2, GALMEZA.Service.Model.MarketType.HK, currentSymbol, GALMEZA.Service.Model.MsgType.L2, l2SubscribeResult);

                    // Broker updates use the same GetBroker callback as the snapshot, so a false
                    // status from either path triggers a fresh snapshot request.
                    brokerSubscribeResult = market.SubscribeMsg(GetBroker, GALMEZA.Service.Model.MarketType.HK, currentSymbol, GALMEZA.Service.Model.MsgType.Broker, brokerSubscribeResult);
                }
                catch (Exception ex)
                {
                    GALMEZA.Common.Logs.Logger.Singleton.Info("查询股票L2行情异常：" + ex?.ToString());
                }

                // The trade-data refreshes run even if the market calls above failed. The cached
                // pending orders are then rebound at once, filtered to the new symbol, without
                // waiting for a change event.
                RefreshPosition();
                RefreshCancelList();
                RefreshStopProfitLoss();
                BindCacelListToDataSource(GALMEZA.Service.DataExport.CurrentInfo.Instance.CancelList);

                result = true;
            }
            return result;
        }

        /// <summary>
        /// 股票基本信息
        /// </summary>
        private void GetStockBasic(object arg1, object arg2)
        {
            // Only a cached, non-null entry is used. Lot size, spread level and symbol go to the
            // main box, and only the spread level goes to the auto-sell box.
            if (market.basicDataCachDic.TryGetValue(currentSymbol, out var basicData) && basicData != null)
            {
                cmptL2TextBox.lotSize = basicData.LotSize;
                cmptL2TextBox.spreadLevel = basicData.SpreadLevel;
                cmptL2TextBox.currentSymbol = currentSymbol;

                #region ApiL2从IE传进来的参数
                if (apiShowL2 != null)
                {
                    if (!apiShowL2.haveFinishSetQty)
                    {
                        cmptL2TextBox.TxtOrderVolume.Text = apiShowL2.qty;
                        apiShowL2.haveFinishSetQty = true;
                    }
                }
                #endregion


                cmptL2TextBox.Invalidate();

                cmptL2AutoSellTextBox.spreadLevel = basicData.SpreadLevel;
                cmptL2AutoSellTextBox.Invalidate();
            }
        }

        /// <summary>
        /// L2行情
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="obj2"></param>
        private void GetL2(object obj, object obj2)
        {
            // Snapshot replies and subscription updates share one path, so both keep L2DataSource
            // and the buttons in step.
            ReceiveL2(obj, obj2);
        }
        /// <summary>
        /// L2行情
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="obj2"></param>
        private void ReceiveL2(object obj, object obj2)
        {
            // A payload that is not a List of L2 is ignored. An empty list blanks all ten rows and
            // both buttons. Otherwise the ask and bid sides are updated independently, each only
            // when its level-one price parses to a number of 0 or more; a side that fails keeps
            // its previous values.
            List<GALMEZA.Service.Model.L2> l2Value = obj as List<GALMEZA.Service.Model.L2>;
            if (l2Value == null) return;
            if (l2Value.Count > 0)
            {
                //卖一价格
                if (l2Value[0].AskPrice != null && float.TryParse(l2Value[0].AskPrice, out var askPrice) && askPrice >= 0)
                {
                    btnAsk.Text = l2Value[0].AskPrice;

                    L2DataSource.ForEach(p =>
                    {
                        // Row Level n takes incoming index n-1. With three levels received, rows 1
                        // to 3 are filled from indices 0 to 2, and rows 4 to 10 (indices 3 to 9,
                        // not below 3) are blanked.
                        int idx = p.Level - 1;
                        if (idx < l2Value.Count)
                        {
                            p.AskPrice = l2Value[idx].AskPrice;
                            p.AskSize = l2Value[idx].AskSize;
                            p.AskBroker = l2Value[idx].AskBroker;
                        }
                        else
                        {
                            p.AskSize = p.AskPrice = string.Empty;
                            p.AskBroker = string.Empty;
                        }
                    });
                }

                //买一价格
                if (l2Value[0].BidPrice != null && float.TryParse(l2Value[0].BidPrice, out var bidPrice) && bidPrice >= 0)
                {
                    btnBid.Text = l2Value[0].BidPrice;

                    L2DataSource.ForEach(p =>
                    {
                        int idx = p.Level - 1;
                        if (idx < l2Value.Count)
                        {
                            p.BidPrice = l2Value[idx].BidPrice;
                            p.BidSize = l2Value[idx].BidSize;
                            p.BidBroker = l2Value[idx].BidBroker;
                        }
                        else
                        {
                            p.BidSize = p.BidPrice = string.Empty;
                            p.BidBroker = string.Empty;
                        }
                    });
                }
            }
            else
            {
                // The lambda blanks both button texts and every field of each row.
                L2DataSource.ForEach(p => btnBid.Text = btnAsk.Text = p.AskPrice = p.AskSize = p.AskBroker = p.BidSize = p.BidPrice = p.BidBroker = string.Empty);
            }

            // Runs after any list payload, including an empty one, so the depth component picks up
            // the rows changed in place.
            cmptL2v2Hs.ResetAll();
        }

        /// <summary>
        /// 券商经纪
        /// </summary>
        private void GetBroker(object obj, object obj2)
        {
            // A boxed false status re-requests the broker snapshot and assigns nothing. Any other
            // first argument, including true, passes obj2 to the broker panel.
            if (obj is bool)
            {
                if ((bool)obj == false)
                {
                    market.GetMsg(GetBroker, GALMEZA.Service.Model.MarketType.HK, currentSymbol, GALMEZA.Service.Model.MsgType.Broker);
                    return;
                }
            }
            cmptL2Broker.BrokerDataObj = obj2;
        }

        /// <summary>
        /// 成交
        /// </summary>
        private void ReceiveTos(object obj, object obj2)
        {
            // Ticks are ignored while no position row is bound. Each tick with a parsable price
            // recomputes the first row's P/L when that row's symbol is currentSymbol. For example,
            // cost 10.00, volume 2000 and a tick at 10.25 give (0.25 × 2000) = "500.00".
            if (!tbPos.DataSource.Any())
                return;

            foreach (GALMEZA.Service.Model.Tos item in (List<GALMEZA.Service.Model.Tos>)obj)
            {
                if (decimal.TryParse(item.Price, out var price))
                {
                    var pos = tbPos.DataSource.ElementAt<GALMEZA.Service.Model.Pos>(0);

                    //目前以持仓列表的项目为准！
                    if (!string.IsNullOrEmpty(currentSymbol) && currentSymbol.Equals(pos.Symbol))
                    {
                        pos.AssetBalance = ((price - pos.CostPrice) * pos.Volume).ToString("F2");//保留两位小数点
                    }

                    // A Buy tick flags the ask button and a Sell tick flags the bid button.
                    // TimerFunc turns each flag into a short focus flash.
                    switch (item.Side)
                    {
                        case GALMEZA.Service.Model.Side.Buy:
                            IsNeedFocusBtnAsk = true;
                            break;
                        case GALMEZA.Service.Model.Side.Sell:
                            IsNeedFocusBtnBid = true;
                            break;
                    }
                }
            }
        }
        #endregion

        #region 自定义内容
        /// <summary>
        /// 更新Client高度，以便L2面板可以展示完成
        /// </summary>
        private void updateClientHeight()
        {
            if (L2IsShrink)
            {
                // With the 20 px title this sets the height to 20 + 50 + 26 = 96 px. Nothing is
                // changed while the area is collapsed.
                acdnPos.Height = acdnPos.TitleHeight + 50 + 26;

                //同步挂单的数量情况下更新L2调价准备撤单的资产dropdown列表的坐标
                cmptL2TbCancelList.cancelListHeight = acdnPos.Height;

                Invalidate();
            }
        }

        /// <summary>
        /// 高亮买卖方向
        /// </summary>
        /// <param name="button"></param>
        /// <param name="dirction"></param>
        /// <param name="htmlcolor"></param>
        private void HighlightBidding(DrwButton button, string dirction, string htmlcolor,string fontColor)
        {
            // The button gets its highlight colour while any pending order of type "竞价单" exists on
            // that side ("买" or "卖"), and the default background otherwise. The fontColor argument
            // is not read.
            if (StockCancelList.FirstOrDefault(m => m.EntrustType == "竞价单" && m.BuyOrSell == dirction) != null)
            {
                button.BackColor = ColorTranslator.FromHtml(htmlcolor);
            }
            else
            {
                button.BackColor = ColorTranslator.FromHtml("#272B3D");
            }
        }

        /// <summary>
        /// L2行中情显示订单信息
        /// </summary>
        /// <param name="g"></param>
        /// <param name="rctDrw"></param>
        /// <param name="price"></param>
        private void L2Highlight(Graphics g, RectangleF rctDrw, decimal price)
        {
            //买单显示，买单价
            if (StockCancelList.Exists(m => m.EntrustPrice == price && m.BuyOrSell == "买" && !m.EntrustType.Equals("竞价单")))
            {
                g.FillRectangle(cmptL2v2Hs.buyBrush, rctDrw);

            }//卖单显示 卖单价
            else if (StockCancelList.Exists(m => m.EntrustPrice == price && m.BuyOrSell == "卖" && !m.EntrustType.Equals("竞价单")))
            {
                g.FillRectangle(cmptL2v2Hs.sellBrush, rctDrw);
            }
        }

        /// <summary>
        /// 判断当前时间是否是早市收盘还是晚市收盘时间
        /// </summary>
        /// <param name="EntrustTime"></param>
        /// <returns></returns>
        private bool IsOverMakeMatch(string EntrustTime)
        {
            //小于12：00为早市闭市

            var tmpTime = DateTime.Parse(EntrustTime).TimeOfDay;
            // The time of day decides the session: "09:45:00" is before 12:00 and asks about the
            // early match, while "12:00:00" is not before it and asks about the evening match.
            // Text that DateTime.Parse can't read throws.
            if (tmpTime < new TimeSpan(12, 0, 0))
            {
                return clock.IsEarlyMakeMatch();
            }
            else
            {
                //否则为晚市撮合
                return clock.IsEveningMakeMatch();
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread every 300 ms. A pending flag focuses its button for one
        /// tick and is cleared; on the next tick the else branch unfocuses it. If a flag arrives
        /// while the button is already focused, that tick unfocuses the button and the following
        /// tick focuses it.
        /// </summary>
        private void TimerFunc(Object obj)
        {
            if (btnBid != null)
            {
                if (IsNeedFocusBtnBid && !btnBid.Focused)
                {
                    btnBid.Focused = true;
                    IsNeedFocusBtnBid = false;
                }
                else
                {
                    btnBid.Focused = false;
                }
            }

            if (btnAsk != null)
            {
                if (IsNeedFocusBtnAsk && !btnAsk.Focused)
                {
                    btnAsk.Focused = true;
                    IsNeedFocusBtnAsk = false;
                }
                else
                {
                    btnAsk.Focused = false;
                }
            }
        }
        #endregion

        #region 刷新界面数据
        /// <summary>
        /// 刷新界面显示的数据持仓数据
        /// </summary>
        public void RefreshPosition()
        {
            // Returns silently without HK permission and asks CurrentInfo for a refresh only when
            // a password is stored. The position table is rebound only by the PostionDataChange
            // handler, not here.
            try
            {
                if (vTradeLogin.HKStockPermission == false)
                {
                    return;
                }
                else
                {
                    if (!string.IsNullOrEmpty(vTradeLogin.Password))
                    {
                        GALMEZA.Service.DataExport.CurrentInfo.Instance.RefreshPosition();
                    }
                }
            }
            catch (Exception ex)
            {
                GALMEZA.Common.Logs.Logger.Singleton.Info("L2绑定持仓数据异常" + ex.Message);
            }
        }

        /// <summary>
        ///  刷新界面显示的数据挂单数据
        /// </summary>
        public void RefreshCancelList()
        {
            // Follows the same checks as RefreshPosition but has no exception guard, so a failure
            // reaches the caller. The table is rebound through CancelListDataChange.
            if (vTradeLogin.HKStockPermission == false)
            {
                return;
            }
            else
            {
                if (!string.IsNullOrEmpty(vTradeLogin.Password))
                {
                    GALMEZA.Service.DataExport.CurrentInfo.Instance.RefreshCancelList();
                }
            }
        }


        private void BindPostionData(object s)
        {
            try
            {
                // Keeps only positions for currentSymbol and maps each one to a display row whose
                // side is always "买入". A null or non-list payload throws, and the catch below logs
                // it.
                var tmpData = (s as List<GALMEZA.Service.Model.Position>).Where(p => p.Symbol.Equals(currentSymbol)).Select(p => new GALMEZA.Service.Model.Pos()
                {
                    Symbol = p.Symbol,
                    CostPrice = p.CostPrice,
                    Volume = p.Volume,
                    Side = "买入",
                    AssetBalance = p.AssetBalance.ToString(),
                    AssetBalanceRatio =p.AssetBalanceRatio,
                }).ToArray();
                // Two matching positions give the title "持仓(2)" and bind the array; none rebinds
                // the default empty list and restores the plain title.
                if (tmpData.Length >0)
                {
                    btnTabPositon.Text = string.Format("持仓({0})", tmpData.Length);
                    tbPos.DataSource = tmpData;
                    
                }
                else
                {
                    if(defDataSourcePos == null)
                        defDataSourcePos = new List<GALMEZA.Service.Model.Pos>();
                    tbPos.DataSource = defDataSourcePos;
                    btnTabPositon.Text = "持仓";
                    
                }
            }
            catch (Exception ex)
            {
                GALMEZA.Common.Logs.Logger.Singleton.Info("L2绑定持仓数据异常" + ex.Message);
            }
        }
        /// <summary>
        /// Rebuilds conditionList from the stock-market conditions, then binds those for
        /// currentSymbol that are still untriggered. The bound value is a deferred Where over the
        /// list built here, so every enumeration by the table reruns the filter on that list; the
        /// next refresh builds a new list and binds a new query.
        /// </summary>
        private void RefreshStopProfitLoss()
        {
            ConvertTakeProfitStopLoss(conditionService.AllCondition.Where(m => m.MarketType == ConditionMarketType.STOCK));

            var data = conditionList.Where(a => a.Symbol.Equals(currentSymbol) && a.Status.Equals(ConditionStatus.UnTrigger.GetDescription()));

            if (data.Count() > 0)
            {
                btnTabStopProfitLoss.Text = $"盈损({data.Count()})";
                tbStopProfitLoss.DataSource = data;
            }
            else
            {
                btnTabStopProfitLoss.Text = $"盈损";
                tbStopProfitLoss.DataSource = new List<TakeProfitStopLoss>();
            }
            Invalidate();
        }


        #endregion


        /// <summary>
        /// Cancel requests are sent with this empty callback, so their replies are not handled
        /// here; the pending-order list changes only through RefreshCancelList and its event.
        /// </summary>
        private void UnOrderResoult(object obj, object obj2)
        {
        }


        /// <summary>
        /// 本来可以借助outlookForm 嵌入form，但是考虑到控件样式和集成算法的样式，因此多花时间开发绘制集成
        /// </summary>
        /// <param name="g"></param>
        /// <param name="rect"></param>
        public override void Draw(Graphics g, Rectangle rect)
        {
            //20180911 加宽客户端,前面多加2个像素防止紧挨着删除按钮
            #region 图文交易重构
            //上方买卖价位
            int top = rect.Top;

            // The layout is stacked from the top. With a width of 400, width = 398 / 2 - 2 = 197,
            // so the bid button is drawn at (3, top+58, 196, 20) and the ask button at (200,
            // top+58, 196, 20). The depth area follows at top+78, 394 wide and 222 high.
            int fLeft = 2;
            int left = 1 + fLeft;
            top += 58;
            int width = (rect.Width - 2) / 2 - fLeft;
            btnBid.Draw(g, new Rectangle(left, top, width - 1, 20));
            btnAsk.Draw(g, new Rectangle(left + width, top, width - 1, 20));
            top += 20;//一级价位下载

            //买卖L2
            Rectangle rectL2V2_1 = new Rectangle(left, top, width * 2, 222);


            cmptL2v2Hs.Draw(g, rectL2V2_1);

            cmptL2TbCancelList.focusDefTextBox.Draw(new Rectangle(2, 1, 1, 1));

            // The price and volume boxes carry their own Visible flags, so every paint sets them
            // to match CheckShowOrderFrm. Otherwise they would stay on screen after the panel
            // hides.
            if (CheckShowOrderFrm())
            {
                isFistShowOrderFrm = true;
                // The order box takes the bottom-left 66x60 corner of the depth area and sits on a
                // translucent fill; with the depth rectangle set in InitL2 it is (3,271,66,60).
                Rectangle rctL2TextBox = new Rectangle(cmptL2v2Hs.ClientRectangle.Left + 1, cmptL2v2Hs.ClientRectangle.Bottom - 61, 66, 60);

                
                using (var brush = new SolidBrush(Color.FromArgb(200, 75, 85, 104)))
                {
                    g.FillRectangle(brush, rctL2TextBox);
                }
                cmptL2TextBox.Draw(g, rctL2TextBox);
                cmptL2TextBox.txtOrderPrice.Visible = true;
                cmptL2TextBox.txtOrderVolume.Visible = true;

                if (isShowAutoSell)
                {
                    // Recomputed on each paint, so the hit test in ReSetCmptL2TextBoxControl_Focus
                    // matches what was last drawn.
                    rctAutoSellOrder = new Rectangle(cmptL2v2Hs.ClientRectangle.Right - 67, cmptL2v2Hs.ClientRectangle.Bottom - 61, 66, 60);
                    using (var brush = new SolidBrush(Color.FromArgb(200, 75, 85, 104)))
                    {
                        g.FillRectangle(brush, rctAutoSellOrder);
                    }
                    cmptL2AutoSellTextBox.Draw(g, rctAutoSellOrder);
                    cmptL2AutoSellTextBox.txtOrderPrice.Visible = true;
                    cmptL2AutoSellTextBox.txtOrderVolume.Visible = true;
                }
                else
                {
                    cmptL2AutoSellTextBox.txtOrderPrice.Visible = false;
                    cmptL2AutoSellTextBox.txtOrderVolume.Visible = false;
                }
            }
            else
            {
                cmptL2TextBox.txtOrderPrice.Visible = false;
                cmptL2TextBox.txtOrderVolume.Visible = false;

                cmptL2AutoSellTextBox.txtOrderPrice.Visible = false;
                cmptL2AutoSellTextBox.txtOrderVolume.Visible = false;
            }

            // Stored for the mouse-wheel handler, which forwards wheel input only inside this
            // rectangle.
            cmptL2v2Rect = rectL2V2_1;
            top += rectL2V2_1.Height;
            top += 2;

            rectL2V2_1.Y = top;
            rectL2V2_1.Height = 200;
            // The broker panel is given 200 px, but the next section is placed by its actual
            // Height, which is also passed to the cancel list for positioning.
            cmptL2Broker.Draw(g, rectL2V2_1);

            top += cmptL2Broker.Height;
            cmptL2TbCancelList.brokerHeight = cmptL2Broker.Height;
            top += 2;

            rectL2V2_1.Y = top;
            rectL2V2_1.Width = 2 * width;
            // Drawn at twice the half-width, so the tab area lines up with the depth and broker
            // panels above.
            acdnPos.Draw(g, rectL2V2_1);
            rectL2V2_1.Height = acdnPos.Height;
            //绘制收缩按钮
            DrawShrink(g, rectL2V2_1);

            top += 27;
            rectL2V2_1.Y = top;


            //同步绘制当前显示的表格

            if (L2IsShrink)
            {
                // The page area is shifted down 1 px. Each TableDraw call paints only when its tab
                // is focused, so normally only one of the three tables appears.
                Rectangle rctTmp = new Rectangle(acdnPos.PageArea.Left,acdnPos.PageArea.Top+1,acdnPos.PageArea.Width,acdnPos.PageArea.Height);
                TableDraw(btnTabPositon, tbPos, g, rctTmp);
                TableDraw(btnTabCancelList, tbCancelList, g, rctTmp);
                TableDraw(btnTabStopProfitLoss, tbStopProfitLoss, g, rctTmp);
                
            }

            #endregion

        }

        /// <summary>
        /// 检查是否展示L2弹出窗
        /// </summary>
        private bool CheckShowOrderFrm()
        {
            // Both display flags must be true. After that, the panel shows when IsOrder is true,
            // or when IsOrder is false and SetAutoHideOrderPanel is off.
            if (isShowOrderFrm == false)
            {
                return false;
            }
            if (isFistShowOrderFrm == false)
            {
                return false;
            }
            if (IsOrder == true)
            {
                return true;
            }
            if (CfgWholeSet.Current.Trade.SetAutoHideOrderPanel == false && IsOrder == false)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// L2面板伸缩按钮
        /// </summary>
        /// <param name="g"></param>
        /// <param name="rctTmp"></param>
        private void DrawShrink(Graphics g, Rectangle rctTmp)
        {
            // A 100 px header-coloured strip starting 60 px left of the right edge covers the
            // title bar's corner before the arrow is drawn.
            Rectangle clientRectangle = new Rectangle(rctTmp.Right - 60, rctTmp.Top, 100, 20);
            using (var brush = new SolidBrush(ColorCommon.CrTableHeaderBack))
            {
                g.FillRectangle(brush, clientRectangle);
            }

            // The triangle is 12x9 at Right-21, Top+5. While expanded its apex is at the top, and
            // while collapsed its apex is at the bottom.
            var rect = new Rectangle(rctTmp.Right - 21, rctTmp.Top + 5, 12, 9);
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            using (var brushArrow = new SolidBrush(Color.FromArgb(216, 216, 216)))
            {
                if (L2IsShrink)
                {
                    //绘制向下箭头
                    g.FillPolygon(brushArrow, new Point[] { new Point(rect.Left + rect.Width / 2, rect.Top), new Point(rect.Left, rect.Bottom), new Point(rect.Right, rect.Bottom) }, System.Drawing.Drawing2D.FillMode.Winding);
                }
                else
                {
                    g.FillPolygon(brushArrow, new Point[] { rect.Location, new Point(rect.Right, rect.Top), new Point(rect.Left + rect.Width / 2, rect.Bottom) }, System.Drawing.Drawing2D.FillMode.Winding);
                }
            }
            // Smoothing is reset to Default so later drawing on the same Graphics is not
            // antialiased.
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.Default;
        }

        /// <summary>
        /// 对L2区域按钮进行绘制
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="btn"></param>
        /// <param name="tab"></param>
        /// <param name="g"></param>
        /// <param name="rect"></param>
        private void TableDraw<T>(DrwButton btn, DrwTable<T> tab, Graphics g, Rectangle rect)
        {
            if (btn.Focused)
            {
                if (tab.DataSource != null)
                {
                    // The height is the row count times the page-area height: three rows in a 50
                    // px page area give 150, and an empty source gives 0.
                    rect.Height = tab.DataSource.Count() * rect.Height;
                    tab.Draw(g, rect);
                }
            }
        }
        /// <summary>
        /// 键盘快捷键
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Control_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyData includes the modifiers, so Ctrl+B arrives as Keys.B | Keys.Control and
            // matches the attribute on CmdQuickBuy. A matched key is marked handled so it does not
            // go on to the focused box.
            if (ShortCuts.TryGetAction(this, e.KeyData, out Action<object> action))
            {
                action?.Invoke(this);
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Focus returns to the main volume box unless the auto-sell panel is shown and the pointer
        /// is over its visible box, or over the cancel list's auto-sell editor column. That column
        /// area starts 1 px left and 2 px above its stored origin and is 26 px per row plus 2, so
        /// three rows from Y=120 cover Y 118 to 198.
        /// </summary>
        public void ReSetCmptL2TextBoxControl_Focus(Point mouseNowPosition) {

            try
            {
                if (isShowAutoSell)
                {
                    if (rctAutoSellOrder.Contains(mouseNowPosition)&& cmptL2AutoSellTextBox.txtOrderVolume.Visible) {
                        return;
                    } else
                    {
                        if (tbCancelList.DataSource != null)
                        {
                            var tbCount = tbCancelList.DataSource.Count();
                            if (tbCount > 0) {
                                Rectangle autoSellTextBody =  new Rectangle((int)cmptL2TbCancelList.autoSellTextBoxstartX-1, ((int)cmptL2TbCancelList.autoSellTextBoxstartY)-2, (int)cmptL2TbCancelList.autoSellTextBoxstartWidth, 26 * tbCount+2);
                                if (autoSellTextBody.Contains(mouseNowPosition)) {
                                    return;
                                }
                            }
                        }
                    }
                }
                cmptL2TextBox.txtOrderVolume.Focus();
            }
            catch (Exception ex)
            {
                Logger.Singleton.Info(string.Format("重新设置L2价格调整区域{0}", ex));
            }
        }

        #region 交易快捷键Escape L2撤单
        /// <summary>
        /// L2窗口开关 事件绑定[['opa']]
        /// </summary>
        [ShortCutObject("L2下单板 开/关", Keys.Escape, "L2下单板 开/关", "交易快捷键", false, typeof(VTradePro.FrmStock.FrmL2))]
        private void CmdEscape()
        {
            // Starting from isShowOrderFrm true and isFistShowOrderFrm false, the first Escape
            // hides the panel (false) while setting the first-show flag and IsOrder, which may
            // open the login dialog. The second Escape shows the panel.
            isShowOrderFrm = !isShowOrderFrm;
            if (!isFistShowOrderFrm)
            {
                isFistShowOrderFrm = true;
                IsOrder = true;//107 刷新当前需要左下方是下单区域
            }
            Invalidate();
        }

        /// <summary>
        /// L2全部撤单[['opa']]
        /// </summary>
        [ShortCutObject("L2全部撤单", Keys.Z | Keys.Control, "L2全部撤单", "交易快捷键", false, typeof(VTradePro.FrmStock.FrmL2))]
        private void CmdCancelWhole()
        {
            try
            {
                // Cancellation needs HK permission and a non-empty list for the current symbol;
                // otherwise the method returns without doing anything.
                if (vTradeLogin.HKStockPermission)
                {
                    if (StockCancelList == null || StockCancelList.Count == 0) return;
                    if (StockCancelList != null)
                    {
                        // PageSize is the order count with a floor of 10: 14 orders give 14, and 3
                        // give 10.
                        GALMEZA.Service.DataExport.CurrentInfo.Instance.PageSize = StockCancelList.Count() > 10 ? StockCancelList.Count() : 10;
                        // foreach holds the list object it started with. Rebinding through
                        // RefreshCancelList replaces StockCancelList rather than changing that
                        // object, so one cancel is sent per order captured at the start.
                        foreach (var item in StockCancelList)
                        {
                            hsTradePB.GetMsg(UnOrderResoult, GALMEZA.Service.Model.MarketType.HK, GALMEZA.Service.Model.MsgType.UnOrder, false, new object[] { item.EntrustId, item.EntrustPrice, item.EntrustVolume, currentSymbol });

                            //绑定挂单数据
                            RefreshCancelList();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GALMEZA.Common.Logs.Logger.Singleton.Info("股票一键撤单异常" + ex.Message);
            }
        }
        /// <summary>
        /// L2快速撤单[['opa']] 撤买or卖触发的应该撤掉撤单对应的订单数据
        /// </summary>
        [ShortCutObject("L2选中撤单", Keys.F | Keys.Control, "L2快速撤单", "交易快捷键", false, typeof(VTradePro.FrmStock.FrmL2))]
        private void CmdQuickCance()
        {
            // Cancels every pending order whose price equals the order box's price, compared as
            // decimals. With "12.3" in the box and orders at 12.30 and 12.40, only the first is
            // cancelled; an unparsable box cancels nothing.
            try
            {
                if (vTradeLogin.HKStockPermission)
                {
                    if (StockCancelList == null || StockCancelList.Count == 0) return;
                    if (StockCancelList != null)
                    {
                        foreach (var item in StockCancelList)
                        {
                            if (decimal.TryParse(cmptL2TextBox.TxtOrderPrice.Text, out var txtPrice))
                            {
                                if (item.EntrustPrice == txtPrice)
                                {
                                    hsTradePB.GetMsg(UnOrderResoult, GALMEZA.Service.Model.MarketType.HK, GALMEZA.Service.Model.MsgType.UnOrder, false, new object[] { item.EntrustId, item.EntrustPrice, item.EntrustVolume, currentSymbol });

                                    //绑定挂单数据
                                    RefreshCancelList();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GALMEZA.Common.Logs.Logger.Singleton.Info("股票快键键撤单异常" + ex.Message);
            }
        }
        #endregion

        #region 交易快捷键取反操作ctrl+b,ctrl+s
        /// <summary>
        /// L2快速开多[['opa']]
        /// </summary>
        [ShortCutObject("L2限价多开", Keys.B | Keys.Control, "L2快速多开", "交易快捷键", false, typeof(Form))]
        private void CmdQuickBuy()
        {
            try
            {
                // Every trading shortcut below is the same thin wrapper: it passes a side and an
                // order type to ExcuteShortcutTrade and logs any exception instead of letting it
                // leave the key handler.
                ExcuteShortcutTrade(EntrustSide.buy, OrderType.Limited);
            }
            catch (Exception ex)
            {
                GALMEZA.Common.Logs.Logger.Singleton.Info("股票快键键买异常" + ex.Message);
            }
        }
        /// <summary>
        /// L2快速平多 [['opa']]
        /// </summary>
        [ShortCutObject("L2限价多平", Keys.S | Keys.Control, "L2快速多平", "交易快捷键", false, typeof(VTradePro.FrmStock.FrmL2))]
        private void CmdQuickSell()
        {
            try
            {
                ExcuteShortcutTrade(EntrustSide.sell, OrderType.Limited);
            }
            catch (Exception ex)
            {
                GALMEZA.Common.Logs.Logger.Singleton.Info("股票快键键卖异常" + ex.Message);
            }
        }

        #region 竞价单开单操作
        /// <summary>
        /// L2快速竞价多开
        /// </summary>
        [ShortCutObject("L2竞价多开", Keys.None, "L2快速竞价多开", "交易快捷键", false, typeof(VTradePro.FrmStock.FrmL2))]
        private void CmdQuickBidBuy()
        {
            try
            {
                ExcuteShortcutTrade(EntrustSide.buy, OrderType.Bidding);
            }
            catch (Exception ex)
            {
                GALMEZA.Common.Logs.Logger.Singleton.Info("股票快键键买异常" + ex.Message);
            }
        }
        /// <summary>
        /// L2快速竞价多平
        /// </summary>
        [ShortCutObject("L2竞价多平", Keys.None, "L2快速竞价多平", "交易快捷键", false, typeof(VTradePro.FrmStock.FrmL2))]
        private void CmdQuickBidSell()
        {
            try
            {
                ExcuteShortcutTrade(EntrustSide.sell, OrderType.Bidding);
            }
            catch (Exception ex)
            {
                GALMEZA.Common.Logs.Logger.Singleton.Info("股票快键键卖异常" + ex.Message);
            }
        }

        /// <summary>
        /// L2快速竞价限价多开
        /// </summary>
        [ShortCutObject("L2竞价限价多开", Keys.None, "L2快速竞价限价多开", "交易快捷键", false, typeof(VTradePro.FrmStock.FrmL2))]
        private void CmdQuickBidLimitBuy()
        {
            try
            {
                ExcuteShortcutTrade(EntrustSide.buy, OrderType.BiddingAndLimited);
            }
            catch (Exception ex)
            {
                GALMEZA.Common.Logs.Logger.Singleton.Info("股票快键键买异常" + ex.Message);
            }
        }
        /// <summary>
        /// L2快速竞价限价多平
        /// </summary>
        [ShortCutObject("L2竞价限价多平", Keys.None, "L2快速竞价限价多平", "交易快捷键", false, typeof(VTradePro.FrmStock.FrmL2))]
        private void CmdQuickBidLimitSell()
        {
            try
            {
                ExcuteShortcutTrade(EntrustSide.sell, OrderType.BiddingAndLimited);
            }
            catch (Exception ex)
            {
                GALMEZA.Common.Logs.Logger.Singleton.Info("股票快键键卖异常" + ex.Message);
            }
        }
        #endregion

        #region 两融开仓操作
        /// <summary>
        /// 两融 L2快速开Short[['opa']]
        /// </summary>
        [ShortCutObject("L2限价空开", Keys.None, "L2快速空开", "交易快捷键", false, typeof(VTradePro.FrmStock.FrmL2))]
        private void PutCmdQuickBuy()
        {
            try
            {
                // The put sides go through the same path; ExcuteShortcutTrade sends the side as
                // its numeric enum value in string form.
                ExcuteShortcutTrade(EntrustSide.putBuy, OrderType.Limited);
            }
            catch (Exception ex)
            {
                GALMEZA.Common.Logs.Logger.Singleton.Info("股票快键键买异常" + ex.Message);
            }
        }
        /// <summary>
        /// 两融 L2快速平short[['opa']]
        /// </summary>
        [ShortCutObject("L2限价空平", Keys.None, "L2快速空平", "交易快捷键", false, typeof(VTradePro.FrmStock.FrmL2))]
        private void PutCmdQuickSell()
        {
            try
            {
                ExcuteShortcutTrade(EntrustSide.putSell, OrderType.Limited);
            }
            catch (Exception ex)
            {
                GALMEZA.Common.Logs.Logger.Singleton.Info("股票快键键卖异常" + ex.Message);
            }
        }

        /// <summary>
        /// L2快速两融竞价限价空开
        /// </summary>
        [ShortCutObject("L2竞价限价空开", Keys.None, "L2快速竞价限价空开", "交易快捷键", false, typeof(VTradePro.FrmStock.FrmL2))]
        private void PutCmdQuickBidLimitBuy()
        {
            try
            {
                ExcuteShortcutTrade(EntrustSide.putBuy, OrderType.BiddingAndLimited);
            }
            catch (Exception ex)
            {
                GALMEZA.Common.Logs.Logger.Singleton.Info("股票快键键买异常" + ex.Message);
            }
        }
        /// <summary>
        /// L2快速两融竞价限价空平
        /// </summary>
        [ShortCutObject("L2竞价限价空平", Keys.None, "L2快速竞价限价空平", "交易快捷键", false, typeof(VTradePro.FrmStock.FrmL2))]
        private void PutCmdQuickBidLimitSell()
        {
            try
            {
                ExcuteShortcutTrade(EntrustSide.putSell, OrderType.BiddingAndLimited);
            }
            catch (Exception ex)
            {
                GALMEZA.Common.Logs.Logger.Singleton.Info("股票快键键卖异常" + ex.Message);
            }
        }
        #endregion

        #endregion

        #region 快捷键操作挂单列表里面的快速改单，自动卖出
        /// <summary>
        /// 提交正在待提交的自动卖出单和改单，如果只有一个待提交则直接提交该选中的改单
        /// </summary>
        [ShortCutObject("提交改单、自动卖出", Keys.None, "快速提交改单", "交易快捷键", false, typeof(Form))]
        private void CommitChangeOrder()
        {
            try
            {
                // Commits the pending price edit, then the volume edit, then the auto-sell edit,
                // and finally moves focus to the cancel list's default box.
                cmptL2TbCancelList.cmptChangeOrderTextBox.CommitSelectEntrust();
                cmptL2TbCancelList.cmptChangeOrderVolTextBox.CommitSelectEntrust();
                cmptL2TbCancelList.cmptAutoSellPriceTextBox.CommitSelectEntrust();
                cmptL2TbCancelList.focusDefTextBox.Focus();
            }
            catch (Exception ex)
            {
                GALMEZA.Common.Logs.Logger.Singleton.Info("股票快键键买异常" + ex.Message);
            }
        }

        /// <summary>
        /// 撤销正在待提交的自动卖出单和改单
        /// </summary>
        [ShortCutObject("撤销改单、自动卖出", Keys.None, "快速撤销改单", "交易快捷键", false, typeof(Form))]
        private void CancelChangeOrder()
        {
            try
            {
                // The cancel counterpart discards the same three pending edits and leaves focus
                // where it is.
                cmptL2TbCancelList.cmptChangeOrderTextBox.CancelWaitCommit();
                cmptL2TbCancelList.cmptChangeOrderVolTextBox.CancelWaitCommit();
                cmptL2TbCancelList.cmptAutoSellPriceTextBox.CancelWaitCommit();
            }
            catch (Exception ex)
            {
                GALMEZA.Common.Logs.Logger.Singleton.Info("股票快键键买异常" + ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// 执行快捷交易操作
        /// </summary>
        private void ExcuteShortcutTrade(EntrustSide entrustSide, OrderType orderType)
        {
            #region  交易快捷键触发
            // Does nothing while the order panel is toggled off. With HK permission, a stop-order
            // state records an error and returns. An order is attempted only with a symbol set and
            // IsOrder true. Without permission, a permission error is shown.
            if (!isShowOrderFrm)
            {
                return;
            }
            var side = ((int)entrustSide).ToString();
            if (vTradeLogin.HKStockPermission)
            {
                if (hsTradePB.isStopOrder)
                {
                    GALMEZA.Service.Storage.TradeErrorSerice.AddStopOrderErrorMsg(GALMEZA.Service.TradeType.Stock, currentSymbol, side);
                    return;
                }

                if (!string.IsNullOrEmpty(currentSymbol) && IsOrder == true)
                {
                    GALMEZA.Common.Logs.Logger.Singleton.Info(cmptL2TextBox.TxtOrderPrice.Text);
                    // Volume text may carry a K suffix or an exponent; ChangeDataToD converts it
                    // to whole shares, and 0 means unusable.
                    var resTemp = ChangeDataToD(cmptL2TextBox.TxtOrderVolume.Text);

                    // An unparsable price or a zero volume returns silently and leaves IsOrder
                    // unchanged.
                    if (decimal.TryParse(cmptL2TextBox.TxtOrderPrice.Text, out var price) && resTemp != 0)
                    {
                        //判断下单时间是否合理
                        if (GALMEZA.Common.CheckTime.CheckTradeTimeByOrderType(orderType))
                        {
                            //如果自动卖出显示 则处理自动卖出字段
                            if (isShowAutoSell && side.Equals("1"))
                            {
                                //添加等待提交缓存
                                string currentlocalGuid = System.Guid.NewGuid().ToString();
                                // The auto-sell cache entry is added under a new GUID before the
                                // order goes out, and the order carries the same GUID. The
                                // auto-sell branch applies only when the side's numeric value is
                                // 1. The cached volume is the order volume resTemp; the auto-sell
                                // volume box is only checked to be at least 1. If any parse or
                                // check fails, a plain order without a GUID is sent.
                                if (decimal.TryParse(cmptL2AutoSellTextBox.TxtOrderPrice.Text, out var autoSellPrice))
                                {
                                    if (int.TryParse(cmptL2AutoSellTextBox.TxtOrderVolume.Text, out var autoSellVol))
                                    {
                                        if (autoSellVol >= 1 && autoSellPrice > 0)
                                        {
                                            cmptL2TbCancelList.cmptAutoSellPriceTextBox.l2AutoSellCacheService.mapL2AutoSell.AddAutoSellFistWaitCommitDic(currentlocalGuid, currentSymbol, autoSellPrice, resTemp);
                                            hsTradePB.GetMsg(cmptL2TextBox.OrderSoundFeedback, GALMEZA.Service.Model.MarketType.HK, GALMEZA.Service.Model.MsgType.Order, false, new object[] { currentSymbol, price, resTemp, side, orderType, currentlocalGuid });
                                        }
                                        else
                                        {
                                            hsTradePB.GetMsg(cmptL2TextBox.OrderSoundFeedback, GALMEZA.Service.Model.MarketType.HK, GALMEZA.Service.Model.MsgType.Order, false, new object[] { currentSymbol, price, resTemp, side, orderType });
                                        }
                                    }
                                    else
                                    {
                                        hsTradePB.GetMsg(cmptL2TextBox.OrderSoundFeedback, GALMEZA.Service.Model.MarketType.HK, GALMEZA.Service.Model.MsgType.Order, false, new object[] { currentSymbol, price, resTemp, side, orderType });

                                    }

                                }
                                else
                                {
                                    hsTradePB.GetMsg(cmptL2TextBox.OrderSoundFeedback, GALMEZA.Service.Model.MarketType.HK, GALMEZA.Service.Model.MsgType.Order, false, new object[] { currentSymbol, price, resTemp, side, orderType });

                                }

                            }
                            else
                            {
                                hsTradePB.GetMsg(cmptL2TextBox.OrderSoundFeedback, GALMEZA.Service.Model.MarketType.HK, GALMEZA.Service.Model.MsgType.Order, false, new object[] { currentSymbol, price, resTemp, side, orderType });
                            }
                        }
                        else
                        { GALMEZA.Service.Storage.TradeErrorSerice.AddNoRightTradeTimeErrorMsg(orderType, currentSymbol, side); }

                        // Reached after every attempt with a valid price and volume, whether the
                        // order was sent or rejected for its time. With HK permission the setter
                        // stores false and pushes it to both boxes.
                        IsOrder = false;                //焦点 【数量】 触发输入框出现
                    }
                }
            }
            else
            {
                GALMEZA.Service.Storage.TradeErrorSerice.ShowPermissionError(GALMEZA.Service.TradeType.Stock, currentSymbol, side);
            }
            #endregion
        }

        /// <summary>
        /// "2k" becomes 2000 and "1.5K" becomes 1500. A "K" with an unparsable prefix keeps 0.1,
        /// which converts to 0. "1E3" becomes 1000, and a malformed string with "E" throws. Any
        /// other text, including a lowercase "1e3", is parsed from the volume box; an unparsable
        /// value gives 0.
        /// </summary>
        private int ChangeDataToD(string strData)
        {
            decimal result = 0.1m;
            if (strData.EndsWith("K") || strData.EndsWith("k"))
            {
                strData = strData.Substring(0, strData.Length - 1);
                if (decimal.TryParse(strData, out var tempResult))
                {
                    result = 1000 * tempResult;
                }
            }
            else if (strData.Contains("E"))
            {
                result = Convert.ToDecimal(decimal.Parse(strData.ToString(), System.Globalization.NumberStyles.Float));
            }
            else
            {
                decimal.TryParse(cmptL2TextBox.TxtOrderVolume.Text, out result);
            }
            // Convert.ToInt32 rounds half to even, so "2.5" gives 2 and "3.5" gives 4. A value
            // beyond the int range throws OverflowException, which the shortcut wrappers log.
            return Convert.ToInt32(result);
        }
    }
}
