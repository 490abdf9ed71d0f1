/*
 * Runs an HK-market stock level-2 trading panel. It shows best bid and ask buttons, a 20-level
 * depth table with optional order-entry overlays, a broker section, and a collapsible area with
 * position, pending-order and take-profit/stop-loss tabs. Search checks the symbol, pulls basic,
 * depth and broker data, and subscribes to trade, depth and broker pushes; their callbacks rewrite
 * the shared depth rows, the button texts and the flash flags. Position, pending-order and
 * condition changes arrive as events from CurrentInfo.Instance and the condition service, are
 * filtered to currentSymbol, and are bound to the tables. Draw lays everything out top to bottom
 * on every paint and records the rectangles that later mouse-wheel and focus hit tests read.
 * Shortcut keys reach the attributed Cmd methods, which place or cancel orders through hsTradePB,
 * and UnRegisterTradeEvent undoes the constructor's event hookups and stops the flash timer.
 */
using Microsoft.Extensions.DependencyInjection;
using GALMEZA.Common;
using GALMEZA.Common.Extends;
using GALMEZA.Common.Logs;
using GALMEZA.Service;
using GALMEZA.Service.DataExport;
using GALMEZA.Service.Market;
using GALMEZA.Service.Market.Sf.SfMarketServer;
using GALMEZA.Service.Model;
using GALMEZA.Service.TradeModel.Hs.Oms;
using GALMEZA.Service.VTrade;
using GALMEZA.StockLibrary;
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Controls;
using GALMEZA.UI.Core.ExtendEventArgs;
using GALMEZA.UI.ViewModel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using UI.Style.Common;
using VTradePro.App_Code.Resources;
using VTradePro.FrmStock;
using VTradePro.Global;
using VTradePro.UI.Component;
using GALMEZA.Service.Market.Sf.Model;
using GALMEZA.Service.Market.StockMarket;
using GALMEZA.Service.Market.StockMarket.ClientAbstract;
using GALMEZA.Service.Trade.Abstract;
using GALMEZA.Service.Storage;
using GALMEZA.Service.SfMarket.SfMarketSubManage;
using GALMEZA.Service.Trade.Abstract.Enum;

namespace VTradePro.App_Code.UI.Component.CmptL2.CmptStock
{
    /// <summary>
    /// Control_KeyDown resolves key presses through ShortCuts.TryGetAction with this instance, and
    /// the private Cmd methods below carry ShortCutObject attributes naming their default keys.
    /// </summary>
    [ShortCutFactory]
    public class CmptL2StockMainSf : AModule
    {
        /// <summary>
        /// Host control shared by the base module and every child widget created here, so all
        /// buttons, tables and text boxes paint and take input on the same surface.
        /// </summary>
        private Control control;
        private readonly IClock clock;
        /// <summary>
        /// Symbol the whole panel is bound to. Search upper-cases it, and every filter of
        /// positions, pending orders, conditions and pushed depth compares against it by exact
        /// string equality, so a stale or differently cased value hides all rows.
        /// </summary>
        public string currentSymbol { get; set; }
        public bool isShowCmptL2v2 = false;
        /// <summary>
        /// The setter does nothing unless the value changes. Otherwise it switches the depth table
        /// between its two layouts, restyles the broker section with the background and fore colour
        /// the depth table now reports, and repaints.
        /// </summary>
        public bool IsShowCmptL2v2
        {
            get
            {
                return isShowCmptL2v2;
            }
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

                    cmptL2Broker.UpdataL2Style(cmptL2v2Hs.CrItemBg, cmptL2v2Hs.tbL2ForeColor);

                    Invalidate();
                }
            }
        }
        /// <summary>
        /// Flash timer created in the constructor. It fires every 300 ms on a thread-pool thread
        /// and runs TimerFunc, and UnRegisterTradeEvent disposes it.
        /// </summary>
        private System.Threading.Timer timer = null;
        private IServiceProvider serviceProvider;
        private DrwButton btnBid;
        private DrwButton btnAsk;
        /// <summary>
        /// Flash requests for the best-price buttons. ReceiveTos sets them when trades arrive, and
        /// TimerFunc consumes each one as a single 300 ms focus blink.
        /// </summary>
        private bool IsNeedFocusBtnBid;
        private bool IsNeedFocusBtnAsk;
        public CmptL2TextBox cmptL2TextBox;
        public CmptL2AutoSellTextBox2 cmptL2AutoSellTextBox;

        public bool isFistShowOrderFrm = false;
        private bool isOrder = false;
        /// <summary>
        /// Controls whether the order overlay counts as active. Both entry boxes always receive the
        /// stored flag, not the requested value, so a refused login leaves them in the old state.
        /// </summary>
        public bool IsOrder
        {
            get
            {
                return isOrder;
            }
            set
            {
                // Without HK stock permission, a request to turn ordering on opens the stock login
                // when there is no futures permission either. The flag is stored only if that
                // dialog returns OK and permission is then granted. A request to turn it off
                // without permission leaves isOrder as it was.
                if (!vTradeLogin.HKStockPermission)
                {
                    if (value && !VTradeFuturesLogin.FuturesPermission)
                    {
                        FrmStockLogin frmStockLogin = new FrmStockLogin();
                        if (DialogResult.OK == frmStockLogin.ShowDialog() && vTradeLogin.HKStockPermission)
                        {
                            hsTradePB = HsTradeClient.Instance;
                            RefreshPosition();
                            Invalidate();
                            this.isOrder = value;
                        }
                    }
                }
                else
                {
                    // With permission the value is stored as given, and the trade client is
                    // re-read from its singleton so later order calls use the current instance.
                    this.isOrder = value;
                    hsTradePB = HsTradeClient.Instance;
                }
                this.cmptL2TextBox.IsOrder = isOrder;
                this.cmptL2AutoSellTextBox.IsOrder = isOrder;
            }
        }
        /// <summary>
        /// Mirrors the shrink state reported by the position/pending-order area. While it is true,
        /// Draw paints the focused tab's table and updateClientHeight enlarges the area. It starts
        /// as true to match acdnPos.IsShrink.
        /// </summary>
        private bool L2IsShrink = false;
        public CmptL2V2HsSf cmptL2v2Hs;
        /// <summary>
        /// Client used for order and cancel requests. It is refreshed from HsTradeClient.Instance
        /// whenever permission is confirmed.
        /// </summary>
        private HsTradeClient hsTradePB = HsTradeClient.Instance;
        private IMarketMsg market = HsMarket.Instance;
        /// <summary>
        /// Exactly 20 rows with Level 1 to 20, created once in InitL2 and handed to the depth
        /// table. ReceiveL2 overwrites the rows in place instead of replacing the list, so the
        /// table keeps the same instance.
        /// </summary>
        private List<L2> L2DataSource;
        /// <summary>
        /// Certificates from earlier subscriptions. Search passes each one back into SubscribeMsg,
        /// so the market service can act on the previous subscription when the symbol changes.
        /// </summary>
        private ISubscribeCert tosSubscribeResult;
        private ISubscribeCert tosAfSubscribeResult;
        private ISubscribeCert tosBfSubscribeResult;
        private ISubscribeCert l2SubscribeResult;
        private ISubscribeCert brokerSubscribeResult;
        /// <summary>
        /// Master switch for the order overlay, toggled by the Escape shortcut. When it is false,
        /// CheckShowOrderFrm hides the overlay and ExcuteShortcutTrade refuses every order.
        /// </summary>
        public bool isShowOrderFrm = true;

        /// <summary>
        /// Depth-table rectangle recorded by the last Draw. The mouse-wheel handler forwards
        /// scrolling to the entry boxes only inside it, so it is empty until the first paint.
        /// </summary>
        private Rectangle cmptL2v2Rect;
        private CmptL2Broker cmptL2Broker;
        private DrwTabAccControl acdnPos;
        public DrwTable<Pos> tbPos { get; set; }
        public DrwTable<Entrust> tbCancelList;
        private DrwTable<TakeProfitStopLoss> tbStopProfitLoss;
        /// <summary>
        /// Condition rows rebuilt by ConvertTakeProfitStopLoss on each refresh.
        /// RefreshStopProfitLoss then filters it by symbol and status.
        /// </summary>
        List<TakeProfitStopLoss> conditionList;
        private DrwButton btnTabPositon;
        private DrwButton btnTabCancelList;
        private DrwButton btnTabStopProfitLoss;//止盈损
        /// <summary>
        /// Delete icons scaled to 15x15 once and reused for every paint of the operation column.
        /// </summary>
        private Bitmap bmpDelIcon = new Bitmap(ProRes.icon_cnllst_del2, 15, 15);
        private Bitmap bmpDelIconHover = new Bitmap(ProRes.icon_cnllst_del_select, 15, 15);
        private Bitmap bmpDelIconForbid = new Bitmap(ProRes.icon_48_del_forbid_gray, 15, 15);
        private IConditionService conditionService;
        /// <summary>
        /// Pending orders for currentSymbol only. It stays null until the first bind, so the depth
        /// highlight lambdas and cancel shortcuts check it for null or empty before use.
        /// </summary>
        public List<Entrust> StockCancelList { get; set; }
        /// <summary>
        /// Empty list shown in the position table when the current symbol has no position. It is
        /// reused rather than allocated per event.
        /// </summary>
        public List<Pos> defDataSourcePos { get; set; }
        private ISymbolDataService symbolDataService;
        /// <summary>
        /// Login singleton. Its HKStockPermission and Password gate every refresh and trade path in
        /// this class.
        /// </summary>
        VTradeLogin vTradeLogin = VTradeLogin.GetInstance();
        private readonly ISfMarketServerIo sfMarketServerIo;
        public bool isShowAutoSell = false;
        /// <summary>
        /// The setter has no change check: every assignment pushes the flag into the pending-order
        /// list's auto-sell price box, if that list exists yet, and repaints.
        /// </summary>
        public bool IsShowAutoSell
        {
            get
            {
                return isShowAutoSell;
            }
            set
            {
                isShowAutoSell = value;
                if (this.cmptL2TbCancelList != null)
                {
                    this.cmptL2TbCancelList.cmptAutoSellPriceTextBox.isShowAutoSell = isShowAutoSell;
                }

                Invalidate();
            }
        }
        /// <summary>
        /// Auto-sell overlay rectangle. InitL2 gives it a first value, Draw recomputes it while the
        /// overlay shows, and ReSetCmptL2TextBoxControl_Focus uses it as a hit area.
        /// </summary>
        private Rectangle rctAutoSellOrder;
        /// <summary>
        /// Optional quantity preset. GetStockBasic copies its qty into the volume box once and then
        /// marks it as done.
        /// </summary>
        public ApiShowL2 apiShowL2 { get; set; }
        private ITellezaRequestClient stockReqMarketClient;
        public CmptL2TbCancelList cmptL2TbCancelList;

        /// <summary>
        /// 卖出持仓数量比例
        /// </summary>
        public double sellPositionRation { get; set; }
        private string frmGroupId;
        private SfSubscribe sfSubscribe;

        /// <summary>
        /// Construction order matters. The services must be stored before RegisterTradeEvent
        /// subscribes to the condition service. InitL2 must create the depth table before the
        /// broker section copies its style. InitTradeInfo must create the pending-order list before
        /// any shrink or tab handler can run. The host control must already sit on a form, because
        /// FindForm is used to hook KeyDown.
        /// </summary>
        public CmptL2StockMainSf(Control L2control, string frmGroupId, ISymbolDataService symbolDataService,
            IClock clock, IConditionService conditionService, IServiceProvider serviceProvider, ISfMarketServerIo sfMarketServerIo) : base(L2control)
        {
            control = L2control;
            this.symbolDataService = symbolDataService;
            this.clock = clock;
            this.conditionService = conditionService;
            this.serviceProvider = serviceProvider;
            this.frmGroupId = frmGroupId;
            this.sfMarketServerIo = sfMarketServerIo;
            // Sell ratio for positions starts at 100.
            this.sellPositionRation = 100;
            RegisterTradeEvent();
            btnBid = new DrwButton(control);
            InitBtnOnePrice(btnBid);
            btnAsk = new DrwButton(control);
            this.cmptL2AutoSellTextBox = new CmptL2AutoSellTextBox2(control);
            this.cmptL2TextBox = new CmptL2TextBox(control);
            InitBtnOnePrice(btnAsk);
            InitL2();
            InitTradeInfo();
            this.cmptL2Broker = new CmptL2Broker(control);
            this.cmptL2Broker.shrinkEvent += CmptL2Broker_shrinkEvent;
            this.cmptL2Broker.UpdataL2Style(this.cmptL2v2Hs.CrItemBg, this.cmptL2v2Hs.tbL2ForeColorV1);
            // Shortcut keys are caught at form level as well as in the four entry boxes, so they
            // work whichever control has focus.
            control.FindForm().KeyDown += Control_KeyDown;
            this.cmptL2TextBox.TxtOrderPrice.KeyDown += Control_KeyDown;
            this.cmptL2TextBox.TxtOrderVolume.KeyDown += Control_KeyDown;
            this.cmptL2TextBox.PriceUnitInfos = symbolDataService.PriceUnitInfos;
            // Typing a price in the main box feeds the auto-sell box through
            // TxtOrderPrice_TextChanged.
            this.cmptL2TextBox.TxtOrderPrice.TextChanged += TxtOrderPrice_TextChanged;
            this.cmptL2TextBox.TxtOrderPrice.ShortcutsEnabled = true;
            this.cmptL2TextBox.TxtOrderPrice.ImeMode = ImeMode.Disable;
            this.cmptL2TextBox.TxtOrderVolume.ShortcutsEnabled = true;
            this.cmptL2TextBox.TxtOrderVolume.ImeMode = ImeMode.Disable;
            InitCmptL2AutoSellTextBox();
            L2control.MouseWheel += cmptL2StockMain_MouseWheel;
            // Due time 0 and period 300, so the first flash check runs immediately and then every
            // 300 ms until UnRegisterTradeEvent disposes the timer.
            this.timer = new System.Threading.Timer(new System.Threading.TimerCallback(TimerFunc), this, 0, 300);
        }

        /// <summary>
        /// The broker section passes its shrink state as a boxed bool in sender. A true value hides
        /// the auto-sell price editor in the pending-order list.
        /// </summary>
        private void CmptL2Broker_shrinkEvent(object sender, EventArgs e)
        {
            if ((bool)sender)
            {
                this.cmptL2TbCancelList.HideTxtAutoSellPrice();
            }
        }

        void TxtOrderPrice_TextChanged(object sender, EventArgs e)
        {
            // Any non-empty price becomes the auto-sell buy price, and the sell price is
            // recalculated for the current volume. Text that is not a number changes nothing.
            if (!String.IsNullOrEmpty(this.cmptL2TextBox.TxtOrderPrice.Text) && Decimal.TryParse(this.cmptL2TextBox.TxtOrderPrice.Text, out decimal orderPrice))
            {
                this.cmptL2AutoSellTextBox.buyPrice = orderPrice;
                this.cmptL2AutoSellTextBox.UpdateTxtSellPriceByVolume(this.cmptL2AutoSellTextBox.GetTxtOrderVolume());
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void InitCmptL2AutoSellTextBox()
        {
            this.cmptL2AutoSellTextBox.TxtOrderPrice.KeyDown += Control_KeyDown;
            this.cmptL2AutoSellTextBox.TxtOrderVolume.KeyDown += Control_KeyDown;
            this.cmptL2AutoSellTextBox.PriceUnitInfos = symbolDataService.PriceUnitInfos;//价位线
            this.cmptL2AutoSellTextBox.TxtOrderPrice.ShortcutsEnabled = true;
            this.cmptL2AutoSellTextBox.TxtOrderPrice.ImeMode = ImeMode.Disable;
            this.cmptL2AutoSellTextBox.TxtOrderVolume.ShortcutsEnabled = true;
            this.cmptL2AutoSellTextBox.TxtOrderVolume.ImeMode = ImeMode.Disable;
        }

        /// <summary>
        /// Gives normal, hover and focused states the same font, background and text colour. The
        /// empty focused-background delegate replaces the default focused fill with nothing, and
        /// HighlightBidding later changes only BackColor.
        /// </summary>
        private void InitBtnOnePrice(DrwButton btn)
        {
            btn.IsFillet = false;
            btn.FocusedFont = btn.Font = btn.MouseEnteredFont = FontCommon.TextFontBold;
            btn.BackColor = btn.MouseEnteredBgColor = btn.FocusedBgColor = System.Drawing.ColorTranslator.FromHtml("#272B3D");
            btn.ForeColor = btn.MouseEnteredFrColor = btn.FocusedFrColor = System.Drawing.ColorTranslator.FromHtml("#D1D8E1");
            btn.CustomFocusedBg = (btn1, g, rect, c) =>
            {
                return;

            };

        }
        /// <summary>
        /// Scrolling adjusts both entry boxes at once, but only when the pointer is inside the
        /// depth area from the last paint.
        /// </summary>
        private void cmptL2StockMain_MouseWheel(object sender, MouseEventArgs e)
        {
            if (this.cmptL2v2Rect.Contains(e.Location))
            {
                this.cmptL2TextBox.MouseWheel(sender, e);
                this.cmptL2AutoSellTextBox.MouseWheel(sender, e);
            }
        }

        /// <summary>
        /// Builds the depth table. Column 2 holds bid prices and column 3 ask prices, and the cell
        /// lambdas compare those prices against StockCancelList to mark levels that have own
        /// pending orders.
        /// </summary>
        private void InitL2()
        {
            //1.L2
            L2DataSource = new List<L2>();
            // Levels 1 to 20. ReceiveL2 maps Level n to element n-1 of each pushed list.
            for (int i = 1; i < 21; i++)
            {
                L2DataSource.Add(new L2() { Level = i });
            }
            cmptL2v2Hs = new CmptL2V2HsSf(control);
            cmptL2v2Hs.bidAskGap = 2;
            cmptL2v2Hs.L2Source = L2DataSource;
            // Paints a side-coloured background behind a price cell that matches a pending order.
            // The fill is inset 4 px left and right and 1 px top and bottom: a cell at (100,40)
            // sized 60x20 gets a fill at (104,41) sized 52x18. Prices that do not parse as
            // decimals draw nothing extra.
            cmptL2v2Hs.TableL2.CustomDrawCell = (row, col, entrust, rctDrw, isSelected, g) =>
            {
                // Without pending orders the highlight is skipped, and L2Highlight may dereference
                // StockCancelList only after this check.
                if (this.StockCancelList != null && this.StockCancelList.Count != 0)
                {
                    if (entrust.BidPrice != null && col == 2)
                    {
                        Decimal price;
                        if (Decimal.TryParse(entrust.BidPrice, out price))
                        {
                            Rectangle rctDrwAmount = new Rectangle() { Location = new Point((int)rctDrw.Left + 4, (int)rctDrw.Top + 1), Width = (int)rctDrw.Width - 8, Height = (int)rctDrw.Height - 2 };
                            L2Highlight(g, rctDrwAmount, price);
                        }
                    }
                    else if (entrust.AskPrice != null && col == 3)
                    {
                        Decimal price;
                        if (Decimal.TryParse(entrust.AskPrice, out price))
                        {
                            Rectangle rctDrwAmount = new Rectangle() { Location = new Point((int)rctDrw.Left + 4, (int)rctDrw.Top + 1), Width = (int)rctDrw.Width - 8, Height = (int)rctDrw.Height - 2 };
                            L2Highlight(g, rctDrwAmount, price);
                        }
                    }

                }
                return string.Empty;
            };

            // Clicking a bid or ask price loads it into the order entry. A price that fails to
            // parse stays 0 and is still passed on. Nothing happens while no symbol is set.
            cmptL2v2Hs.TableL2.CellMouseClick += (s, e) =>
            {
                {
                    if (e.Element != null)
                    {
                        if (e.ColumnIndex == 2 || e.ColumnIndex == 3)
                        {
                            decimal price = 0;
                            switch (e.ColumnIndex)
                            {
                                case 2://买价
                                    decimal.TryParse(e.Element.BidPrice, out price);
                                    break;
                                case 3:
                                    decimal.TryParse(e.Element.AskPrice, out price); //卖价
                                    break;
                            }
                            if (!String.IsNullOrEmpty(this.currentSymbol))
                            {
                                // After loading the price, focus moves to the volume box so the
                                // size can be typed next.
                                UpdataTextBox_ByTableL2_CellMouseClick(price);
                                this.cmptL2TextBox.txtOrderVolume.Focus();
                            }
                        }
                    }
                }
            };

            // Shows a price in white when any pending order at that exact price is not of type
            // "竞价单". Side is not checked here, so a sell order at a bid price also whitens the bid
            // cell. Every other cell returns Color.Empty.
            cmptL2v2Hs.TableL2.CustomCellColor = (row, col, stock) =>
            {
                switch (col)
                {
                    case 2://显示买竞价单
                        Decimal price;
                        if (this.StockCancelList != null && stock.BidPrice != null && Decimal.TryParse(stock.BidPrice, out price))
                        {
                            for (int i = 0; i < this.StockCancelList.Count; i++)
                            {
                                if (this.StockCancelList[i].EntrustPrice == price && this.StockCancelList[i].EntrustType != "竞价单")
                                {
                                    return Color.White;
                                }
                            }
                        }
                        break;
                    case 3://显示卖竞价单
                        Decimal price2;
                        if (this.StockCancelList != null && stock.AskPrice != null && Decimal.TryParse(stock.AskPrice, out price2))
                        {
                            for (int i = 0; i < this.StockCancelList.Count; i++)
                            {
                                if (this.StockCancelList[i].EntrustPrice == price2 && this.StockCancelList[i].EntrustType != "竞价单")
                                {
                                    return Color.White;
                                }
                            }
                        }
                        break;
                }
                return Color.Empty;
            };
            // Initial geometry from the module width at construction; Draw recalculates the layout
            // later. With a width of 300 the depth area is (2,101) sized 296x231, so the auto-sell
            // rectangle is (231,271) sized 66x60, flush with its lower right corner.
            cmptL2v2Hs.ClientRectangle = new Rectangle(2, 2 + 99, ClientRectangle.Width - 4, 231);
            rctAutoSellOrder = new Rectangle(cmptL2v2Hs.ClientRectangle.Right - 67, cmptL2v2Hs.ClientRectangle.Bottom - 61, 66, 60);
        }

        /// <summary>
        /// Treats a depth-price click as an order start. IsOrder is set to true, which may open the
        /// login dialog. The overlay is forced visible, the price goes to the main box and the
        /// auto-sell buy price, the auto-sell sell price is recomputed for volume 0, and the price
        /// is forwarded to an open trade form.
        /// </summary>
        public void UpdataTextBox_ByTableL2_CellMouseClick(decimal price)
        {
            this.IsOrder = true;
            this.isShowOrderFrm = true;
            this.isFistShowOrderFrm = true;
            this.cmptL2TextBox.Price = price;
            this.cmptL2AutoSellTextBox.buyPrice = price;
            this.cmptL2AutoSellTextBox.UpdateTxtSellPriceByVolume(0);
            Invalidate();
            FlatPriceToTradeFrm(price);
        }
        /// <summary>
        /// Walks the open forms in order and acts on the first visible one. A futures trade form is
        /// closed, the stock trade form is taken from the service provider and shown, and the
        /// selection event fires. A stock trade form just receives the event. Each branch returns
        /// right away, so enumeration stops after Close has changed the open-form collection. If no
        /// such form is visible, nothing happens.
        /// </summary>
        private void FlatPriceToTradeFrm(decimal price)
        {
            var form = System.Windows.Forms.Application.OpenForms;

            foreach (var item in form)
            {
                if (item is FrmTradeFutures frmTradeFutures)
                {
                    if (frmTradeFutures.Visible && !frmTradeFutures.IsDisposed)
                    {
                        frmTradeFutures.Close();
                        serviceProvider.GetService<FrmTrade>().Show();

                        // Spaces are removed from the symbol before it is sent to the trade form.
                        AppEvent.OnLv2StockSelected(cmptL2v2Hs.TableL2, new StockTradeEventArgs(currentSymbol.Replace(" ", ""), price));
                        return;
                    }
                }
                else if (item is FrmTrade FrmTrade)
                {
                    if (FrmTrade.Visible && !FrmTrade.IsDisposed)
                    {
                        AppEvent.OnLv2StockSelected(cmptL2v2Hs.TableL2, new StockTradeEventArgs(currentSymbol.Replace(" ", ""), price));
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Builds the collapsible area with three tab buttons sharing one page: positions, pending
        /// orders and conditions. Each tab click refreshes its data and moves the header-selection
        /// flag to its table.
        /// </summary>
        private void InitTradeInfo()
        {
            acdnPos = new DrwTabAccControl(control);
            acdnPos.TitleHeight = 20;
            acdnPos.TabWidth = 0;
            acdnPos.BackColor = ColorCommon.CrTableNameBack;
            L2IsShrink = true;
            acdnPos.IsShrink = true;
            acdnPos.IsSupportShrink = true;
            // Collapsed height is the title plus 50, so 70 with the 20 px title.
            acdnPos.Height = acdnPos.TitleHeight + 50;
            acdnPos.IsShowBottomLine = true;
            // Runs when the area is toggled and returns the state the area should take. With false
            // the height drops to the title, 20. With true and neither stock nor futures
            // permission, the login dialog opens. OK with permission refreshes positions and
            // pending orders. Any other outcome flips the result to true. updateClientHeight then
            // sets 20+50+26 = 96. With futures permission only, the login is skipped.
            acdnPos.CustomShrink = (isShrink) =>
            {
                L2IsShrink = isShrink;
                if (!L2IsShrink)
                {
                    this.cmptL2TbCancelList.HideTxtAutoSellPrice();
                }
                bool isShouldShow = !isShrink;
                if (isShouldShow)
                {
                    acdnPos.Height = acdnPos.TitleHeight;
                }
                else
                {
                    if (!vTradeLogin.HKStockPermission)
                    {
                        if (!VTradeFuturesLogin.FuturesPermission)
                        {
                            FrmStockLogin frmStockLogin = new FrmStockLogin();
                            if (DialogResult.OK == frmStockLogin.ShowDialog() && vTradeLogin.HKStockPermission)
                            {
                                RefreshPosition();
                                this.RefreshCancelList();
                                this.acdnPos.Invalidate();
                            }
                            else
                            {
                                isShouldShow = !isShouldShow;
                            }
                        }
                    }
                    else
                    {

                        hsTradePB = HsTradeClient.Instance;
                    }
                    updateClientHeight();
                }

                return isShouldShow;
            };
            // The position tab starts focused, so its table is the one drawn until another tab is
            // clicked.
            btnTabPositon = new DrwButton(control) { Text = "持仓", Focused = true };
            InitBtnTab(btnTabPositon);
            acdnPos.AddTab(btnTabPositon);
            btnTabPositon.Click += (s, e) =>
            {
                this.RefreshPosition();
                this.RefreshTableIsHeaderSelectCol();
                this.cmptL2TbCancelList.HideTxtAutoSellPrice();
            };
            btnTabCancelList = new DrwButton(control) { Text = "挂单" };
            InitBtnTab(btnTabCancelList);
            acdnPos.AddTab(btnTabCancelList);
            btnTabCancelList.Click += (s, e) =>
            {
                this.RefreshCancelList();
                // Opening the pending-order tab also refreshes the auto-sell data with false as
                // its argument.
                CurrentInfo.Instance.RefreshAutoSell(false);
                this.RefreshTableIsHeaderSelectCol();
            };
            btnTabStopProfitLoss = new DrwButton(control) { Text = "盈损" };
            InitBtnTab(btnTabStopProfitLoss);
            acdnPos.AddTab(btnTabStopProfitLoss);
            btnTabStopProfitLoss.Click += (s, e) =>
            {
                this.RefreshStopProfitLoss();
                this.RefreshTableIsHeaderSelectCol();
                this.cmptL2TbCancelList.HideTxtAutoSellPrice();
            };
            tbCancelList = new DrwTable<Entrust>(control);
            InitTable(tbCancelList);
            tbCancelList.RowHeight = 26;
            // The pending-order list component owns the editing text boxes shown over
            // tbCancelList. It receives both the base module's Control and the host control.
            this.cmptL2TbCancelList = new CmptL2TbCancelList(this.frmGroupId, this.Control, this.control, clock, this.symbolDataService);
            this.cmptL2TbCancelList.InitTbCancelList(this.tbCancelList, this.btnTabCancelList);
            // 持仓数据
            this.tbPos = new DrwTable<Pos>(control);
            InitTable(this.tbPos);
            // Column order fixes indexes 3 and 4 as the profit amount and profit ratio, which
            // CustomCellColor colours.
            this.tbPos.Columns.Add(new DrwTable<Pos>.ColumnHeader("Volume", "数量", 100, 0));
            this.tbPos.Columns.Add(new DrwTable<Pos>.ColumnHeader("CostPrice", "成本价", 140.0f, 0));
            this.tbPos.Columns.Add(new DrwTable<Pos>.ColumnHeader("Side", "方向", 80.0f, 0));
            this.tbPos.Columns.Add(new DrwTable<Pos>.ColumnHeader("AssetBalance", "盈亏金额", 100, 0)
            {
                IsDrawCustom = true
            });
            this.tbPos.Columns.Add(new DrwTable<Pos>.ColumnHeader("AssetBalanceRatio", "盈亏比例", 80.0f, 0)
            {
                IsDrawCustom = true
            });
            this.defDataSourcePos = new List<Pos>();
            // Colours profit columns by the sign of AssetBalance: red when it parses as zero or
            // more, green (0,200,0) when it is negative or does not parse. For example "-12.30"
            // gives green and "0" gives red. Empty text keeps the default colour.
            this.tbPos.CustomCellColor = (row, col, pos) =>
            {
                Color cr = Color.Empty;
                switch (col)
                {
                    case 3:
                    case 4:
                        try
                        {
                            if (!string.IsNullOrEmpty(pos.AssetBalance))
                            {
                                if (float.TryParse(pos.AssetBalance, out float ab) && ab >= 0)
                                {
                                    cr = Color.Red;
                                }
                                else
                                {
                                    cr = Color.FromArgb(0, 200, 0);
                                }
                            }
                        }
                        catch
                        {
                        }
                        break;
                }
                return cr;
            };
            this.tbPos.DataSource = this.defDataSourcePos;
            // 止盈止损
            this.tbStopProfitLoss = new DrwTable<TakeProfitStopLoss>(control);
            InitTable(this.tbStopProfitLoss);
            this.tbStopProfitLoss.Columns.Add(new DrwTable<TakeProfitStopLoss>.ColumnHeader("ConditionType", "类型", 120, 0));
            this.tbStopProfitLoss.Columns.Add(new DrwTable<TakeProfitStopLoss>.ColumnHeader("Lots", "数量", 100, 0));
            this.tbStopProfitLoss.Columns.Add(new DrwTable<TakeProfitStopLoss>.ColumnHeader("TriggerPrice", "触发价", 140, 0));
            this.tbStopProfitLoss.Columns.Add(new DrwTable<TakeProfitStopLoss>.ColumnHeader("BuyOrSell", "方向", 80, 0));
            // Inserted at index 4 after four columns, so the operation column ends up last. The
            // draw and click handlers use that index.
            this.tbStopProfitLoss.Columns.Insert(4, new DrwTable<TakeProfitStopLoss>.ColumnHeader("", "操作", 80, 0){IsDrawCustom = true });
            this.tbStopProfitLoss.DataSource = new List<TakeProfitStopLoss>();
            // Draws the delete icon in the operation column at 6 px right and 4 px down from the
            // cell. Its width is the pending-order table's row height (26) and its height is the
            // cell height. The hover variant is chosen at paint time by testing the current mouse
            // position against that rectangle.
            this.tbStopProfitLoss.CustomDrawCell = (row, col, entrust, rctDrw, isSelected, g) =>
            {
                if (col == 4)//操作按钮
                {
                    int rowHiht = tbCancelList.RowHeight;
                    int btnLeft = (int)rctDrw.Left + 6;
                    int rowTop = (int)rctDrw.Top + 4;
                    Rectangle rctBtn = new Rectangle(btnLeft, rowTop, rowHiht, (int)rctDrw.Height);
                    Rectangle rctDestBtn = new Rectangle(0, 0, rowHiht, (int)rctDrw.Height);
                    if (rctBtn.Contains(this.control.PointToClient(Control.MousePosition)))
                    {
                        g.DrawImage(this.bmpDelIconHover, rctBtn, rctDestBtn, GraphicsUnit.Pixel);
                    }
                    else
                    {
                        g.DrawImage(this.bmpDelIcon, rctBtn, rctDestBtn, GraphicsUnit.Pixel);
                    }
                }
                return string.Empty;
            };
            this.tbStopProfitLoss.CustomCellColor = (row, col, stock) =>
            {
                Color cr = Color.Empty;
                switch (col)
                {
                    case 3:
                        cr = Color.Red;
                        break;
                    case 4:
                        cr = Color.Red;
                        break;
                }
                return cr;
            };
            // Acts only while the condition tab is focused. The hit box is a square at the cell's
            // left edge with the cell height as its side: a cell at (400,60) with height 20
            // accepts clicks inside (400,60,20,20). A hit cancels that condition by ID and
            // rebuilds the list.
            this.tbStopProfitLoss.CellMouseClick += (s, e) =>
            {
                if (this.btnTabStopProfitLoss.Focused && e.ColumnIndex == 4)//操作按钮
                {
                    RectangleF rctDrw = e.CellRectangle;
                    int rowLeft = (int)rctDrw.Left;
                    int rowTop = (int)rctDrw.Top;
                    int rowHiht = (int)rctDrw.Height;
                    Rectangle rctBtn = new Rectangle(rowLeft, rowTop, rowHiht, rowHiht);
                    if (rctBtn.Contains(e.Location) && e.Element.ID != null)
                    {
                        this.conditionService.CancleOne(e.Element.ID);
                        this.RefreshStopProfitLoss();
                    }
                }
            };
        }
        /// <summary>
        /// Clears the header-selection flag on all three tables, then sets it only on the table of
        /// the focused tab, so at most one table has it.
        /// </summary>
        private void RefreshTableIsHeaderSelectCol()
        {
            tbPos.Columns.IsHeaderSelectCol = false;
            tbCancelList.Columns.IsHeaderSelectCol = false;
            tbStopProfitLoss.Columns.IsHeaderSelectCol = false;
            if (btnTabPositon.Focused)
            {
                tbPos.Columns.IsHeaderSelectCol = true;
                return;
            }
            else if (btnTabCancelList.Focused)
            {
                tbCancelList.Columns.IsHeaderSelectCol = true;
                return;
            }
            else if (btnTabStopProfitLoss.Focused)
            {
                tbStopProfitLoss.Columns.IsHeaderSelectCol = true;
                return;
            }
        }
        /// <summary>
        /// 注册事件
        /// </summary>
        private void RegisterTradeEvent()
        {
            CurrentInfo.Instance.CancelListDataChange += CurrentInfo_CancelListDataChange;
            CurrentInfo.Instance.PostionDataChange += CurrentInfo_PostionDataChange;
            CurrentInfo.Instance.PostionPriceDataChange += CurrentInfo_PostionDataChange;
            this.conditionService.ConditionChange += ConditionService_ConditionChange;
        }

        /// <summary>
        /// 窗口关闭时注销交易板块事件并停止闪烁计时器
        /// </summary>
        public void UnRegisterTradeEvent()
        {
            CurrentInfo.Instance.CancelListDataChange -= CurrentInfo_CancelListDataChange;
            CurrentInfo.Instance.PostionDataChange -= CurrentInfo_PostionDataChange;
            CurrentInfo.Instance.PostionPriceDataChange -= CurrentInfo_PostionDataChange;
            this.conditionService.ConditionChange -= ConditionService_ConditionChange;
            this.cmptL2TbCancelList.UnRegisterTradeData();
            this.timer.Dispose();
        }

        private void CurrentInfo_CancelListDataChange(object s, EventArgs e) { this.BindCacelListToDataSource(s); }

        private void CurrentInfo_PostionDataChange(object s, EventArgs e) { this.BindPostionData(s); }

        private void ConditionService_ConditionChange(object sender, string id) { RefreshStopProfitLoss(); }
        /// <summary>
        /// 绑定L2挂单表格的数据源
        /// </summary>
        /// <param name="s"></param>
        private void BindCacelListToDataSource(object s)
        {
            try
            {
                if (s == null)
                {
                    this.StockCancelList = new List<Entrust>();
                }
                else
                {
                    var _stockCancelList = s as List<Entrust>;
                    this.StockCancelList = _stockCancelList.Where(p => p.Symbol.Equals(currentSymbol)).ToList();
                }

                this.tbCancelList.DataSource = this.StockCancelList;
                this.cmptL2TbCancelList.UpdateCancelListData(this.StockCancelList);
                this.btnTabCancelList.Text = this.StockCancelList.Count > 0 ? $"挂单({this.StockCancelList.Count})" : "挂单";
                // Both best-price buttons are recoloured after every bind, because their colour
                // depends on the pending orders of type "竞价单" now present.
                HighlightBidding(btnBid, "买", "#FF7700", "#F14343");
                HighlightBidding(btnAsk, "卖", "#3379F3", "#3FB776");
            }
            catch (Exception ex)
            {
                Logger.Singleton.Info("绑定挂单数据异常：" + ex.Message);
            }
            base.Invalidate();
        }



        /// <summary>
        /// Shared style for the three tables. Every tab table starts with header selection enabled
        /// until RefreshTableIsHeaderSelectCol narrows it to one.
        /// </summary>
        private void InitTable<T>(DrwTable<T> tb)
        {
            tb.IsResetOnDataSourceChange = false;
            tb.RowHeight = 20;
            tb.IsDrawHGrid = true;
            tb.IsDrawVGrid = true;
            tb.Columns.IsDragHeaderOrder = true;
            tb.Columns.IsHeaderSelectCol = true;
            tb.StringFormat = StringFormats.MiddleLeft;
            tb.HeaderBackColor = System.Drawing.ColorTranslator.FromHtml("#272B3D");
            tb.HeaderFont = FontCommon.TabbarFont2;
            tb.Font = FontCommon.TextFontSmall;
            tb.ForeColor = FontColorCommon.CrTableContent;
            tb.HeaderColor = System.Drawing.ColorTranslator.FromHtml("#9FA5BB");
            tb.ItemBackColor = System.Drawing.ColorTranslator.FromHtml("#272B3D");
            tb.GridColor = ColorCommon.CrTableGrid;
        }

        /// <summary>
        /// Projects conditions into display rows whose enum fields become their description
        /// strings, then orders them by the status text. RefreshStopProfitLoss later compares
        /// Status with the UnTrigger description, so both sides must use the same description text.
        /// </summary>
        private void ConvertTakeProfitStopLoss(IEnumerable<Condition> condition)
        {
            this.conditionList = condition.Select(item => new TakeProfitStopLoss
            {
                BuyOrSell = item.Direction.GetDescription(),
                ConditionType = item.ConditionType.GetDescription(),
                Status = item.Status.GetDescription(),
                ID = item.ID,
                TriggerPrice = item.TriggerPrice.Value,//条件价 -- 触发价
                Lots = item.Count,
                Symbol = item.Symbol,
            }).ToList();
            if (conditionList != null)
            {
                conditionList = conditionList.OrderBy(m => m.Status).ThenByDescending(m => m.OrderTime).ToList();
            }
        }
        #region TableTab
        private void InitBtnTab(DrwButton tab)
        {
            tab.TextFormat = StringFormats.BottomCenter;
            tab.ForeColor = FontColorCommon.TabbarColor;
            tab.MouseEnteredFrColor = FontColorCommon.SelectedTabbarColor;
            tab.BackColor = ColorCommon.CrTableHeaderBack;
            tab.FocusedBgColor = tab.MouseEnteredBgColor = ColorCommon.CrTableHeaderBack;
            tab.Font = tab.MouseEnteredFont = FontCommon.TabbarFont2;
            tab.FocusedFont = FontCommon.TabbarFont2;
            tab.FocusedFrColor = FontColorCommon.SelectedTabbarColor;
            tab.CustomFocusedBg = CustomTabFocusedBg;
        }

        /// <summary>
        /// Fills a focused tab with the same colour as its normal background, so the selected tab
        /// differs from the others only by its text colour.
        /// </summary>
        private void CustomTabFocusedBg(DrwButton btn, Graphics g, Rectangle rect, Color color)
        {
            using (SolidBrush brush = new SolidBrush(ColorCommon.CrTableHeaderBack))
            {
                g.FillRectangle(brush, rect);
            }
        }

        #endregion
        /// <summary>
        /// 搜索L2行情
        /// </summary>
        /// <returns></returns>
        public bool Search()
        {
            bool isSuccess = false;//股票代码是否匹配成功
            if (!String.IsNullOrEmpty(currentSymbol) && Regex.IsMatch(currentSymbol.ToUpper(), @"^\d{5}\.HK?$"))
            {
                currentSymbol = currentSymbol.ToUpper();
                try
                {
                    //1：静态信息
                    if (!market.basicDataCachDic.ContainsKey(currentSymbol))
                    {
                        market.GetMsg(GetStockBasic, MarketType.HK, currentSymbol, MsgType.BasicData);
                    }
                    else
                    {
                        GetStockBasic(null, null);
                    }
                    //2：L2
                    sfMarketServerIo.GetMarket(GetL2, currentSymbol, SfMarketRequestType.pullMarketL2);
                    market.GetMsg(GetBroker, MarketType.HK, currentSymbol, MsgType.Broker);
                    //3：TOS 成交 是否是主动 买
                    tosSubscribeResult = market.SubscribeMsg(ReceiveTos, MarketType.HK, currentSymbol, MsgType.TOS, tosSubscribeResult);
                    //盘后成交
                    tosAfSubscribeResult = market.SubscribeMsg(ReceiveTos, MarketType.HK, currentSymbol, MsgType.TOSBatchAf, tosAfSubscribeResult);
                    //盘前成交
                    tosBfSubscribeResult = market.SubscribeMsg(ReceiveTos, MarketType.HK, currentSymbol, MsgType.TOSBatchBf, tosBfSubscribeResult);
                    //l2
                    sfSubscribe = sfMarketServerIo.SubscribeMarket(ReceiveL2, currentSymbol, SfMarketRequestType.subMarketL2);

                    //5:BrokerL2
                    brokerSubscribeResult = market.SubscribeMsg(GetBroker, MarketType.HK, currentSymbol, MsgType.Broker, brokerSubscribeResult);
                }
                catch (Exception ex)
                {
                    Logger.Singleton.Info("查询股票L2行情异常：" + ex);
                }
                // The local refreshes run after the requests, whether or not they succeeded. The
                // final bind uses the cached pending orders, so the highlights match the new
                // symbol before the next change event arrives.
                RefreshPosition();
                this.RefreshCancelList();
                this.RefreshStopProfitLoss();
                this.BindCacelListToDataSource(CurrentInfo.Instance.CancelList);
                isSuccess = true;
            }
            return isSuccess;
        }
        /// <summary>
        /// 获取股票基础数据
        /// </summary>
        private void GetStockBasic(object arg1, object arg2)
        {
            // The callback arguments are ignored. The method reads the cache for currentSymbol and
            // does nothing if the entry is still missing. Lot size and spread level drive the step
            // logic of the entry boxes.
            market.basicDataCachDic.TryGetValue(currentSymbol, out var d_HKStockInfo);
            if (d_HKStockInfo != null)
            {
                this.cmptL2TextBox.lotSize = d_HKStockInfo.LotSize;
                this.cmptL2TextBox.spreadLevel = d_HKStockInfo.SpreadLevel;
                this.cmptL2TextBox.currentSymbol = currentSymbol;
                // The preset quantity from apiShowL2 is applied only once, so later basic-data
                // callbacks do not overwrite what the user typed.
                if (this.apiShowL2 != null && this.apiShowL2.haveFinishSetQty == false)
                {
                    this.cmptL2TextBox.TxtOrderVolume.Text = this.apiShowL2.qty;
                    this.apiShowL2.haveFinishSetQty = true;
                }
                this.cmptL2TextBox.Invalidate();
                this.cmptL2AutoSellTextBox.spreadLevel = d_HKStockInfo.SpreadLevel;
                this.cmptL2AutoSellTextBox.Invalidate();
            }


        }
        /// <summary>
        /// 1:L2行情
        /// </summary>
        /// <param name="obj"></param>
        private void GetL2(object obj, object obj2)
        {
            // The pulled snapshot and pushed updates share one handler, so both apply the same
            // rules.
            ReceiveL2(obj, obj2);
        }
        /// <summary>
        /// 接收L2推送
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="param1"></param>
        private void ReceiveL2(object obj, object param1)
        {
            if (param1 != null && !param1.ToString().Equals(currentSymbol))
            {
                return;
            }
            List<L2> ret = obj as List<L2>;
            if (ret == null)
                return;
            if (ret.Count > 0)
            {
                if (ret[0].AskPrice != null && float.TryParse(ret[0].AskPrice, out float f) && f >= 0)
                {
                    // Levels past the pushed count are cleared: with 5 pushed rows, levels 1 to 5
                    // take the new values and levels 6 to 20 become empty strings.
                    this.btnAsk.Text = ret[0].AskPrice;
                    //1.L2
                    this.L2DataSource.ForEach(p =>
                    {
                        int idx = p.Level - 1;
                        if (idx < ret.Count)
                        {
                            p.AskPrice = ret[idx].AskPrice;
                            p.AskSize = ret[idx].AskSize;
                            p.AskBroker = ret[idx].AskBroker;
                        }
                        else
                        {
                            p.AskSize = p.AskPrice = p.AskBroker = string.Empty;
                        }
                    });
                }
                if (ret[0].BidPrice != null && float.TryParse(ret[0].BidPrice, out float b) && b >= 0)
                {
                    this.btnBid.Text = ret[0].BidPrice;
                    this.L2DataSource.ForEach(p =>
                    {
                        int idx = p.Level - 1;
                        if (idx < ret.Count)
                        {
                            p.BidPrice = ret[idx].BidPrice;
                            p.BidSize = ret[idx].BidSize;
                            p.BidBroker = ret[idx].BidBroker;
                        }
                        else
                        {
                            p.BidSize = p.BidPrice = p.BidBroker = string.Empty;
                        }
                    });
                }
            }
            else
            {
                // Blanks every field of all 20 rows. The button texts are set in each pass, which
                // ends with both empty.
                L2DataSource.ForEach(p =>
                {
                    btnAsk.Text = btnBid.Text = p.AskPrice = p.AskSize = p.AskBroker = p.BidPrice = p.BidSize = p.BidBroker = string.Empty;
                });
            }
            // The depth table is told to refresh after every applied update, including the cleared
            // case.
            cmptL2v2Hs.ResetAll();
        }
        /// <summary>
        /// 取经纪信息
        /// </summary>
        /// <param name="arg1"></param>
        /// <param name="arg2"></param>
        private void GetBroker(object arg1, object arg2)
        {
            // A bool false in the first argument makes the method request broker data again at
            // once, so retries go on for as long as the service keeps answering false. Any other
            // answer passes the second argument to the broker section.
            if (arg1 is bool && !(bool)arg1)
            {
                market.GetMsg(GetBroker, MarketType.HK, currentSymbol, MsgType.Broker);
                return;
            }
            cmptL2Broker.BrokerDataObj = arg2;
        }

        /// <summary>
        /// 接收成交信息
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="obj2"></param>
        private void ReceiveTos(object obj, object obj2)
        {
            // Trades are ignored while the position table has no rows.
            if (tbPos.DataSource.Count() == 0)
                return;
            List<Tos> list = (List<Tos>)obj;
            foreach (var item in list)
            {
                if (decimal.TryParse(item.Price, out var price))
                {
                    // Only the first position row is updated, and only when it belongs to
                    // currentSymbol. Profit is (trade price - cost) x volume to two decimals: cost
                    // 10.00, volume 200 and a trade at 10.25 give "50.00".
                    Pos pos = tbPos.DataSource.ElementAt(0);
                    if (!String.IsNullOrEmpty(currentSymbol) && currentSymbol.Equals(pos.Symbol))
                        pos.AssetBalance = ((price - pos.CostPrice) * pos.Volume).ToString("F2");
                    // A buy-side trade requests a flash on the ask button, and a sell-side trade
                    // on the bid button. TimerFunc performs the flash.
                    if (item.Side == Side.Buy)
                    {
                        IsNeedFocusBtnAsk = true;
                    }
                    else if (item.Side == Side.Sell)
                    {
                        IsNeedFocusBtnBid = true;
                    }
                }
            }
        }
        /// <summary>
        /// 更新客户矩形的高度
        /// </summary>
        private void updateClientHeight()
        {
            if (L2IsShrink)
            {
                this.acdnPos.Height = acdnPos.TitleHeight + 50 + 26;
                this.cmptL2TbCancelList.cancelListHeight = acdnPos.Height;
                Invalidate();
            }

        }
        /// <summary>
        /// 高亮提示两头买卖竞价
        /// </summary>
        /// <param name="button"></param>
        /// <param name="dirction">竞价单方向</param>
        /// <param name="htmlcolor"></param>
        private void HighlightBidding(DrwButton button, string dirction, string htmlcolor, string fontColor)
        {
            var entrust = this.StockCancelList.FirstOrDefault(m => m.EntrustType == "竞价单" && m.BuyOrSell == dirction);
            if (entrust != null)
            {
                button.BackColor = System.Drawing.ColorTranslator.FromHtml(htmlcolor);
            }
            else
            {
                button.BackColor = System.Drawing.ColorTranslator.FromHtml("#272B3D");
            }
        }

        /// <summary>
        /// Buy orders are checked first, so a price with both a buy and a sell order (neither of
        /// type "竞价单") gets the buy brush.
        /// </summary>
        private void L2Highlight(Graphics g, Rectangle rctDrw, decimal price)
        {

            if (this.StockCancelList.Exists(m => m.EntrustPrice == price && m.BuyOrSell == "买" && !m.EntrustType.Equals("竞价单")))
            {
                g.FillRectangle(this.cmptL2v2Hs.buyBrush, rctDrw);
            }
            else if (this.StockCancelList.Exists(m => m.EntrustPrice == price && m.BuyOrSell == "卖" && !m.EntrustType.Equals("竞价单")))
            {
                g.FillRectangle(this.cmptL2v2Hs.sellBrush, rctDrw);
            }
        }
        /// <summary>
        /// 是不超出改单、撤单时间
        /// </summary>
        /// <param name="EntrustTime"></param>
        /// <returns></returns>
        private bool IsOverMakeMatch(string EntrustTime)
        {
            if (DateTime.Parse(EntrustTime).TimeOfDay < new TimeSpan(12, 0, 0))
            {
                return clock.IsEarlyMakeMatch();
            }
            else
            {
                return clock.IsEveningMakeMatch();
            }
        }
        /// <summary>
        /// 定时器执行业务
        /// </summary>
        /// <param name="obj"></param>
        private void TimerFunc(Object obj)
        {
            if (btnBid != null)
            {
                if (this.IsNeedFocusBtnBid && !btnBid.Focused)
                {
                    btnBid.Focused = true;
                    this.IsNeedFocusBtnBid = false;
                }
                else
                {
                    btnBid.Focused = false;
                }
            }

            if (btnAsk != null)
            {
                if (this.IsNeedFocusBtnAsk && !btnAsk.Focused)
                {
                    btnAsk.Focused = true;
                    this.IsNeedFocusBtnAsk = false;
                }
                else
                {
                    btnAsk.Focused = false;
                }
            }


        }
        /// <summary>
        /// 更新L2的持仓
        /// </summary>
        public void RefreshPosition()
        {
            try
            {
                if (!vTradeLogin.HKStockPermission)
                {
                    return;
                }
                if (!String.IsNullOrEmpty(vTradeLogin.Password))
                {
                    CurrentInfo.Instance.RefreshPosition();
                }
            }
            catch (Exception ex)
            {
                Logger.Singleton.Info("L2绑定持仓数据异常" + ex.Message);
            }
        }
        /// <summary>
        /// 更新L2的挂单
        /// </summary>
        public void RefreshCancelList()
        {
            if (!vTradeLogin.HKStockPermission)
            {
                return;
            }
            if (!String.IsNullOrEmpty(vTradeLogin.Password))
            {
                CurrentInfo.Instance.RefreshCancelList();
            }
        }
        /// <summary>
        /// 绑定L2的持仓
        /// </summary>
        /// <param name="s"></param>
        private void BindPostionData(object s)
        {
            try
            {
                var postion = s as List<Position>;
                var data = postion.Where(p => p.Symbol.Equals(currentSymbol)).Select(p => new Pos()
                {
                    Symbol = p.Symbol,
                    CostPrice = p.CostPrice,
                    Volume = p.Volume,
                    Side = "买入",
                    AssetBalance = p.AssetBalance.ToString(),
                    AssetBalanceRatio = p.AssetBalanceRatio
                }).ToArray();
                if (data.Length == 0)
                {
                    if (this.defDataSourcePos == null)
                    {
                        this.defDataSourcePos = new List<Pos>();
                    }
                    this.tbPos.DataSource = this.defDataSourcePos;
                    btnTabPositon.Text = "持仓";
                }
                else
                {
                    btnTabPositon.Text = $"持仓({data.Length})";
                    this.tbPos.DataSource = data;
                }
            }
            catch (Exception ex)
            {
                Logger.Singleton.Info("L2绑定持仓数据异常" + ex.Message);
            }
        }
        /// <summary>
        /// 绑定L2的盈损数据
        /// </summary>
        private void RefreshStopProfitLoss()
        {
            // Only stock-market conditions are converted. The rows kept are those for
            // currentSymbol whose status text equals the UnTrigger description.
            ConvertTakeProfitStopLoss(this.conditionService.AllCondition.Where(m => m.MarketType == ConditionMarketType.STOCK));
            var result = this.conditionList.Where(a => a.Symbol.Equals(currentSymbol) && a.Status.Equals(GALMEZA.Service.Trade.Abstract.ConditionStatus.UnTrigger.GetDescription()));
            // The table receives the deferred query built just now over that list, not a copied
            // list, and Count() runs the filter each time it is called.
            if (result.Count() > 0)
            {
                this.btnTabStopProfitLoss.Text = $"盈损({result.Count()})";
                this.tbStopProfitLoss.DataSource = result;
            }
            else
            {
                this.btnTabStopProfitLoss.Text = "盈损";
                this.tbStopProfitLoss.DataSource = new List<TakeProfitStopLoss>();
            }
            Invalidate();
        }

        /// <summary>
        /// Callback for cancel requests. Their responses land here and are not processed; the
        /// pending-order list updates through RefreshCancelList and its change event instead.
        /// </summary>
        private void UnOrderResoult(object obj, object obj2)
        { }

        /// <summary>
        /// Lays out one column from the top: best-price buttons 58 px below the top, then the depth
        /// table, broker section, shrink header and tab tables. With a width of 300, btnWidth =
        /// (298 / 2) - 2 = 147, the bid button sits at x 3 and the ask button at x 150, each
        /// 146x20, and the depth area is 294 wide and 444 high.
        /// </summary>
        public override void Draw(Graphics g, Rectangle rect)
        {
            int top = rect.Top;
            #region 最优价
            int s = 2;
            int left = 1;
            left += s;
            top += 58;
            int btnWidth = (int)((rect.Width - 2) / 2) - s;
            btnBid.Draw(g, new Rectangle(left, top, btnWidth - 1, 20));
            btnAsk.Draw(g, new Rectangle(left + btnWidth, top, btnWidth - 1, 20));
            #endregion
            #region L2 交易面板
            top += 20;
            Rectangle rctTmp = new Rectangle(left, top, btnWidth * 2, 2 * 222);
            cmptL2v2Hs.Draw(g, rctTmp);

            // The default-focus box is drawn at a 1x1 rectangle in the corner, so it can hold
            // focus without taking visible space.
            this.cmptL2TbCancelList.focusDefTextBox.Draw(new Rectangle(2, 1, 1, 1));
            // Both overlays are semi-transparent 66x60 panels over the lower corners of the depth
            // area: the main entry on the left and auto-sell on the right. Their text boxes are
            // made visible only here, so hidden overlays also hide their real input controls.
            if (CheckShowOrderFrm())
            {
                // Reaching this point also marks the overlay as shown once, which
                // CheckShowOrderFrm requires on later paints.
                isFistShowOrderFrm = true;
                //画L2价格Text
                Rectangle rctOrder = new Rectangle(cmptL2v2Hs.ClientRectangle.Left + 1, cmptL2v2Hs.ClientRectangle.Bottom - 61, 66, 60);
                using (SolidBrush brush = new SolidBrush(Color.FromArgb(200, 75, 85, 104)))
                {
                    g.FillRectangle(brush, rctOrder);
                }
                cmptL2TextBox.Draw(g, rctOrder);
                cmptL2TextBox.txtOrderPrice.Visible = true;
                cmptL2TextBox.txtOrderVolume.Visible = true;

                if (this.IsShowAutoSell)
                {
                    rctAutoSellOrder = new Rectangle(cmptL2v2Hs.ClientRectangle.Right - 67, cmptL2v2Hs.ClientRectangle.Bottom - 61, 66, 60);
                    using (SolidBrush brush = new SolidBrush(Color.FromArgb(200, 75, 85, 104)))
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


            // Stored for the mouse-wheel hit test after the overlays are placed.
            this.cmptL2v2Rect = rctTmp;
            #endregion
            #region 中间信息 判斷是否顯示
            // The broker section starts 2 px below the depth area and is offered 200 px, but the
            // layout advances by the height the broker section reports, and that height is also
            // given to the pending-order list.
            top += rctTmp.Height;
            top += 2;
            rctTmp.Y = top; rctTmp.Height = 200;
            cmptL2Broker.Draw(g, rctTmp);
            top += cmptL2Broker.Height ;
            this.cmptL2TbCancelList.brokerHeight = cmptL2Broker.Height;
            #endregion;
            #region 持仓与挂单
            top += 2;
            rctTmp.Y = top;
            rctTmp.Width = 2 * btnWidth;
            // The tab area's own Height replaces the rectangle height before the shrink arrow is
            // drawn, so the arrow tracks the collapsed or expanded header.
            acdnPos.Draw(g, rctTmp);
            rctTmp.Height = acdnPos.Height;


            this.DrawShrink(g, rctTmp);
            top += 27;
            rctTmp.Y = top;
            // Tables are drawn only in the expanded state, each inside the tab page 1 px below its
            // top. TableDraw skips every table whose tab is not focused.
            if (L2IsShrink)
            {
                Rectangle rct = new Rectangle(acdnPos.PageArea.Left, acdnPos.PageArea.Top + 1, acdnPos.PageArea.Width, acdnPos.PageArea.Height);
                TableDraw(btnTabPositon, tbPos, g, rct);
                TableDraw(btnTabCancelList, tbCancelList, g, rct);
                TableDraw(btnTabStopProfitLoss, tbStopProfitLoss, g, rct);
            }
            #endregion
        }
        /// <summary>
        /// 检测工具窗口是否显示
        /// </summary>
        /// <returns></returns>
        private bool CheckShowOrderFrm()
        {
            if (!isShowOrderFrm)
            {
                return false;
            }

            if (!isFistShowOrderFrm)
            {
                return false;
            }

            if (isOrder)
            {
                return true;
            }

            if (!global::UI.Style.Common.CfgWholeSet.Current.Trade.SetAutoHideOrderPanel && !isOrder)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Covers a 100 px header strip starting 60 px left of the area's right edge, then draws a
        /// 12x9 triangle 21 px from the right edge. It points up while L2IsShrink is true and down
        /// otherwise. Smoothing is reset to Default afterwards, not to whatever mode the caller
        /// had.
        /// </summary>
        private void DrawShrink(Graphics g, Rectangle rctTmp)
        {
            Rectangle shrinkRect = new Rectangle(rctTmp.Right - 60, rctTmp.Top, 100, 20);
            using (SolidBrush backBrush = new SolidBrush(ColorCommon.CrTableHeaderBack))
            {
                g.FillRectangle(backBrush, shrinkRect);
            }
            shrinkRect = new Rectangle(rctTmp.Right - 21, rctTmp.Top + 5, 12, 9);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            using (SolidBrush brush = new SolidBrush(Color.FromArgb(216, 216, 216)))
            {
                if (L2IsShrink)
                {
                    g.FillPolygon(brush, new Point[]{
                        new Point(shrinkRect.Left+shrinkRect.Width/2,shrinkRect.Top),
                        new Point(shrinkRect.Left,shrinkRect.Bottom),
                        new Point(shrinkRect.Right,shrinkRect.Bottom) },
                        FillMode.Winding);
                }
                else
                {
                    g.FillPolygon(brush, new Point[]{
                        new Point(shrinkRect.Left,shrinkRect.Top),
                        new Point(shrinkRect.Right,shrinkRect.Top),
                        new Point(shrinkRect.Left+shrinkRect.Width/2,shrinkRect.Bottom) },
                        FillMode.Winding);
                }
            }
            g.SmoothingMode = SmoothingMode.Default;
        }

        /// <summary>
        /// Draws a table only when its tab is focused and it has a data source. The height becomes
        /// row count times the page height passed in, so three rows in a 76 px page give 228 px.
        /// </summary>
        private void TableDraw<T>(DrwButton btn, DrwTable<T> tab, Graphics g, Rectangle rect)
        {
            if (btn.Focused && tab.DataSource != null)
            {
                rect.Height = tab.DataSource.Count() * rect.Height;
                tab.Draw(g, rect);
            }
        }
        /// <summary>
        /// A key combination registered for this panel runs its action with this instance. The key
        /// is marked handled even when the registered action is null, so it does not reach the
        /// focused text box.
        /// </summary>
        private void Control_KeyDown(object sender, KeyEventArgs e)
        {
            Action<Object> act;
            if (ShortCuts.TryGetAction(this, e.KeyData, out act))
            {
                if (act != null)
                {
                    act(this);
                }
                e.Handled = true;
            }
        }
        /// <summary>
        /// 设置授保证控件获得焦点
        /// </summary>
        public void ReSetCmptL2TextBoxControl_Focus(Point mouseNowPosition)
        {
            // With auto-sell on, focus stays where it is when the click lands in the visible
            // auto-sell overlay or in the cancel list's auto-sell price column. Every other click,
            // and any click with auto-sell off, moves focus to the main volume box.
            try
            {
                if (this.isShowAutoSell)
                {
                    if (rctAutoSellOrder.Contains(mouseNowPosition) && this.cmptL2AutoSellTextBox.txtOrderVolume.Visible)
                    {
                        return;
                    }
                    else if ((this.tbCancelList.DataSource != null))
                    {
                        var cancelListCount = this.tbCancelList.DataSource.Count();
                        if (cancelListCount > 0)
                        {
                            // The column area is 1 px left and 2 px above the recorded editor
                            // start, with height 26 per pending order plus 2, so three orders give
                            // 80 px.
                            Rectangle rctAutoSellPriceTxtSell = new Rectangle((int)this.cmptL2TbCancelList.autoSellTextBoxstartX- 1, (int)this.cmptL2TbCancelList.autoSellTextBoxstartY - 2, (int)this.cmptL2TbCancelList.autoSellTextBoxstartWidth, (26 * cancelListCount)+2);
                            if (rctAutoSellPriceTxtSell.Contains(mouseNowPosition))
                            {
                                return;
                            }
                        }
                    }
                }
                this.cmptL2TextBox.txtOrderVolume.Focus();
            }
            catch (Exception ex)
            {
                Logger.Singleton.Info($"重新设置L2价格调整区域{ex}");
            }
        }
        #region 交易快捷指令
        [ShortCutObject("L2下单板 开/关", Keys.Escape, "L2下单板 开/关", "交易快捷键", false, typeof(FrmStock.FrmL2))]
        private void CmdEscape()
        {
            // Escape toggles the overlay. The first use also marks it as opened and turns ordering
            // on, which may open the login dialog.
            isShowOrderFrm = !isShowOrderFrm;
            if (this.isFistShowOrderFrm == false)
            {
                this.isFistShowOrderFrm = true;
                this.IsOrder = true;
            }
            Invalidate();
        }

        /// <summary>
        /// Sends a cancel request for every pending order of the current symbol. The CurrentInfo
        /// page size is raised to the order count when it exceeds 10, so 14 orders set 14 and 4
        /// orders set 10. A pending-order reload is requested after each cancel.
        /// </summary>
        [ShortCutObject("L2全部撤单", (Keys.Control | Keys.Z), "L2全部撤单", "交易快捷键", false, typeof(FrmStock.FrmL2))]
        private void CmdCancelWhole()
        {
            try
            {
                if (vTradeLogin.HKStockPermission)
                {
                    if (StockCancelList == null || StockCancelList.Count == 0)
                        return;
                    if (StockCancelList != null)
                    {
                        CurrentInfo.Instance.PageSize = StockCancelList.Count() > 10 ? StockCancelList.Count() : 10;
                        foreach (Entrust entrust in StockCancelList)
                        {
                            hsTradePB.GetMsg(UnOrderResoult, MarketType.HK, MsgType.UnOrder, false
                                , entrust.EntrustId, entrust.EntrustPrice, entrust.EntrustVolume, currentSymbol);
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
        /// Cancels each pending order whose price equals the value in the main price box. If the
        /// box does not hold a decimal, nothing is cancelled.
        /// </summary>
        [ShortCutObject("L2选中撤单", (Keys.Control | Keys.F), "L2快速撤单", "交易快捷键", false, typeof(FrmStock.FrmL2))]
        private void CmdQuickCance()
        {
            try
            {
                if (vTradeLogin.HKStockPermission)
                {
                    if (StockCancelList == null || StockCancelList.Count == 0)
                        return;
                    if (StockCancelList != null)
                    {
                        foreach (Entrust entrust in StockCancelList)
                        {
                            if (decimal.TryParse(this.cmptL2TextBox.TxtOrderPrice.Text, out decimal price) && entrust.EntrustPrice == price)
                            {
                                //撤单
                                hsTradePB.GetMsg(UnOrderResoult, MarketType.HK, MsgType.UnOrder, false
                                      , entrust.EntrustId, entrust.EntrustPrice, entrust.EntrustVolume, currentSymbol);
                                RefreshCancelList();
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

        /// <summary>
        /// The order shortcuts differ only in side and order type. Each passes them to
        /// ExcuteShortcutTrade and logs any exception instead of letting it reach the key handler.
        /// This one and the change-order commands are registered for any Form, the others for
        /// FrmL2.
        /// </summary>
        [ShortCutObject("L2限价多开", (Keys.Control | Keys.B), "L2快速多开", "交易快捷键", false, typeof(System.Windows.Forms.Form))]
        private void CmdQuickBuy()
        {
            try
            {
                ExcuteShortcutTrade(EntrustSide.buy, OrderType.Limited);
            }
            catch (Exception ex)
            {
                GALMEZA.Common.Logs.Logger.Singleton.Info("股票快键键买异常" + ex.Message);
            }
        }
        [ShortCutObject("L2限价多平", (Keys.Control | Keys.S), "L2快速多平", "交易快捷键", false, typeof(FrmStock.FrmL2))]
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

        /// <summary>
        /// Shortcuts registered with Keys.None have no default key in their attribute.
        /// </summary>
        [ShortCutObject("L2竞价多开", (Keys.None), "L2快速竞价多开", "交易快捷键", false, typeof(FrmStock.FrmL2))]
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
        [ShortCutObject("L2竞价多平", (Keys.None), "L2快速竞价多平", "交易快捷键", false, typeof(FrmStock.FrmL2))]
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
        [ShortCutObject("L2竞价限价多开", (Keys.None), "L2快速竞价限价多开", "交易快捷键", false, typeof(FrmStock.FrmL2))]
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
        [ShortCutObject("L2竞价限价多平", (Keys.None), "L2快速竞价限价多平", "交易快捷键", false, typeof(FrmStock.FrmL2))]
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
        // 空开  --限价 
        [ShortCutObject("L2限价空开", (Keys.None), "L2快速空开", "交易快捷键", false, typeof(FrmStock.FrmL2))]
        private void PutCmdQuickBuy()
        {
            try
            {
                ExcuteShortcutTrade(EntrustSide.putBuy, OrderType.Limited);
            }
            catch (Exception ex)
            {
                GALMEZA.Common.Logs.Logger.Singleton.Info("股票快键键买异常" + ex.Message);
            }
        }
        // 空平  -- 限价
        [ShortCutObject("L2限价空平", (Keys.None), "L2快速空平", "交易快捷键", false, typeof(FrmStock.FrmL2))]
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


        [ShortCutObject("L2竞价限价空开", (Keys.None), "L2快速竞价限价空开", "交易快捷键", false, typeof(FrmStock.FrmL2))]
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
        [ShortCutObject("L2竞价限价空平", (Keys.None), "L2快速竞价限价空平", "交易快捷键", false, typeof(FrmStock.FrmL2))]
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

        /// <summary>
        /// Commits the price, volume and auto-sell edits waiting in the pending-order list, in that
        /// order, then puts focus back on the default box.
        /// </summary>
        [ShortCutObject("提交改单、自动卖出", (Keys.None), "快速提交改单", "交易快捷键", false, typeof(System.Windows.Forms.Form))]
        private void CommitChangeOrder()
        {
            try
            {
                this.cmptL2TbCancelList.cmptChangeOrderTextBox.CommitSelectEntrust();
                this.cmptL2TbCancelList.cmptChangeOrderVolTextBox.CommitSelectEntrust();
                this.cmptL2TbCancelList.cmptAutoSellPriceTextBox.CommitSelectEntrust();
                this.cmptL2TbCancelList.focusDefTextBox.Focus();
            }
            catch (Exception ex)
            {
                GALMEZA.Common.Logs.Logger.Singleton.Info("股票快键键买异常" + ex.Message);
            }
        }

        /// <summary>
        /// Discards the same three waiting edits. Focus is not moved.
        /// </summary>
        [ShortCutObject("撤销改单、自动卖出", (Keys.None), "快速撤销改单", "交易快捷键", false, typeof(System.Windows.Forms.Form))]
        private void CancelChangeOrder()
        {
            try
            {
                this.cmptL2TbCancelList.cmptChangeOrderTextBox.CancelWaitCommit();
                this.cmptL2TbCancelList.cmptChangeOrderVolTextBox.CancelWaitCommit();
                this.cmptL2TbCancelList.cmptAutoSellPriceTextBox.CancelWaitCommit();
            }
            catch (Exception ex)
            {
                GALMEZA.Common.Logs.Logger.Singleton.Info("股票快键键买异常" + ex.Message);
            }
        }
        /// <summary>
        /// Places one order from the overlay after passing gates in order: overlay switched on, HK
        /// stock permission, trading not stopped, a symbol set, ordering active, a decimal price
        /// and a non-zero volume. A failing permission check shows an error, and the stop flag
        /// records a stop-order error. The other gates return silently.
        /// </summary>
        private void ExcuteShortcutTrade(EntrustSide entrustSide, OrderType orderType)
        {
            if (!isShowOrderFrm)
            {
                return;
            }
            // The side is sent as its numeric value in text form, and the auto-sell branch checks
            // that text against "1".
            var str = ((int)entrustSide).ToString();
            if (vTradeLogin.HKStockPermission)
            {
                if (hsTradePB.isStopOrder)
                {
                    TradeErrorSerice.AddStopOrderErrorMsg(TradeType.Stock, currentSymbol, str);
                    return;
                }
                if (!String.IsNullOrEmpty(currentSymbol))
                {
                    if (IsOrder)
                    {
                        Logger.Singleton.Info(this.cmptL2TextBox.TxtOrderPrice.Text);
                        // The volume text may carry a K suffix or an exponent. ChangeDataToD turns
                        // it into whole shares, for example "2k" into 2000.
                        int lot = ChangeDataToD(this.cmptL2TextBox.TxtOrderVolume.Text);
                        if (Decimal.TryParse(this.cmptL2TextBox.TxtOrderPrice.Text, out decimal price) && lot != 0)
                        {
                            // Orders outside the allowed time for the order type are not sent and
                            // produce a time error instead.
                            if (GALMEZA.Common.CheckTime.CheckTradeTimeByOrderType(orderType))
                            {
                                // When the auto-sell panel is on for this side, a new GUID links
                                // the buy order to an auto-sell entry. The entry is registered
                                // first with the sell price and the buy lot, then the order is
                                // sent with the same GUID. A missing sell price or an auto-sell
                                // volume below 1 sends a plain order.
                                if (this.isShowAutoSell && str.Equals("1"))
                                {
                                    var guid = Guid.NewGuid().ToString();
                                    decimal.TryParse(cmptL2AutoSellTextBox.TxtOrderPrice.Text, out decimal txtSellPrice);
                                    int.TryParse(cmptL2AutoSellTextBox.TxtOrderVolume.Text, out int autoVol);
                                    if (autoVol >= 1 && txtSellPrice > 0)
                                    {
                                        this.cmptL2TbCancelList.cmptAutoSellPriceTextBox.l2AutoSellCacheService.mapL2AutoSell.AddAutoSellFistWaitCommitDic(guid, this.currentSymbol, txtSellPrice, lot);
                                        this.hsTradePB.GetMsg(this.cmptL2TextBox.OrderSoundFeedback, MarketType.HK, MsgType.Order, false, this.currentSymbol, price, lot, str, orderType, guid);
                                    }
                                    else
                                    {
                                        this.hsTradePB.GetMsg(this.cmptL2TextBox.OrderSoundFeedback, MarketType.HK, MsgType.Order, false, this.currentSymbol, price, lot, str, orderType);
                                    }
                                }
                                else
                                {
                                    this.hsTradePB.GetMsg(this.cmptL2TextBox.OrderSoundFeedback, MarketType.HK, MsgType.Order, false, this.currentSymbol, price, lot, str, orderType);
                                }
                            }
                            else
                            {
                                TradeErrorSerice.AddNoRightTradeTimeErrorMsg(orderType, currentSymbol, str);
                            }
                            // Any attempt that got past the price and volume checks ends ordering,
                            // even one rejected for time, so the next shortcut needs the overlay
                            // reopened. With permission present the setter stores false.
                            IsOrder = false;
                        }
                    }
                }
            }
            else
            {
                TradeErrorSerice.ShowPermissionError(TradeType.Stock, currentSymbol, str);
            }

        }
        /// <summary>
        /// 将字符转换为数字
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        private int ChangeDataToD(string strData)
        {
            decimal dataNum = 0.0M;
            if (strData.EndsWith("K") || strData.EndsWith("k"))
            {
                // The suffix is dropped before parsing. If the rest does not parse, the result
                // stays 0 and the order is refused as a zero lot.
                strData = strData.Substring(0, strData.Length - 1);
                if (decimal.TryParse(strData, out decimal dtataValue))
                {
                    dataNum = 1000 * dtataValue;
                }
            }
            else if (strData.Contains("E"))
            {
                dataNum = Convert.ToDecimal(decimal.Parse(strData.ToString(), System.Globalization.NumberStyles.Float));
            }
            else
            {
                // This branch reads the main volume box, not strData; the one caller passes that
                // same text. A lower-case exponent such as "1e3" fails this parse and gives 0.
                decimal.TryParse(this.cmptL2TextBox.TxtOrderVolume.Text, out dataNum);
            }
            // Convert.ToInt32 rounds halves to even, so "2.5" gives 2 and "3.5" gives 4, and
            // values outside the int range throw OverflowException.
            return Convert.ToInt32(dataNum);
        }
        #endregion
    }




}
