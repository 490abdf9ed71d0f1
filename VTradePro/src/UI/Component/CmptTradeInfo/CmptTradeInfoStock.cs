/*
 * Runs a tabbed trading panel for stock accounts. It draws positions, open orders, today's orders
 * and fills, history fills, take-profit/stop-loss conditions and condition orders into one
 * control. Each table starts bound to a shared CurrentInfo list and is rebound when the matching
 * change event fires; position and open-order updates are marshalled onto the UI thread. Tab
 * clicks go through SetFocusedTable, and Draw paints only the focused tab, so the buttons' Focused
 * flags and FocuesdDrawButton decide what shows and which click handlers act. The open-orders tab
 * hosts price, volume and auto-sell editors and a buy/sell filter list. Cancels go out through
 * TradeMsg and condition cancels through the condition service.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Collections;
using GALMEZA.UI.Core.Controls;
using System.Windows.Forms;
using System.Linq;
using GALMEZA.Service;
using GALMEZA.Service.VTrade;
using GALMEZA.UI.Core;
using GALMEZA.Service.Model;
using System.Threading.Tasks;
using GALMEZA.UI.Core.Forms;
using VTradePro.FrmCommon;
using GALMEZA.Common;
using GALMEZA.Common.Extends;
using VTradePro.FrmStock;
using GALMEZA.Service.Market;
using GALMEZA.Service.Trade.Abstract;
using VTradePro.App_Code.UI.Component.OrderTextBox;
using UI.Style.Common;
using GALMEZA.Service.Storage.Model;
using static GALMEZA.Control.Bar.BarFactory;
using GALMEZA.Control.Mask;
using GALMEZA.UI.ViewModel;
using GALMEZA.Common.Logs;
using GALMEZA.UI.Core.Resources;
using Google.Protobuf;
using GALMEZA.Service.UserInfo;
using GALMEZA.Service.TradeModel.Hs.Oms;
using System.Linq.Expressions;
using VTradePro.App_Code.Resources;
using Microsoft.Extensions.DependencyInjection;
using GALMEZA.Service.Storage;
using GALMEZA.Service.VTrade.Memory.Hs.Oms.Data;
using VTradePro.Global;
using GALMEZA.Service.DataExport;
using GALMEZA.UI.Core.ExtendEventArgs;
using Select = GALMEZA.UI.Core.Select;
using GALMEZA.Service.Market.StockMarket.MarketCache;

namespace VTradePro.UI.Component.CmptTradeInfo
{
    /// <summary>
    /// This attribute, together with the ShortCutObject attributes on CommitChangeOrder and
    /// CancelChangeOrder, ties the class to ShortCuts. Control_KeyDown queries ShortCuts with this
    /// instance when a key is pressed on the form.
    /// </summary>
    [ShortCutFactory]
    class CmptTradeInfoStock : AModule, IDisposable
    {
        /// <summary>
        /// Records whether the position and open-order cell-click handlers and the cancel-all
        /// handler are attached. SetVisiable(true) checks it so they are not subscribed twice; an
        /// event with a handler attached twice would run every click twice.
        /// </summary>
        private bool isAddClick;
        /// <summary>
        /// The tab button whose table is active. Only SetFocusedTable sets it. SetVisiable and the
        /// position click handler compare against it.
        /// </summary>
        public DrwButton FocuesdDrawButton;
        private DrwTabControl drwTbCtrl;
        private DrwButton btnTabPositon;
        private DrwButton btnTabCancelList;
        private DrwButton btnTabRealEntrustList;
        private DrwButton btnTabRealDeliverList;
        private DrwButton btnTabTakeProfitStopLossList;
        private DrwButton btnTabHistoryDeliverList;
        private DrwButton btnTabConditionList;
        private DrwButton btnTakeProfitStopLoss;
        private DrwButton btnFullCancel;
        public DrwTable<GALMEZA.Service.Model.Position> tbPostion;
        public DrwTable<GALMEZA.Service.Model.Entrust> tbCancelList;
        public DrwTable<GALMEZA.Service.Model.Entrust> tbRealEntrustList;
        public DrwTable<GALMEZA.Service.Model.Deliver> tbRealDeliverList;
        public DrwTable<GALMEZA.Service.Model.Deliver> tbHistoryDeliverList;
        public DrwTable<TakeProfitStopLoss> tbTakeProfitStopLossList;
        private FrmProvision2 frmProvision;
        private FrmAutoSellModify1 frmAutoSellModify;
        private PGMask cmptMask;
        private IMarketMsg market;
        /// <summary>
        /// Scroll helper of the table drawn most recently. The mouse-down, move and wheel handlers
        /// scroll through it. It stays null until the first table has been drawn.
        /// </summary>
        private FunScrollY funScrollY;
        /// <summary>
        /// Distance from the scroll thumb's top to the press point while the thumb is dragged. Zero
        /// means no drag is in progress.
        /// </summary>
        private float cyScrollDrag;
        private int flag;
        private int profitLossCount;
        /// <summary>
        /// Handle of the TOS price subscription. It is passed back when resubscribing and released
        /// in Dispose.
        /// </summary>
        private ISubscribeCert tosSubscribeResult;
        private IConditionService conditionService;
        private readonly IClock clock;
        private CmptConditionInfo conditionInfo;
        private ISymbolDataService symbolDataService;
        private string concelMsg;
        private DrwListBox<Select> listBox;
        /// <summary>
        /// Where the buy/sell filter list is drawn. Right-clicking the side column moves it to the
        /// right of that cell.
        /// </summary>
        private Rectangle listBoxRectangle;
        /// <summary>
        /// The side cell that opened the filter list. Clicks inside this cell or inside the list do
        /// not close the list.
        /// </summary>
        private RectangleF listBoxShowRectangle;
        private IUserInforService userInforService;
        private readonly IServiceProvider service;
        private readonly Control control;
        private readonly ITradeCacheService tradeCacheService;
        private CmptChangeOrderPriceTextBox cmptChangeOrderTextBox;
        private CmptChangeOrderVolTextBox cmptChangeOrderVolTextBox;
        private CmptAutoSellPriceTextBox cmptAutoSellPriceTextBox;
        private GALMEZA.Service.Model.Entrust selectEntrust;

        /// <summary>
        /// Shows or hides the whole panel. On true it attaches the click handlers once and marks
        /// the focused tab's table as shown. It then requests fresh data for that tab; the
        /// take-profit and condition tabs are only marked shown. On false it clears every HadShown
        /// flag and detaches the handlers, so hidden tables ignore clicks. It also hides the
        /// in-cell editors. The panel is repainted in both cases.
        /// </summary>
        public void SetVisiable(bool value)
        {
            tbPostion.Columns.IsHeaderSelectCol = value;
            tbCancelList.Columns.IsHeaderSelectCol = value;
            tbRealDeliverList.Columns.IsHeaderSelectCol = value;
            tbRealEntrustList.Columns.IsHeaderSelectCol = value;
            tbHistoryDeliverList.Columns.IsHeaderSelectCol = value;
            tbTakeProfitStopLossList.Columns.IsHeaderSelectCol = value;
            conditionInfo.tbConditionOrder.Columns.IsHeaderSelectCol = value;
            if (value)
            {
                // The guard keeps the same handlers from being added again when the panel is shown
                // repeatedly.
                if (!isAddClick)
                {
                    isAddClick = true;
                    tbPostion.CellMouseClick += TbPostion_CellMouseClick;
                    tbCancelList.CellMouseClick += tbCancelList_CellMouseClick;
                    btnFullCancel.Click += btnFullCancel_Click;
                }
                if (FocuesdDrawButton == btnTabPositon)
                {
                    tbPostion.Columns.HadShown = true;
                    RefreshPosition();
                }
                if (FocuesdDrawButton == btnTabCancelList)
                {
                    tbCancelList.Columns.HadShown = true;
                    RefreshCancelList();
                }
                if (FocuesdDrawButton == btnTabRealDeliverList)
                {
                    tbRealDeliverList.Columns.HadShown = true;
                    RefreshRealDeliver();
                }
                if (FocuesdDrawButton == btnTabHistoryDeliverList)
                {
                    tbHistoryDeliverList.Columns.HadShown = true;
                    RefreshHistoryDeliver();
                }
                if (FocuesdDrawButton == btnTabRealEntrustList)
                {
                    tbRealEntrustList.Columns.HadShown = true;
                    RefreshRealEntrust();
                }
                if (FocuesdDrawButton == btnTabTakeProfitStopLossList)
                {
                    tbTakeProfitStopLossList.Columns.HadShown = true;
                }
                if (FocuesdDrawButton == btnTabConditionList)
                {
                    conditionInfo.tbConditionOrder.Columns.HadShown = true;
                }
            }
            else
            {
                tbPostion.Columns.HadShown = false;
                tbCancelList.Columns.HadShown = false;
                tbRealDeliverList.Columns.HadShown = false;
                tbRealEntrustList.Columns.HadShown = false;
                tbHistoryDeliverList.Columns.HadShown = false;
                tbTakeProfitStopLossList.Columns.HadShown = false;
                conditionInfo.tbConditionOrder.Columns.HadShown = false;
                // Resetting the flag lets the next SetVisiable(true) attach the handlers detached
                // just below.
                isAddClick = false;
                tbPostion.CellMouseClick -= TbPostion_CellMouseClick;
                tbCancelList.CellMouseClick -= tbCancelList_CellMouseClick;
                btnFullCancel.Click -= btnFullCancel_Click;
                HideTxtAutoSellPrice();
            }
            Invalidate();
        }

        private ITradeMsg TradeMsg { get; set; }

        public BarType barType { get; set; }

        /// <summary>
        /// Cancel icons scaled to 15x15: normal, hover and selected states. The last one marks
        /// auction orders that may not be cancelled.
        /// </summary>
        Bitmap bmpCnlListDel = new Bitmap(VTradePro.App_Code.Resources.ProRes.icon_cnllst_del2, 15, 15);
        Bitmap bmpCnlListDelMo = new Bitmap(VTradePro.App_Code.Resources.ProRes.icon_cnllst_del_mo2, 15, 15);
        Bitmap bmpCnlListDelSelect = new Bitmap(VTradePro.App_Code.Resources.ProRes.icon_cnllst_del_select, 15, 15);
        Bitmap bmpDelForbit = new Bitmap(VTradePro.App_Code.Resources.ProRes.icon_48_del_forbid, 15, 15);
        /// <summary>
        /// Prompt text for cancel-all. CheckShowConfirm passes it to the dialog unless
        /// confirmations are turned off.
        /// </summary>
        string concelAllMsg = "请确认是否全部撤单";
        /// <summary>
        /// Buy/sell filter for the open-orders table, read by BindTbCancelListDataSource. Both true
        /// shows every order; both false binds no data at all.
        /// </summary>
        bool isShowBuy = true;
        bool isShowSell = true;
        CodeType codeType = CodeType.stock;
        /// <summary>
        /// Price, volume and auto-sell editors are created before Init, whose draw and colour
        /// callbacks call into them.
        /// </summary>
        private Dictionary<string, CmptAddTextbox> cmptAddTextboxDic = new Dictionary<string, CmptAddTextbox>();

        /// <summary>
        /// Hidden text box added to the control as a focus target for keyboard shortcuts. Draw
        /// places it in a 1x1 rectangle, and CommitChangeOrder moves focus back to it after a
        /// commit.
        /// </summary>
        DefTextBox focusDefTextBox = new DefTextBox();
        private GALMEZA.Service.Market.StockMarket.MarketCache.IMarketCacheServer marketCacheServer = MarketCacheServer.Instance;
        /// <summary>
        /// conditionInfo must exist before Init, because Init reads its table to set the condition
        /// tab title. The form's KeyDown is used so shortcuts work wherever focus sits on the form.
        /// That also means control.FindForm() must return a form, so the control has to be placed
        /// on one before construction.
        /// </summary>
        public CmptTradeInfoStock(Control control, IServiceProvider service, ISymbolDataService symbolDataService, IClock clock, IConditionService conditionService , IUserInforService userInforService) : base(control)
        {
            this.control = control;
            this.service = service;
            this.symbolDataService = symbolDataService;
            this.conditionService = conditionService;
            this.userInforService = userInforService;
            tradeCacheService = TradeCacheService.Instance;
            cmptChangeOrderTextBox = new CmptChangeOrderPriceTextBox(symbolDataService, this.Control);
            cmptChangeOrderTextBox.sourceFormType = GALMEZA.UI.ViewModel.ModelEnum.FormType.TradeInfo;
            cmptChangeOrderVolTextBox = new CmptChangeOrderVolTextBox(symbolDataService, this.Control);
            cmptChangeOrderVolTextBox.sourceFormType = GALMEZA.UI.ViewModel.ModelEnum.FormType.TradeInfo;
            cmptAutoSellPriceTextBox = new CmptAutoSellPriceTextBox(symbolDataService, this.Control, userInforService);
            conditionInfo = new CmptConditionInfo(control);
            Init(control);
            // Init has already attached the cell-click and cancel-all handlers. The flag starts
            // true so SetVisiable(true) does not add them a second time.
            isAddClick = true;
            tbPostion.SetScrollBar(true);
            tbCancelList.SetScrollBar(true);
            tbRealEntrustList.SetScrollBar(true);
            tbRealDeliverList.SetScrollBar(true);
            tbHistoryDeliverList.SetScrollBar(true);
            tbTakeProfitStopLossList.SetScrollBar(true);
            control.MouseLeave += Control_MouseLeave;
            control.MouseEnter += Control_MouseEnter; ;
            control.MouseClick += Control_MouseClick;
            control.Resize += Control_Resize;
            this.clock = clock;
            InitListBox(control);


            //增加对快捷键的支持
            focusDefTextBox.ShortcutsEnabled = true;
            Control.Controls.Add(focusDefTextBox);
            control.FindForm().KeyDown += Control_KeyDown;

            
        }
        /// <summary>
        /// Looks up an action bound to this instance for the exact key combination, modifiers
        /// included. When one exists it is invoked with this panel and the key is marked handled;
        /// other keys pass through untouched.
        /// </summary>
        private void Control_KeyDown(object sender, KeyEventArgs e)
        {
            Action<object> action;
            if (ShortCuts.TryGetAction(this, e.KeyData, out action))
            {
                action?.Invoke(this);
                e.Handled = true;
            }
        }

        /// <summary>
        /// The open-orders table hosts editors laid out from its cell rectangles during drawing. It
        /// is repainted on resize so they follow the new layout; other tabs are left to normal
        /// painting.
        /// </summary>
        private void Control_Resize(object sender, EventArgs e)
        {
            if (this.btnTabCancelList.Focused)
            {
                this.tbCancelList.Invalidate();
            }
        }

        /// <summary>
        /// Handles clicks only while the open-orders tab is focused. Clicks on its tab button or
        /// the cancel-all button are ignored here because those buttons handle them. Every other
        /// click is passed to the three editors first, which use the hidden text box for focus. The
        /// buy/sell filter list is then shown or hidden.
        /// </summary>
        private void Control_MouseClick(object sender, MouseEventArgs e)
        {

            if (this.btnTabCancelList.Focused)
            {
                if (btnTabCancelList.ClientRectangle.Contains(e.Location)) return;
                if (btnFullCancel.ClientRectangle.Contains(e.Location)) return;
                cmptChangeOrderTextBox.Control_MouseClick(sender, e, focusDefTextBox);
                cmptChangeOrderVolTextBox.Control_MouseClick(sender, e, focusDefTextBox);
                cmptAutoSellPriceTextBox.Control_MouseClick(sender, e, focusDefTextBox);
                // With both filters off the table has no data source. In that case, if open orders
                // exist, a click anywhere opens the filter list, so it can still be reached. If
                // the list is already open, a click outside it and outside its side cell closes
                // it.
                if (tbCancelList.DataSource == null && GALMEZA.Service.DataExport.CurrentInfo.Instance.CancelList != null)
                {
                    if (GALMEZA.Service.DataExport.CurrentInfo.Instance.CancelList.Count > 0)
                    {
                        if (!this.listBox.Visible)
                        {
                            listBox.Visible = true;
                        }
                        else if (!this.listBoxShowRectangle.Contains(e.Location) && !this.listBoxRectangle.Contains(e.Location))
                        {
                            listBox.Visible = false;
                        }
                    }
                }
                else
                {
                    // Whenever the table has data, a click outside the list and outside the side
                    // cell that opened it closes the list.
                    if (!this.listBoxShowRectangle.Contains(e.Location) && !this.listBoxRectangle.Contains(e.Location))
                    {
                        listBox.Visible = false;
                    }
                }
            }
            else
            {
                // On any other tab the filter list and all editors are hidden.
                listBox.Visible = false;
                HideTxtAutoSellPrice();
            }
        }
        /// <summary>
        /// Entering the panel turns the scroll bars on for every table, not just the visible one.
        /// showTableScrollBar applies the new setting.
        /// </summary>
        private void Control_MouseEnter(object sender, EventArgs e)
        {
            tbPostion.ShowScrollBar = true;
            tbCancelList.ShowScrollBar = true;
            tbRealEntrustList.ShowScrollBar = true;
            tbRealDeliverList.ShowScrollBar = true;
            tbHistoryDeliverList.ShowScrollBar = true;
            tbTakeProfitStopLossList.ShowScrollBar = true;
            tbPostion.showTableScrollBar();
            tbCancelList.showTableScrollBar();
            tbRealEntrustList.showTableScrollBar();
            tbRealDeliverList.showTableScrollBar();
            tbHistoryDeliverList.showTableScrollBar();
            tbTakeProfitStopLossList.showTableScrollBar();
        }

        /// <summary>
        /// Leaving the panel hides the scroll bars on every table again.
        /// </summary>
        private void Control_MouseLeave(object sender, EventArgs e)
        {
            tbPostion.ShowScrollBar = false;
            tbCancelList.ShowScrollBar = false;
            tbRealEntrustList.ShowScrollBar = false;
            tbRealDeliverList.ShowScrollBar = false;
            tbHistoryDeliverList.ShowScrollBar = false;
            tbTakeProfitStopLossList.ShowScrollBar = false;
            tbPostion.showTableScrollBar();
            tbCancelList.showTableScrollBar();
            tbRealEntrustList.showTableScrollBar();
            tbRealDeliverList.showTableScrollBar();
            tbHistoryDeliverList.showTableScrollBar();
            tbTakeProfitStopLossList.showTableScrollBar();
        }




        /// <summary>
        /// Builds the tab strip, one table per tab, their column sets, draw callbacks and data
        /// bindings. Each table starts from the matching CurrentInfo list and is replaced when the
        /// matching change event delivers a new list as its sender. Init ends by focusing the
        /// positions tab and setting tab counts. It then requests fresh data for every list and for
        /// the auto-sell records.
        /// </summary>
        private void Init(Control control)
        {
            TradeMsg = GALMEZA.Service.VTrade.HsTradeClient.Instance;
            market = GALMEZA.Service.Market.StockMarket.HsMarket.Instance;

            // Tab headers are 28 px high. Draw later asks the tab control for its PageArea to size
            // the tables.
            drwTbCtrl = new DrwTabControl(Control) { TabHeigth = 28 };

            // Tabs appear in the order they are added. Focused = true here matches the
            // SetFocusedTable call near the end of Init.
            btnTabPositon = new DrwButton(Control) { Text = "持仓列表", Focused = true };
            GALMEZA.UI.Core.Style.SetStyleToButtonTabItemCommon(btnTabPositon);
            drwTbCtrl.AddTab(btnTabPositon);
            // Every tab except open orders hides the in-cell editors before switching, so no text
            // box floats over another table.
            btnTabPositon.Click += (s, e) => { HideTxtAutoSellPrice();  TabPositon(); };


            // This button is not a tab. TableDrawBtnBottom draws it under the positions table, and
            // it opens the take-profit/stop-loss window for the selected position.
            btnTakeProfitStopLoss = new DrwButton(Control) { Text = "止盈止损" };
            btnTakeProfitStopLoss.Click += BtnTakeProfitStopLoss_Click;

            btnTabCancelList = new DrwButton(Control) { Text = "当前挂单" };
            GALMEZA.UI.Core.Style.SetStyleToButtonTabItemCommon(btnTabCancelList);
            drwTbCtrl.AddTab(btnTabCancelList);
            // This tab draws the editors, so it does not hide them. It also re-requests auto-sell
            // records with the false flag.
            btnTabCancelList.Click += (s, e) => { TabCancelList(); CurrentInfo.Instance.RefreshAutoSell(false); };

            btnTabRealDeliverList = new DrwButton(Control) { Text = "当日成交" };
            GALMEZA.UI.Core.Style.SetStyleToButtonTabItemCommon(btnTabRealDeliverList);
            drwTbCtrl.AddTab(btnTabRealDeliverList);
            btnTabRealDeliverList.Click += (s, e) => { HideTxtAutoSellPrice(); TabRealDeliverList(); };

            btnTabRealEntrustList = new DrwButton(Control) { Text = "当日委托" };
            GALMEZA.UI.Core.Style.SetStyleToButtonTabItemCommon(btnTabRealEntrustList);
            drwTbCtrl.AddTab(btnTabRealEntrustList);
            btnTabRealEntrustList.Click += (s, e) => { HideTxtAutoSellPrice();TabRealEntrustList(); };

            btnTabTakeProfitStopLossList = new DrwButton(Control);
            btnTabTakeProfitStopLossList.Text = "止盈止损";
            GALMEZA.UI.Core.Style.SetStyleToButtonTabItemCommon(btnTabTakeProfitStopLossList);
            drwTbCtrl.AddTab(btnTabTakeProfitStopLossList);
            btnTabTakeProfitStopLossList.Click += (s, e) => { HideTxtAutoSellPrice();TabTakeProfitStopLossList(); };

            btnTabConditionList = new DrwButton(Control) { Text = "条件单" };
            GALMEZA.UI.Core.Style.SetStyleToButtonTabItemCommon(btnTabConditionList);
            drwTbCtrl.AddTab(btnTabConditionList);
            btnTabConditionList.Click += (s, e) => { HideTxtAutoSellPrice(); TabConditionOrderList(); };

            btnTabHistoryDeliverList = new DrwButton(Control) { Text = "历史成交" };
            GALMEZA.UI.Core.Style.SetStyleToButtonTabItemCommon(btnTabHistoryDeliverList);
            drwTbCtrl.AddTab(btnTabHistoryDeliverList);
            btnTabHistoryDeliverList.Click += (s, e) => { HideTxtAutoSellPrice();TabHistoryDeliverList(); };
             

            //持仓table
            tbPostion = new DrwTable<GALMEZA.Service.Model.Position>(Control);
            // Shared setup first, then columns. Column indices are fixed by the order in
            // AddPositionCol.
            InitTable(this.tbPostion);
            AddPositionCol(this.tbPostion);
            tbPostion.AllowUserToSelctedRows = true;
            tbPostion.DataSource = CurrentInfo.Instance.Position;
            // The sender carries the new position list. The event may arrive off the UI thread, so
            // the update is marshalled with Invoke. Once the window's handle is gone the update is
            // dropped. Exceptions are logged instead of propagating back to the raiser.
            CurrentInfo.Instance.PostionDataChange += (s, e) =>
            {
                try
                {
                    if (!this.control.InvokeRequired)
                        UpdatePositionDataUi(s);
                    else if (control.IsHandleCreated)   // a closed window has no handle to invoke on
                    {
                        control.Invoke(new Action(() =>
                        {
                            UpdatePositionDataUi(s);
                        }));
                    }
                }
                catch (Exception ex)
                {
                    Logger.Singleton.Error($"绑定持仓到UI异常:{ex}");
                }
            };
            tbPostion.CellMouseClick += TbPostion_CellMouseClick;
            tbPostion.CellDoubleMouseClick += TbPostion_CellDoubleMouseClick;
            // Price-only updates replace the data source and repaint without touching the tab
            // count.
            CurrentInfo.Instance.PostionPriceDataChange += (s, e) =>
              {
                  tbPostion.DataSource = s as List<GALMEZA.Service.Model.Position>;
                  tbPostion.Invalidate();
              };


            //当前委托
            tbCancelList = new DrwTable<GALMEZA.Service.Model.Entrust>(Control);
            InitTable(this.tbCancelList);
            tbCancelList.IsDrawHGrid = true;
            tbCancelList.IsDrawVGrid = true;
            AddCurrEntrustCol(this.tbCancelList);
            // Inserting at index 2 shifts the later columns. The order becomes Name 0, Symbol 1,
            // operation 2, side 3, price 4, volume 5, state 6, id 7, time 8, type 9, auto-sell 10.
            // The draw, colour and click handlers below rely on these numbers.
            tbCancelList.Columns.Insert(2, new DrwTable<GALMEZA.Service.Model.Entrust>.ColumnHeader("", "操作", 84) { IsDrawCustom = true });
            this.tbCancelList.SingleSelctedIndexChange += tbCancelLis_SingleSelctedIndexChange;


            // Custom drawing per column: 2 is the cancel icon, 4 the price editor, 5 the volume
            // editor and 10 the auto-sell editor. Other columns fall through to the empty-string
            // return.
            tbCancelList.CustomDrawCell = (row, col, entrust, rctDrw, isSelected, g) =>
            {

                if (col == 2)
                {
                    var rowHeight = tbCancelList.RowHeight;
                    // Centres a row-height-wide box in the cell. For an 84 px cell at x = 100 with
                    // 26 px rows, x = 100 + (84 - 26) / 2 = 129, and the icon is drawn at 134, 6
                    // px below the top. The source rectangle is row-height wide and cell-height
                    // tall, taken from a 15x15 bitmap.
                    var x = (int)(rctDrw.Left + (rctDrw.Width - rowHeight) / 2f);
                    var y = (int)rctDrw.Top;

                    var screenRect = new Rectangle(x + 5, y + 6, rowHeight, (int)rctDrw.Height);
                    var dictRectangle = new Rectangle(0, 0, rowHeight, (int)rctDrw.Height);

                    // Auction-type orders whose auction window is open get the forbidden icon. The
                    // click handler and cancel-all skip the same orders. IsOverMakeMatch chooses
                    // the morning or evening window from the order's time.
                    if ((entrust.EntrustType.Contains("竞价") && IsOverMakeMatch(entrust.EntrustTime)))
                    {
                        g.DrawImage(bmpDelForbit, screenRect, dictRectangle, GraphicsUnit.Pixel);
                    }
                    else
                    {
                        // Hover is tested against the live cursor position when drawing, so the
                        // icon only changes state when the table is repainted.
                        if (screenRect.Contains(Control.PointToClient(System.Windows.Forms.Control.MousePosition)))
                        {
                            g.DrawImage(bmpCnlListDelSelect, screenRect, dictRectangle, GraphicsUnit.Pixel);
                        }
                        else
                        {
                            g.DrawImage(bmpCnlListDel, screenRect, dictRectangle, GraphicsUnit.Pixel);
                        }
                    }

                }
                else if (col == 4)
                {
                    try
                    {
                        // Editors are laid out only while the open-orders tab is focused;
                        // otherwise each is hidden. Errors are logged and do not stop the rest of
                        // the table from drawing.
                        if (this.btnTabCancelList.Focused)
                        {
                            cmptChangeOrderTextBox.DrawTextBox(this.tbCancelList, row, entrust, rctDrw);
                        }
                        else
                        {
                            cmptChangeOrderTextBox.HideTxtAutoSellPrice();
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Singleton.Info( ex.Message );
                    }

                }
                else if (col == 5)
                {
                    try
                    {
                        if (this.btnTabCancelList.Focused)
                        {
                            cmptChangeOrderVolTextBox.DrawTextBox(this.tbCancelList, row, entrust, rctDrw);
                        }
                        else
                        {
                            cmptChangeOrderVolTextBox.HideTxtAutoSellPrice();
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Singleton.Info(ex.Message);
                    }
                }
                else if (col == 10)
                {
                    // The auto-sell editor applies only to buy orders (Side 1). For other rows
                    // this column draws nothing.
                    if (entrust.Side != 1)
                        return string.Empty;
                    try
                    {
                        if (this.btnTabCancelList.Focused)
                        {
                            cmptAutoSellPriceTextBox.DrawTextBox(this.tbCancelList, row, entrust, rctDrw);
                        }
                        else
                        {
                            HideTxtAutoSellPrice();
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                return string.Empty;
            };

            // Colours for the three editable columns come from their editors. Every other cell
            // gets Color.Empty.
            tbCancelList.CustomCellColor  = (row, col, entrust) => 
            {
                System.Drawing.Color cr = Color.Empty;
                if (col == 10)
                {
                    return cmptAutoSellPriceTextBox.GetCellColor(row, col, entrust);
                }
                else if (col == 4)
                {
                    return cmptChangeOrderTextBox.GetCellColor(row, col, entrust);
                }
                else if (col == 5)
                {
                    return cmptChangeOrderVolTextBox.GetCellColor(row, col, entrust);
                }

                return cr;
            };
            tbCancelList.CellMouseClick += tbCancelList_CellMouseClick;

            tbCancelList.DataSource = CurrentInfo.Instance.CancelList;

            // Same threading pattern as positions. The handler does not read the sender;
            // UpdateCancelListDataUi reads CurrentInfo.CancelList again and re-applies the
            // buy/sell filter.
            CurrentInfo.Instance.CancelListDataChange += (s, e) =>
            {
                try
                {
                    if (!this.control.InvokeRequired)
                        UpdateCancelListDataUi();
                    else if (control.IsHandleCreated)   // a closed window has no handle to invoke on
                        control.Invoke(new Action(() =>
                        {
                            UpdateCancelListDataUi();
                        }));
                }
                catch (Exception ex)
                {
                    Logger.Singleton.Error($"绑定挂单数据到UI异常:{ex}");
                }
            };

            //更新单个自动卖出委托
            CurrentInfo.Instance.SubAutoSellChange += (s, e) =>
             {
                 AutoSellRecord record = s as AutoSellRecord;
                 cmptAutoSellPriceTextBox.UpdateEntrustAutoSellByAutoSellRecord(record,false);
                 BindTbCancelListDataSource();
                 this.tbCancelList.Invalidate();
             };

            //更新所有自动卖出委托
            CurrentInfo.Instance.AutoSellDataChange += (s, e) =>
            {
                cmptAutoSellPriceTextBox.UpdateEntrustAutoSell(false);
                BindTbCancelListDataSource();
                this.tbCancelList.Invalidate();
            };

            // Drawn under the open-orders table. Its click acts only for STOCK_HK bars while that
            // tab is focused.
            btnFullCancel = new DrwButton(Control) { Text = "全部撤单" };
            btnFullCancel.Click += btnFullCancel_Click;

            // Today's fills and history fills share one column set. CalcPosCount reads both
            // tables' data sources to derive cost prices.
            tbRealDeliverList = new DrwTable<Deliver>(Control);
            this.InitTable(tbRealDeliverList);
            this.AddDeliverList(tbRealDeliverList);
            tbRealDeliverList.DataSource = CurrentInfo.Instance.RealDeliver;
            CurrentInfo.Instance.RealDeliverDataChange += (s, e) =>
            {
                tbRealDeliverList.DataSource = s as List<GALMEZA.Service.Model.Deliver>;
                tbRealDeliverList.Invalidate();
            };

            tbRealEntrustList = new DrwTable<GALMEZA.Service.Model.Entrust>(Control);
            this.InitTable(tbRealEntrustList);
            this.AddEntrustCol(tbRealEntrustList);
            tbRealEntrustList.DataSource = CurrentInfo.Instance.RealEntrust;
            CurrentInfo.Instance.RealEntrustDataChange += (s, e) =>
            {
                this.tbRealEntrustList.DataSource = s as List<GALMEZA.Service.Model.Entrust>;
                this.tbRealEntrustList.Invalidate();
            };

            tbHistoryDeliverList = new DrwTable<Deliver>(Control);
            this.InitTable(tbHistoryDeliverList);
            this.AddDeliverList(tbHistoryDeliverList);
            tbHistoryDeliverList.DataSource = CurrentInfo.Instance.HistoryDeliver;

            // Each time the condition service reports a change, the take-profit list is rebuilt
            // from all STOCK-market conditions. ConvertTakeProfitStopLoss also refreshes the tab
            // count.
            this.conditionService.ConditionChange += (_, id) =>
            {
                this.tbTakeProfitStopLossList.DataSource = ConvertTakeProfitStopLoss(this.conditionService.AllCondition.Where(m => m.MarketType == GALMEZA.Service.Trade.Abstract.Enum.ConditionMarketType.STOCK ));
                this.tbTakeProfitStopLossList.Invalidate();
            };
            tbTakeProfitStopLossList = new DrwTable<TakeProfitStopLoss>(Control);
            this.InitTable(tbTakeProfitStopLossList);
            this.AddTakeProStopLossList(tbTakeProfitStopLossList);

            // Column 5 is the operation column (Name, Symbol, BuyOrSell, ConditionType, Status,
            // Operation). The icon is centred: for a 100x26 cell at (200, 50) a 15x15 icon lands
            // at (243, 56), since 15 / 2 is 7 in integer division. Untriggered conditions get the
            // normal icon and all others the hover-state icon.
            this.tbTakeProfitStopLossList.CustomDrawCell = (row, col, model, rect, b, g) =>
            {
                if (row >= 0 && col == 5)  //撤单
                {
                    PointF point = new PointF(rect.Location.X + rect.Width / 2 - this.bmpCnlListDel.Width / 2, rect.Location.Y + rect.Height / 2 - this.bmpCnlListDel.Height / 2);

                    if (model.Status == ConditionStatus.UnTrigger.GetDescription())
                    {
                        g.DrawImage(this.bmpCnlListDel, point);
                    }
                    else
                    {
                        g.DrawImage(this.bmpCnlListDelMo, point);
                    }
                }
                return "";
            };

            // A condition is cancelled only when its operation column is clicked while the
            // take-profit tab is focused. It must still be untriggered; any other status ignores
            // the click.
            this.tbTakeProfitStopLossList.CellMouseClick += (_, rowInfo) =>
            {
                if (rowInfo.RowIndex >= 0 && rowInfo.ColumnIndex == 5 && btnTabTakeProfitStopLossList.Focused)
                {
                    if (rowInfo.Element.Status == ConditionStatus.UnTrigger.GetDescription())
                    {
                        this.conditionService.CancleOne(rowInfo.Element.ID);
                    }

                }
            };
            tbTakeProfitStopLossList.DataSource = ConvertTakeProfitStopLoss(this.conditionService.AllCondition.Where(m => m.MarketType == GALMEZA.Service.Trade.Abstract.Enum.ConditionMarketType.STOCK ));

            CurrentInfo.Instance.HistoryDeliverDataChange += (s, e) =>
            {
                this.tbHistoryDeliverList.DataSource = s as List<GALMEZA.Service.Model.Deliver>;
                this.tbHistoryDeliverList.Invalidate();
            };




            // Keeps the condition tab title in step with the count raised through AppEvent. The
            // sender is cast to int.
            GALMEZA.Common.AppEvent.ConditionOrderCountEvent += (s, e) =>
            {
                SetTabTxt((int)s, "条件单", btnTabConditionList);
            };

            //隐藏按钮
            cmptMask = new GALMEZA.Control.Mask.PGMask();
            control.FindForm().Controls.Add(cmptMask);
            // The panel drives table scrolling itself. These handlers act on funScrollY, the
            // helper of the table drawn last.
            Control.MouseDown += Control_MouseDown;
            Control.MouseMove += Control_MouseMove;
            Control.MouseWheel += Control_MouseWheel;

            SetFocusedTable(btnTabPositon, tbPostion);

            //更新标题栏的数量
            SetTabTxt(CurrentInfo.Instance.CancelList == null ? 0 : CurrentInfo.Instance.CancelList.Count(), "当前挂单", btnTabCancelList);
            SetTabTxt(conditionInfo.tbConditionOrder.DataSource.Count(), "条件单", btnTabConditionList);


            //自动运行"持仓列表","当前挂单","当前成交","当前委托","历史成交"，
            RefreshPosition();
            RefreshCancelList();
            RefreshRealEntrust();
            RefreshRealDeliver();
            RefreshHistoryDeliver();
            CurrentInfo.Instance.RefreshAutoSell(true);
            GetIndex(false);
        }

        /// <summary>
        /// Rebinds positions from the event sender, then updates the tab title with the new row
        /// count and repaints.
        /// </summary>
        private void UpdatePositionDataUi(object s)
        {
            tbPostion.DataSource = s as List<GALMEZA.Service.Model.Position>;
            SetTabTxt(tbPostion.DataSource.Count(), "持仓列表", btnTabPositon);
            tbPostion.Invalidate();
        }
        /// <summary>
        /// 更新当前委托记录列表
        /// </summary>
        private void UpdateCancelListDataUi()
        {
            // Auto-sell flags are refreshed before rebinding because the bound list is sorted by
            // isAutoSellReported. The editors then sync their per-order state, and the volume
            // editor its lot sizes, from the full CancelList. The tab title takes the full count,
            // not the filtered one.
            cmptAutoSellPriceTextBox.UpdateEntrustAutoSell(true);
            BindTbCancelListDataSource();
            cmptChangeOrderTextBox.UpdateByCanCancelEntrust(CurrentInfo.Instance.CancelList);
            cmptChangeOrderVolTextBox.UpdateByCanCancelEntrust(CurrentInfo.Instance.CancelList);
            cmptChangeOrderVolTextBox.UpdateLotSize(CurrentInfo.Instance.CancelList);
            var count = CurrentInfo.Instance.CancelList == null ? 0 : CurrentInfo.Instance.CancelList.Count();
            SetTabTxt(count, "当前挂单", btnTabCancelList);
            tbCancelList.Invalidate();
        }

        private void DrawCommitImage(RectangleF rctDrw, Graphics g)
        {
            var rowHeight = tbCancelList.RowHeight;
            var x = (int)(rctDrw.Left + (rctDrw.Width - rowHeight) / 2f);
            var y = (int)rctDrw.Top;

            var screenRect = new Rectangle(x + 5, y + 6, rowHeight, (int)rctDrw.Height);
            var dictRectangle = new Rectangle(0, 0, rowHeight, (int)rctDrw.Height);

            g.DrawImage(GALMEZA.UI.Core.Resources.CoreRes.icon_32_yesselect, screenRect, dictRectangle, GraphicsUnit.Pixel);
        }
        private void tbCancelLis_SingleSelctedIndexChange(object sender, TableSelectedEventArgs<GALMEZA.Service.Model.Entrust> e)
        {

        }
        /// <summary>
        /// Hides all three in-cell editors. It is called on every tab switch except to open orders,
        /// when the panel is hidden, and on clicks off that tab.
        /// </summary>
        private void HideTxtAutoSellPrice()
        {
            cmptChangeOrderTextBox.HideTxtAutoSellPrice();
            cmptChangeOrderVolTextBox.HideTxtAutoSellPrice();
            cmptAutoSellPriceTextBox.HideTxtAutoSellPrice();
        }

        /// <summary>
        /// Builds the buy/sell filter list with two entries, ids 0 and 1. listBox_CellMouseClick
        /// reads them by position, so the order must stay buy then sell. Entries flagged
        /// isShowImage get a 16x16 check icon 8 px from the left.
        /// </summary>
        private void InitListBox(Control control)
        {
            // Starting position only. A right-click on the side column replaces it with a
            // rectangle beside that cell.
            listBoxRectangle = new Rectangle(240, 160, 64, 50);
            listBox = new DrwListBox<Select>(control);
            List<Select> dic = new List<Select>();
            dic.Add(new Select(0, "买"));
            dic.Add(new Select(1, "卖"));
            listBox.ListSelect = dic;
            listBox.Visible = false;
            listBox.StringLeft = 30;
            listBox.StringTop = 4;
            listBox.RowHeight = 26;
            listBox.BackColor = listBox.CellNormalBColor = ColorCommon.CrComboBack;
            listBox.CellBorderColor = ColorCommon.CrComboBorder1;
            listBox.Font = FontCommon.TextFont;
            listBox.ForeColor = FontColorCommon.CrCombox;
            listBox.ModalRectangle = new Rectangle(100, 100, 0, 0);
            listBox.MouseEnteredBgColor = ColorCommon.CrComboSelectedBack;
            listBox.CustomDrawCell = (row, col, rctDrw, isSelected, g, CellType) =>
            {
                if (CellType == "IMAGE")
                {
                    if (listBox.ListSelect[row].isShowImage)
                    {
                        var rect = new Rectangle((int)(rctDrw.Left + 8f), (int)rctDrw.Top + 6, 16, 16);

                        g.DrawImage(GALMEZA.UI.Core.Resources.CoreRes.icon_32_yesselect, rect, new Rectangle(0, 0, rect.Height, rect.Height), GraphicsUnit.Pixel);
                    }
                }
                return string.Empty;
            };
            listBox.CellMouseClick += listBox_CellMouseClick;
        }

        /// <summary>
        /// Flips the clicked entry's check and copies both flags into the panel and the auto-sell
        /// editor. It then rebinds the table so the filter takes effect at once. Clicks are ignored
        /// while the list is hidden.
        /// </summary>
        private void listBox_CellMouseClick(object sender, TableCellMouseClickEventArgs<Select> e)
        {
            if (!listBox.Visible)
            {
                return;
            }
            e.Element.isShowImage = !e.Element.isShowImage;
            isShowBuy = listBox.ListSelect[0].isShowImage;
            isShowSell = listBox.ListSelect[1].isShowImage;
            cmptAutoSellPriceTextBox.isShowBuy = isShowBuy;
            cmptAutoSellPriceTextBox.isShowSell = isShowSell;
            BindTbCancelListDataSource();

            listBox.Invalidate();

        }
        /// <summary>
        /// 根据条件绑定当前委托记录数据
        /// </summary>
        private void BindTbCancelListDataSource()
        {
            // With 3 buy and 2 sell orders: buy-only binds the 3 buys, auto-sell-reported first
            // and then newest time first; sell-only binds the 2 sells in CancelList order; both
            // binds all 5 sorted the same way; neither binds null. The buy and sell subsets are
            // also written back to CurrentInfo. A null CancelList gives a null data source in the
            // filtered and unfiltered cases.
            if (isShowBuy && !isShowSell)
            {
                CurrentInfo.Instance.CancelListBuy = CurrentInfo.Instance.CancelList?.Where(a => a.Side == 1).ToList();
                tbCancelList.DataSource = GALMEZA.Service.DataExport.CurrentInfo.Instance.CancelListBuy?.OrderByDescending(a => a.isAutoSellReported).ThenByDescending(a => a.EntrustTime).ToList();
            }
            else if (!isShowBuy && isShowSell)
            {
                CurrentInfo.Instance.CancelListSell = CurrentInfo.Instance.CancelList?.Where(a => a.Side == 2).ToList();
                tbCancelList.DataSource = GALMEZA.Service.DataExport.CurrentInfo.Instance.CancelListSell;
            }
            else if (!isShowBuy && !isShowSell)
            {
                tbCancelList.DataSource = null;
            }
            else
            {
                tbCancelList.DataSource = CurrentInfo.Instance.CancelList?.OrderByDescending(a => a.isAutoSellReported).ThenByDescending(a => a.EntrustTime).ToList();
            }
            tbCancelList.Invalidate();
        }
        private void btnFullCancel_Click(object sender, EventArgs e)
        {
            // Acts only while the open-orders tab is focused and the bar is STOCK_HK. An empty
            // table does nothing.
            if (!btnTabCancelList.Focused || barType != BarType.STOCK_HK)
            {
                return;
            }
            // Confirmation goes through CheckShowConfirm, so configuration may skip the prompt.
            if (tbCancelList.DataSource != null && tbCancelList.DataSource.Count() > 0)
            {
                if (CheckShowConfirm(concelAllMsg))
                {
                    ExcuteCancelAllEntrust();
                }
            }


        }

        /// <summary>
        /// 批量撤单
        /// </summary>
        private void ExcuteCancelAllEntrust()
        {
            // PageSize becomes the row count when that is above 10, otherwise 10. For example, 25
            // rows give 25 and 4 rows give 10.
            CurrentInfo.Instance.PageSize = tbCancelList.DataSource.Count() > 10 ? tbCancelList.DataSource.Count() : 10;
            // Only orders the user could cancel one by one are sent; auction orders inside their
            // auction window are skipped. The table's current data source is used, so a buy-only
            // or sell-only filter also limits the batch.
            Func<GALMEZA.Service.Model.Entrust, bool> predicate = m => !(m.EntrustType.Contains("竞价") && IsOverMakeMatch(m.EntrustTime));

            foreach (var entrust in tbCancelList.DataSource.Where(predicate))
            {
                // One cancel request is sent per order. Each callback refreshes open orders and
                // today's orders and requests today's fills, so N orders lead to N rounds of
                // refresh.
                TradeMsg.GetMsg((obj, obj1) =>
                {
                    this.RefreshCancelList();
                    this.RefreshRealEntrust();
                    TradeMsg.GetMsg(GetMsg, GALMEZA.Service.Model.MarketType.HK, GALMEZA.Service.Model.MsgType.RealDeliver, false);
                }, GALMEZA.Service.Model.MarketType.HK, GALMEZA.Service.Model.MsgType.UnOrder, false, entrust.EntrustId, entrust.EntrustPrice, entrust.EntrustVolume, entrust.Symbol);

            }
        }

        /// <summary>
        /// Modal 240x116 prompt with no owner. CheckShowConfirm treats only DialogResult.Yes as
        /// consent.
        /// </summary>
        private System.Windows.Forms.DialogResult ShowConfirm(string concelMsg)
        {
            return VTradePro.FrmCommon.FrmMsg.ShowDialog(null, new Size(240, 116), "撤单提示", concelMsg);
        }

        /// <summary>
        /// Acts only while the open-orders tab is focused. Column 2 cancels one order, a
        /// right-click on column 3 opens the buy/sell filter, and column 10 on a buy order may
        /// offer to enable auto-sell. Column 11 records the buy order in selectEntrust. Exceptions
        /// are logged rather than rethrown.
        /// </summary>
        private void tbCancelList_CellMouseClick(object sender, TableCellMouseClickEventArgs<GALMEZA.Service.Model.Entrust> e)
        {
            try
            {
                if (btnTabCancelList.Focused)
                {

                    if (e.ColumnIndex == 2)
                    {
                        // Auction orders inside their auction window ignore the cancel click,
                        // matching the forbidden icon drawn for them.
                        if ((e.Element.EntrustType.Contains("竞价") && IsOverMakeMatch(e.Element.EntrustTime)))
                        {
                            return;
                        }
                        // The hit area is a square as wide as the cell is high, centred
                        // horizontally. An 84x26 cell at x = 100 gives a square from x = 129 to
                        // 155; clicks elsewhere in the cell do nothing.
                        var cellRtgl = e.CellRectangle;
                        var x = (int)(cellRtgl.Left + (cellRtgl.Width - cellRtgl.Height) / 2f);
                        var y = (int)cellRtgl.Top;
                        var delete = (int)cellRtgl.Height;
                        var screenRect = new Rectangle(x, y, delete, delete);
                        concelMsg = "请确认是否对 " + e.Element.Symbol + " 的委托进行撤单";
                        if (screenRect.Contains(e.Location) && CheckShowConfirm(concelMsg))
                        {
                            // A single cancel resets PageSize to 10, whereas cancel-all may raise
                            // it.
                            CurrentInfo.Instance.PageSize = 10;
                            TradeMsg.GetMsg(UnOrderResoult, GALMEZA.Service.Model.MarketType.HK, GALMEZA.Service.Model.MsgType.UnOrder, false, e.Element.EntrustId, e.Element.EntrustPrice, e.Element.EntrustVolume, e.Element.Symbol);
                        }
                    }
                    else if (e.ColumnIndex == 3)
                    {
                        if (e.MouseEvent.Button == MouseButtons.Right)
                        {
                            var y = e.Y;
                            // The list opens 64x50 to the right of the side cell, at the click's
                            // y. The cell itself is remembered so that clicking it again does not
                            // make Control_MouseClick close the list.
                            listBoxRectangle = new Rectangle(Convert.ToInt32(e.CellRectangle.X + e.CellRectangle.Width), y, 64, 50);
                            listBoxShowRectangle = e.CellRectangle;
                            listBox.Visible = true;
                            listBox.Invalidate();
                            Invalidate();
                        }
                    }
                    else if (e.ColumnIndex == 10)
                    {
                        if (e.Element.Side == 2)
                        {
                            return;
                        }
                        OrdStatus status = e.Element.ordStatus;
                        // Only buy orders whose status value is 4 or less are offered the prompt,
                        // and only while auto-sell is not yet opened for the user. Accepting saves
                        // that state and refreshes the auto-sell data of every order.
                        if ((int)status <= 4 && !userInforService.isAutoSellOpened)
                        {
                            if (frmProvision == null)
                                frmProvision = service.GetService<FrmProvision2>();
                            if (!frmProvision.Visible)
                            {
                                frmProvision = service.GetService<FrmProvision2>();
                                market.GetMsg(ReceiveL2, GALMEZA.Service.Model.MarketType.HK, e.Element.Symbol, GALMEZA.Service.Model.MsgType.L2);
                                frmProvision.StartPosition = FormStartPosition.CenterParent;
                                if (frmProvision.ShowDialog() == DialogResult.Yes)
                                {
                                    userInforService.SaveAutoSellStatus();
                                    cmptAutoSellPriceTextBox.UpdateEntrustAutoSell(true);
                                    BindTbCancelListDataSource();
                                }
                            }
                        }
                    }
                    else if (e.ColumnIndex == 11)
                    {
                        if (e.Element.Side == 2)
                        {
                            return;
                        }

                        selectEntrust = e.Element;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error("撤单异常！", ex);
            }

        }

        /// <summary>
        /// 是否出现弹窗提示
        /// </summary>
        /// <returns></returns>
        private bool CheckShowConfirm(string cancelShowMsg)
        {
            // When the ShowCancelOrderFrom setting is off, cancels go ahead without any prompt.
            if (!CfgWholeSet.Current.Trade.ShowCancelOrderFrom)
            {
                return true;
            }
            else if (ShowConfirm(cancelShowMsg) == System.Windows.Forms.DialogResult.Yes)
            {
                return true;
            }
            return false;
        }
        private void ReceiveL2(object obj, object obj2)
        {
            List<GALMEZA.Service.Model.L2> lst = obj as List<GALMEZA.Service.Model.L2>;
            int count = lst.Count;
        }

        private void TbPostion_CellDoubleMouseClick(object sender, TableCellMouseClickEventArgs<GALMEZA.Service.Model.Position> modelEvg)
        {
            // The row is selected first because ShowTakeProfitStopLossFrm reads SingleSelctedIdx.
            // The window still opens only on the positions tab with a STOCK_HK bar.
            tbPostion.SingleSelctedIdx = modelEvg.RowIndex;
            if (modelEvg.Element != null)
            {
                ShowTakeProfitStopLossFrm();
            }
        }

        /// <summary>
        /// Passes the clicked position to other windows. It raises one event if any FrmTradeFutures
        /// or FrmTrade in Application.OpenForms is visible and not disposed, and at most one
        /// because the loop stops at the first match. The symbol is sent with spaces removed, for
        /// example "AB 1" becomes "AB1". The handler acts only on the positions tab while its table
        /// is marked shown.
        /// </summary>
        private void TbPostion_CellMouseClick(object sender, TableCellMouseClickEventArgs<GALMEZA.Service.Model.Position> modelEvg)
        {
            if (this.FocuesdDrawButton == this.btnTabPositon)
            {
                if (this.tbPostion.Columns.HadShown)
                {
                    this.tbPostion.SingleSelctedIdx = modelEvg.RowIndex;
                    GALMEZA.Service.Model.Position position = modelEvg.Element;
                    //判断哪个窗体显示开启，并通知
                    if (position != null)
                    {
                        foreach (Form form in Application.OpenForms)
                        {
                            if (form is FrmTradeFutures frmfrutures && frmfrutures.Visible && !frmfrutures.IsDisposed)
                            {
                                var ev = new PositionEventArgs(position.Symbol.Replace(" ", ""), position.NewestPrice, position.Volume, position.Side);
                                AppEvent.OnPositionSelected(tbPostion, ev);
                                break;
                            }
                            else if (form is FrmTrade frmtrade && frmtrade.Visible && !frmtrade.IsDisposed)
                            {
                                var ev = new PositionEventArgs(position.Symbol.Replace(" ", ""), position.NewestPrice, position.Volume, position.Side);
                                AppEvent.OnPositionSelected(tbPostion, ev);
                                break;
                            }
                        }
                    }
                }
            }
        }

        private void BtnTakeProfitStopLoss_Click(object sender, EventArgs e)
        {
            ShowTakeProfitStopLossFrm();
        }

        private void ShowTakeProfitStopLossFrm()
        {
            // Works only on the positions tab, with a STOCK_HK bar and a selected row. A new
            // non-modal window opens each time. Lots is the absolute volume, while Volume keeps
            // its sign.
            if (!btnTabPositon.Focused || barType != BarType.STOCK_HK)
            {
                return;
            }
            // The index check keeps a stale selection from opening anything. With 3 rows, an index
            // of 3 or -1 is ignored.
            if (barType == BarType.STOCK_HK && tbPostion.SingleSelctedIdx >= 0 && tbPostion.SingleSelctedIdx < tbPostion.DataSource.Count())
            {
                var position = tbPostion.DataSource.ElementAt(tbPostion.SingleSelctedIdx);

                // The window is seeded from the selected position with a fixed buy side and a
                // contract size of 1.
                var tp = new TakeProfitStopLoss
                {
                    Symbol = position.Symbol,
                    Name = position.Name,
                    CostPrice = position.CostPrice,
                    Lots = Math.Abs(position.Volume),
                    Volume = position.Volume,
                    categoryDirectionType = position.categoryDirectionType,
                    BuyOrSell = "买",
                    ContractSize = 1
                };

                var frmFloatProfiTakePrice = new FrmTakeProfitStopLossStock(this.symbolDataService, tp, this.conditionService);
                frmFloatProfiTakePrice.Show();

            }
        }

        /// <summary>
        /// Splits the day at noon. An order time of 09:20 asks the clock about the morning auction
        /// window, and 16:05 about the evening one. DateTime.Parse uses the current culture and
        /// throws FormatException on text it cannot read.
        /// </summary>
        private bool IsOverMakeMatch(string EntrustTime)
        {
            var dt = DateTime.Parse(EntrustTime);
            if (dt.TimeOfDay < TimeSpan.FromHours(12))
            {
                return clock.IsEarlyMakeMatch();
            }
            return clock.IsEveningMakeMatch();
        }

        private void UnOrderResoult(object obj, object obj2)
        {

        }
        private void GetMsg(object obj, object obj2)
        {

        }

        /// <summary>
        /// 初始化表头
        /// </summary>
        /// <param name="table"></param>
        private void InitTable<T>(DrwTable<T> table)
        {
            // Shared table setup: vertical scrolling only, draggable headers, and the common
            // selected-row and hover-row painting. Rows are 26 px, and Draw reserves one row
            // height plus 6 px under the table for the action button.
            table.CustomScroll = ScrollBars.Vertical;
            table.RowHeight = 26;
            table.IsDrawHGrid = true;
            table.IsDrawVGrid = true;
            table.Columns.IsDragHeaderOrder = true;
            table.Columns.IsHeaderSelectCol = true;
            table.ForeColor = FontColorCommon.CrTableContent;
            table.CustomSelectedRowBg = (row, entrust, rctDrw, g) => GALMEZA.UI.Core.Style.TableCustomSelectedRowBgDrawRect(row, entrust, rctDrw, g);
            table.CustomMouseEnterRowBg = (row, entrsut, rctDrw, g) => GALMEZA.UI.Core.Style.TableCustomMouseEnterRowBgDrawRect(row, entrsut, rctDrw, g);


        }

        /// <summary>
        /// Afterwards only the given table is marked shown and only the given tab button is
        /// focused. Draw, the click handlers and SetVisiable all key off these flags. A DefForm
        /// host also shows the tab's text, count suffix included, as its description.
        /// </summary>
        public void SetFocusedTable<T>(DrwButton whoFouced, DrwTable<T> table)
        {
            tbPostion.Columns.HadShown = false;
            tbCancelList.Columns.HadShown = false;
            tbRealDeliverList.Columns.HadShown = false;
            tbRealEntrustList.Columns.HadShown = false;
            tbHistoryDeliverList.Columns.HadShown = false;
            tbTakeProfitStopLossList.Columns.HadShown = false;
            // conditionInfo is checked because this method may run before the condition component
            // exists.
            if (conditionInfo != null)
            {
                conditionInfo.tbConditionOrder.Columns.HadShown = false;
            }

            table.Columns.HadShown = true;

            btnTabPositon.Focused = false;
            btnTabCancelList.Focused = false;
            btnTabRealDeliverList.Focused = false;
            btnTabRealEntrustList.Focused = false;
            btnTabConditionList.Focused = false;
            btnTabHistoryDeliverList.Focused = false;
            btnTabTakeProfitStopLossList.Focused = false;



            whoFouced.Focused = true;
            FocuesdDrawButton = whoFouced;

            if (this.Control is DefForm defform)
            {
                defform.Desc = whoFouced.Text;
            }
        }
        /// <summary>
        /// Column order fixes the indices that GetIndex reports and ResetTBCol hides under the
        /// Position key.
        /// </summary>
        void AddPositionCol<T>(DrwTable<T> table)
        {
            table.Columns.Add(new GALMEZA.UI.Core.Controls.DrwTable<T>.ColumnHeader("Name", "股票名称", 100));
            table.Columns.Add(new GALMEZA.UI.Core.Controls.DrwTable<T>.ColumnHeader("Symbol", "股票代码", 100));
            table.Columns.Add(new GALMEZA.UI.Core.Controls.DrwTable<T>.ColumnHeader("Volume", "持仓数量", 100));
            table.Columns.Add(new GALMEZA.UI.Core.Controls.DrwTable<T>.ColumnHeader("NewestPrice", "最新股价", 100));
            table.Columns.Add(new GALMEZA.UI.Core.Controls.DrwTable<T>.ColumnHeader("CostPrice", "成本股价", 100));
            table.Columns.Add(new GALMEZA.UI.Core.Controls.DrwTable<T>.ColumnHeader("MarketValue", "市值", 100));
            table.Columns.Add(new GALMEZA.UI.Core.Controls.DrwTable<T>.ColumnHeader("AssetBalance", "盈亏", 100));
            table.Columns.Add(new GALMEZA.UI.Core.Controls.DrwTable<T>.ColumnHeader("AssetBalanceRatio", "盈亏比例", 100));
        }
        /// <summary>
        /// Init later inserts the operation column at index 2, and the handlers use the shifted
        /// indices. Price, volume and auto-sell are custom drawn so their editors can sit in the
        /// cells.
        /// </summary>
        void AddCurrEntrustCol<T>(DrwTable<T> table)
        {
            table.Columns.Add(new GALMEZA.UI.Core.Controls.DrwTable<T>.ColumnHeader("Name", "股票名称", 90));
            table.Columns.Add(new GALMEZA.UI.Core.Controls.DrwTable<T>.ColumnHeader("Symbol", "股票代码", 90));
            table.Columns.Add(new GALMEZA.UI.Core.Controls.DrwTable<T>.ColumnHeader("SideDesc", "方向", 66));
            table.Columns.Add(new GALMEZA.UI.Core.Controls.DrwTable<T>.ColumnHeader("EntrustPrice", "价格", 136) { IsDrawCustom = true });
            table.Columns.Add(new GALMEZA.UI.Core.Controls.DrwTable<T>.ColumnHeader("EntrustVolume", "数量", 130) { IsDrawCustom = true });
            table.Columns.Add(new GALMEZA.UI.Core.Controls.DrwTable<T>.ColumnHeader("EntrustState", "状态", 80));
            table.Columns.Add(new GALMEZA.UI.Core.Controls.DrwTable<T>.ColumnHeader("EntrustId", "单号", 90));
            table.Columns.Add(new GALMEZA.UI.Core.Controls.DrwTable<T>.ColumnHeader("EntrustTimeStr", "时间", 90));
            table.Columns.Add(new GALMEZA.UI.Core.Controls.DrwTable<T>.ColumnHeader("EntrustType", "类型", 90));
            table.Columns.Add(new GALMEZA.UI.Core.Controls.DrwTable<T>.ColumnHeader("AutoSellShowStr", "自动卖出", 140) { IsDrawCustom = true });
        }

        /// <summary>
        /// 当日委托
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="table"></param>
        void AddEntrustCol<T>(DrwTable<T> table)
        {
            table.Columns.Add(new GALMEZA.UI.Core.Controls.DrwTable<T>.ColumnHeader("Name", "股票名称",100));
            table.Columns.Add(new GALMEZA.UI.Core.Controls.DrwTable<T>.ColumnHeader("Symbol", "股票代码", 100));
            table.Columns.Add(new GALMEZA.UI.Core.Controls.DrwTable<T>.ColumnHeader("DeliverPrice", "成交价格", 100));
            table.Columns.Add(new GALMEZA.UI.Core.Controls.DrwTable<T>.ColumnHeader("DeliverVolume", "成交数量", 100));
            table.Columns.Add(new GALMEZA.UI.Core.Controls.DrwTable<T>.ColumnHeader("SideDesc", "委托方向", 100));
            table.Columns.Add(new GALMEZA.UI.Core.Controls.DrwTable<T>.ColumnHeader("EntrustPrice", "委托价格",  100));
            table.Columns.Add(new GALMEZA.UI.Core.Controls.DrwTable<T>.ColumnHeader("EntrustVolume", "委托数量",  100));
            table.Columns.Add(new GALMEZA.UI.Core.Controls.DrwTable<T>.ColumnHeader("EntrustState", "状态", 100));
            table.Columns.Add(new GALMEZA.UI.Core.Controls.DrwTable<T>.ColumnHeader("EntrustId", "委托单号", 100));
            table.Columns.Add(new GALMEZA.UI.Core.Controls.DrwTable<T>.ColumnHeader("EntrustTimeStr", "委托时间",  100));
            table.Columns.Add(new GALMEZA.UI.Core.Controls.DrwTable<T>.ColumnHeader("EntrustType", "委托类型", 100));
        }
        /// <summary>
        /// 当日成交,历史成交委托
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="table"></param>
        void AddDeliverList<T>(DrwTable<T> table)
        {
            table.Columns.Add(new GALMEZA.UI.Core.Controls.DrwTable<T>.ColumnHeader("Name", "股票名称", 100));
            table.Columns.Add(new GALMEZA.UI.Core.Controls.DrwTable<T>.ColumnHeader("Symbol", "股票代码", 100));
            table.Columns.Add(new GALMEZA.UI.Core.Controls.DrwTable<T>.ColumnHeader("SideDesc", "委托方向", 100));
            table.Columns.Add(new GALMEZA.UI.Core.Controls.DrwTable<T>.ColumnHeader("DeliverPrice", "成交价格", 100));
            table.Columns.Add(new GALMEZA.UI.Core.Controls.DrwTable<T>.ColumnHeader("DeliverVolume", "成交数量", 100));
            table.Columns.Add(new GALMEZA.UI.Core.Controls.DrwTable<T>.ColumnHeader("DeliverBalance", "交易金额", 100));
            table.Columns.Add(new GALMEZA.UI.Core.Controls.DrwTable<T>.ColumnHeader("DeliverTime", "成交时间", 100));
            table.Columns.Add(new GALMEZA.UI.Core.Controls.DrwTable<T>.ColumnHeader("State", "状态", 100));
            table.Columns.Add(new GALMEZA.UI.Core.Controls.DrwTable<T>.ColumnHeader("EntrustId", "委托单号", 100));
            table.Columns.Add(new GALMEZA.UI.Core.Controls.DrwTable<T>.ColumnHeader("Fee", "交易费", 100));
        }

        /// <summary>
        /// 止盈止损
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="table"></param>
        void AddTakeProStopLossList<T>(DrwTable<T> table)
        {

            table.Columns.Add(new GALMEZA.UI.Core.Controls.DrwTable<T>.ColumnHeader("Name", "名称", 100));
            table.Columns.Add(new GALMEZA.UI.Core.Controls.DrwTable<T>.ColumnHeader("Symbol", "合约", 105));
            table.Columns.Add(new GALMEZA.UI.Core.Controls.DrwTable<T>.ColumnHeader("BuyOrSell", "方向", 100));
            table.Columns.Add(new GALMEZA.UI.Core.Controls.DrwTable<T>.ColumnHeader("ConditionType", "类型", 100));
            table.Columns.Add(new GALMEZA.UI.Core.Controls.DrwTable<T>.ColumnHeader("Status", "状态", 100));
            table.Columns.Add(new GALMEZA.UI.Core.Controls.DrwTable<T>.ColumnHeader("Operation", "操作", 100) { IsDrawCustom = true });
            table.Columns.Add(new GALMEZA.UI.Core.Controls.DrwTable<T>.ColumnHeader("ID", "订单号", 100));
            table.Columns.Add(new GALMEZA.UI.Core.Controls.DrwTable<T>.ColumnHeader("TriggerPrice", "触发价", 100));
            table.Columns.Add(new GALMEZA.UI.Core.Controls.DrwTable<T>.ColumnHeader("CostPrice", "成本价格", 100));
            table.Columns.Add(new GALMEZA.UI.Core.Controls.DrwTable<T>.ColumnHeader("Lots", "数量", 100));
            table.Columns.Add(new GALMEZA.UI.Core.Controls.DrwTable<T>.ColumnHeader("ProfitRadioDisplay", "盈亏比例", 100));
            table.Columns.Add(new GALMEZA.UI.Core.Controls.DrwTable<T>.ColumnHeader("StockProfitAmountDisplay", "盈亏金额", 100));
        }

        /// <summary>
        /// The area handed in is inset to leave room for the header: an 800x400 rectangle becomes
        /// (2, 58, 796, 338). The tab control lays itself out in that area, and the tables draw in
        /// its page area.
        /// </summary>
        public override void Draw(Graphics g, Rectangle rect)
        {
            base.ClientRectangle = rect;
            rect = new Rectangle(2, 58, rect.Width - 4, rect.Height - 60-2);
            drwTbCtrl.Draw(g, rect);

            var rContent = drwTbCtrl.PageArea;
            focusDefTextBox.Draw(new Rectangle(2, rect.Height - 20, 1, 1));
            // Skips table drawing while the page area is 10 px or smaller in either direction, for
            // example while the window is being shrunk.
            if (rContent.Width > 10 && rContent.Height > 10)
            {
                rContent.Y = rContent.Y + 2;
                rContent.Height = rContent.Height - 2;
                // Reserves room under the table for its action button. With 26 px rows the content
                // loses 32 px here, plus 2 px at the top.
                rContent.Height = rContent.Height - tbCancelList.RowHeight - 6;
                // Every tab is offered the same rectangle, and each call draws only when its
                // button is focused, so only the active tab paints.
                TableDrawBtnBottom(btnTabPositon, tbPostion, g, rContent ,btnTakeProfitStopLoss);
                TableDrawBtnBottom(btnTabCancelList, tbCancelList, g, rContent, btnFullCancel);
                TableDraw(btnTabRealEntrustList, tbRealEntrustList, g, rContent);

                TableDraw(btnTabTakeProfitStopLossList, tbTakeProfitStopLossList, g, rContent);
                ConditionDraw(btnTabConditionList, g, rContent);
                TableDraw(btnTabRealDeliverList, tbRealDeliverList, g, rContent);

                TableDraw(btnTabHistoryDeliverList, tbHistoryDeliverList, g, rContent);
                // The filter list is drawn last so it sits on top of the table.
                if (listBox.Visible)
                {
                    var rectBox = listBoxRectangle;
                    listBox.Draw(g,rectBox);
                }
            }

        }

        /// <summary>
        /// The condition tab hides every other table's columns and then lets CmptConditionInfo draw
        /// its own table.
        /// </summary>
        void ConditionDraw(DrwButton btn, Graphics g, Rectangle rect)
        {
            if (btn.Focused)
            {
                SetTabelVisiableFalse();
                conditionInfo.tbConditionOrder.Columns.Visiable = true;
                conditionInfo.Draw(g, rect);
            }
        }

        /// <summary>
        /// Hides the columns of every table, so only the table about to draw shows its own.
        /// </summary>
        void SetTabelVisiableFalse()
        {
            tbPostion.Columns.Visiable = false;
            tbCancelList.Columns.Visiable = false;
            tbRealDeliverList.Columns.Visiable = false;
            tbRealEntrustList.Columns.Visiable = false;
            tbHistoryDeliverList.Columns.Visiable = false;
            tbTakeProfitStopLossList.Columns.Visiable = false;
            conditionInfo.tbConditionOrder.Columns.Visiable = false;
        }

        /// <summary>
        /// Also records the table's scroll helper. The action button is 104x26, placed 8 px from
        /// the panel's bottom-right corner: for an 800x400 client area at the origin it sits at
        /// (688, 366).
        /// </summary>
        void TableDrawBtnBottom<T>(DrwButton btn, DrwTable<T> tab, Graphics g, Rectangle rect,DrwButton operationBtn)
        {
            if (btn.Focused)
            {
                SetTabelVisiableFalse();
                tab.Columns.Visiable = true;
                tab.Draw(g, rect);
                funScrollY = tab.ScrollY;
                operationBtn.Draw(g, new Rectangle(ClientRectangle.Right - 104 - 8, ClientRectangle.Bottom - 26 - 8, 104, 26));
            }
        }

        void TableDraw<T>(DrwButton btn, DrwTable<T> tab, Graphics g, Rectangle rect)
        {
            if (btn.Focused)
            {
                SetTabelVisiableFalse();
                tab.Columns.Visiable = true;
                tab.Draw(g, rect);
                funScrollY = tab.ScrollY;
            }
        }

        /// <summary>
        /// A press on the thumb starts a drag and stores where on the thumb it was grabbed. A press
        /// in the scroll strip along the right edge scrolls one step toward the press, passing true
        /// when the press is above the thumb.
        /// </summary>
        private void Control_MouseDown(object sender, MouseEventArgs e)
        {
            if (funScrollY != null)
            {
                cyScrollDrag = 0;
                if (funScrollY.ScrollRect.Contains(e.Location))
                {
                    cyScrollDrag = e.Y - funScrollY.ScrollRect.Top;
                    return;
                }
                if (funScrollY.ClientRectangle.Contains(e.Location))
                {
                    if (e.X >= funScrollY.ClientRectangle.Width - funScrollY.ScrollWidth)
                    {
                        funScrollY.Scroll(e.Y < funScrollY.ScrollRect.Top);
                    }
                }
            }
        }
        /// <summary>
        /// While the mouse is captured and a drag is active, the thumb follows the pointer and is
        /// clamped to the track. Example: y 150, top padding 20 and grab offset 10 give 120; with a
        /// 300 px track and a 60 px thumb the limit is 240, so 120 is used. Releasing capture ends
        /// the drag.
        /// </summary>
        private void Control_MouseMove(object sender, MouseEventArgs e)
        {
            if (Control.Capture)
            {
                if (cyScrollDrag > 0)
                {
                    if (e.Y > funScrollY.ClientRectangle.Top && e.Y < funScrollY.ClientRectangle.Bottom)
                    {
                        var yScroll = Math.Min(Math.Max(0, e.Y - funScrollY.Padding.Top - cyScrollDrag), funScrollY.Height - funScrollY.ScrollRect.Height);
                        funScrollY.Scroll(yScroll);
                    }
                }
            }
            else
            {
                cyScrollDrag = 0;
            }
        }
        /// <summary>
        /// Wheel input scrolls only when the content is taller than the view and the pointer is
        /// over the table; a positive delta passes true. The open-orders table is repainted
        /// afterwards so its editors follow the rows.
        /// </summary>
        private void Control_MouseWheel(object sender, MouseEventArgs e)
        {
            if (funScrollY != null)
            {
                if (funScrollY.TotalHeight > funScrollY.Height && funScrollY.ClientRectangle.Contains(e.Location))
                {
                    funScrollY.Scroll(e.Delta > 0);
                }
                if (btnTabCancelList.Focused)
                {
                    tbCancelList.Invalidate();
                }
            }

        }

        /// <summary>
        /// 持仓列表
        /// </summary>
        public void RefreshPosition()
        {
            // This only sends the request. The table is rebound by the PostionDataChange handler
            // wired in Init.
            CurrentInfo.Instance.RefreshPosition();
        }
        private void GetPosition(object obj, object obj2)
        {
            var result = obj as List<Position>;
            tbPostion.DataSource = result;
            CalcPosCount();
            tosSubscribeResult = market.SubscribeMsg(ReceiveTos, GALMEZA.Service.Model.MarketType.HK, string.Join(",", result.Select(p => p.Symbol)), GALMEZA.Service.Model.MsgType.TOS, tosSubscribeResult);
        }

        /// <summary>
        /// 接收最新股价数据，并更新持仓最新股价
        /// </summary>
        public void ReceiveTos(object obj, object obj2)
        {
            var symbol = obj2 as string;
            foreach (var tos in (List<Tos>)obj)
            {
                var pos = tbPostion.DataSource.FirstOrDefault(p => p.Symbol.Equals(symbol));
                if (pos != null)
                {
                    pos.NewestPrice = decimal.Parse(tos.Price);
                }
            }
        }
        /// <summary>
        /// 当前挂单
        /// </summary>
        public void RefreshCancelList()
        {
            // Request only; the CancelListDataChange handler rebinds, filters and recounts.
            CurrentInfo.Instance.RefreshCancelList();
        }
        public void RefreshRealEntrust()
        {
            // Request only; the RealEntrustDataChange handler replaces the table's data source.
            CurrentInfo.Instance.RefreshRealEntrust();
        }
        /// <summary>
        /// 当日成交
        /// </summary>
        public void RefreshRealDeliver()
        {
            CurrentInfo.Instance.RefreshRealDeliver();
        }

        /// <summary>
        /// 历史成交
        /// </summary>
        public void RefreshHistoryDeliver()
        {
            CurrentInfo.Instance.RefreshHistoryDeliver();
        }

        /// <summary>
        /// 自动计算持仓成本股价
        /// </summary>
        async void CalcPosCount()
        {
            // Runs on a thread-pool thread and writes CostPrice straight into the bound Position
            // objects, then requests a repaint. Only positions whose cost is zero or less are
            // filled in.
            await Task.Run(() =>
            {
                if (tbPostion.DataSource != null)
                {
                    for (int i = 0; i < tbPostion.DataSource.Count(); i++)
                    {
                        var pos = tbPostion.DataSource.ElementAt(i);
                        if (pos.CostPrice <= 0)
                        {
                            var posQty = 0;
                            var posCost = 0M;
                            if (tbRealDeliverList.DataSource != null)
                            {
                                // Today's fills for the symbol are replayed in list order. Buys
                                // add the amount plus CalcFee, sells subtract it and count their
                                // volume as negative. The replay stops once the running volume
                                // equals the position's volume.
                                foreach (var item in tbRealDeliverList.DataSource.Where(p => p.Symbol.Equals(pos.Symbol)))
                                {
                                    var qty = item.DeliverVolume;
                                    if ("买".Equals(item.BuyOrSell))
                                    {
                                        posCost += (item.DeliverBalance + CalcFee(item.DeliverBalance));
                                    }
                                    else
                                    {
                                        posCost -= (item.DeliverBalance + CalcFee(item.DeliverBalance));
                                        qty = -qty;
                                    }
                                    posQty += qty;
                                    if (posQty == pos.Volume)
                                    {
                                        // Example: a position of 200 built from two buys. The
                                        // first is 100 for 1000, costing 1006.58 with its fee. The
                                        // second is 100 for 1200, costing 1206.795394. The total
                                        // is 2213.375394, and 2213.375394 / 200 formats to
                                        // 11.0669.
                                        pos.CostPrice = decimal.Parse((posCost / posQty).ToString("0.00##"));
                                        break;
                                    }
                                }
                            }

                            // If today's fills do not reach the position volume, history fills
                            // continue from the running totals left by the pass above. They are
                            // taken in descending order of the first eight characters of
                            // QueryParamStr, then of DeliverTime.
                            if (pos.CostPrice <= 0 && tbHistoryDeliverList.DataSource != null)
                            {
                                foreach (var item in tbHistoryDeliverList.DataSource.Where(p => p.Symbol.Equals(pos.Symbol)).OrderByDescending(p => p.QueryParamStr.Substring(0, 8)).ThenByDescending(p => p.DeliverTime))
                                {
                                    var qty = item.DeliverVolume;
                                    if ("买".Equals(item.BuyOrSell))
                                    {
                                        posCost += (item.DeliverBalance + CalcFee(item.DeliverBalance));
                                    }
                                    else
                                    {
                                        posCost -= (item.DeliverBalance + CalcFee(item.DeliverBalance));
                                        qty = -qty;
                                    }
                                    posQty += qty;
                                    if (posQty == pos.Volume)
                                    {
                                        pos.CostPrice = decimal.Parse((posCost / posQty).ToString("0.00##"));
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    Invalidate();
                }
            });
        }


        /// <summary>
        /// Tiered charge on an amount: a base of 6.5, a flat rate on the first 1000, a higher rate
        /// up to 110000, and that rate plus a surcharge above it. Examples: 500 gives 6.54; 2000
        /// gives 6.5 + 0.08 + 1.07697 = 7.65697; 120000 gives 6.58 + 117.38973 + 11.2697 =
        /// 135.23943. Zero gives 6.5, and any negative amount gives 0.
        /// </summary>
        public static decimal CalcFee(decimal cost)
        {
            decimal fee = 0.008M / 100;
            decimal tier1 = 0.107697M / 100;
            decimal tier2 = 0.005M / 100;
            decimal charge = 6.5M;
            if (cost < 0)
            {
                charge = 0;
            }
            else if (cost <= 1000)
            {
                charge = charge + cost * fee;
            }
            else if (cost <= 110000)
            {
                charge = charge + 1000 * fee + (cost - 1000) * tier1;
            }
            else
            {
                charge = charge + 1000 * fee + (109000) * tier1 + (cost - 110000) * (tier1 + tier2);
            }
            return charge;
        }

        /// <summary>
        /// Hides the columns listed under each table key. The keys are the same ones GetIndex
        /// produces, and unknown keys are ignored. It only sets IsVisiable to false; nothing here
        /// shows a column again.
        /// </summary>
        public void ResetTBCol(System.Collections.Generic.Dictionary<string, IEnumerable<int>> keyValuePairs)
        {
            foreach (var item in keyValuePairs)
            {
                var name = item.Key;
                switch (name)
                {
                    case "Position":
                        foreach (var index in item.Value)
                        {
                            this.tbPostion.Columns[index].IsVisiable = false;

                        }
                        break;
                    case "Cancel":
                        foreach (var index in item.Value)
                        {
                            this.tbCancelList.Columns[index].IsVisiable = false;
                        }
                        break;
                    case "RealDeliver":
                        foreach (var index in item.Value)
                        {
                            this.tbRealDeliverList.Columns[index].IsVisiable = false;
                        }
                        break;
                    case "RealEntrust":
                        foreach (var index in item.Value)
                        {
                            this.tbRealEntrustList.Columns[index].IsVisiable = false;
                        }
                        break;
                    case "HistoryDeliver":
                        foreach (var index in item.Value)
                        {
                            this.tbHistoryDeliverList.Columns[index].IsVisiable = false;
                        }
                        break;
                    case "TakeProfitStopLoss":
                        foreach (var index in item.Value)
                        {
                            this.tbTakeProfitStopLossList.Columns[index].IsVisiable = false;
                        }
                        break;
                    case "ConditionOrder":
                        foreach (var index in item.Value)
                        {
                            this.conditionInfo.tbConditionOrder.Columns[index].IsVisiable = false;
                        }
                        break;

                }

            }
        }

        /// <summary>
        /// 获取 Drwtable 列对应index。
        /// </summary>
        public Dictionary<string, IEnumerable<int>> GetIndex(bool isVisible = false)
        {

            // Gathers, per table, the column indices GetVisibleColIdx returns for the flag.
            // ToArray materialises them, so later column changes do not alter the result.
            // ConditionOrder is added only when conditionInfo exists.
            var dic = new Dictionary<string, IEnumerable<int>>()
            {
                //获取各个表格的列对应index
                { "Position",this.tbPostion.Columns.GetVisibleColIdx(isVisible).ToArray() },
                { "Cancel",this.tbCancelList.Columns.GetVisibleColIdx(isVisible).ToArray() },
                { "RealDeliver",this.tbRealDeliverList.Columns.GetVisibleColIdx(isVisible).ToArray() },
                { "RealEntrust",this.tbRealEntrustList.Columns.GetVisibleColIdx(isVisible).ToArray() },
                { "HistoryDeliver",this.tbHistoryDeliverList.Columns.GetVisibleColIdx(isVisible).ToArray() },
                { "TakeProfitStopLoss",this.tbTakeProfitStopLossList.Columns.GetVisibleColIdx(isVisible).ToArray() },
            };
            if (conditionInfo != null)
            {
                dic.Add("ConditionOrder", this.conditionInfo.tbConditionOrder.Columns.GetVisibleColIdx(isVisible).ToArray());

            }
            return dic;

        }

        /// <summary>
        /// Maps "0" to "6" onto the seven tabs in the order positions, open orders, today's fills,
        /// today's orders, take-profit, history fills and conditions. Any other string does
        /// nothing.
        /// </summary>
        public void drwTable(string index)
        {
            switch (index)
            {

                case "0":
                    TabPositon();
                    break;
                case "1":
                    TabCancelList();
                    break;
                case "2":
                    TabRealDeliverList();
                    break;
                case "3":
                    TabRealEntrustList();
                    break;
                case "4":
                    TabTakeProfitStopLossList();
                    break;
                case "5":
                    TabHistoryDeliverList();
                    break;
                case "6":
                    TabConditionOrderList();
                    break;
            }
        }

        public void TabPositon()
        {
            // Switching to positions also requests a fresh position list; the tab strip is then
            // repainted.
            SetFocusedTable(btnTabPositon, tbPostion);
            flag = 0;
            RefreshPosition();
            drwTbCtrl.Invalidate();
        }

        public void TabCancelList()
        {
            // Switching to open orders requests a fresh list. It does not hide the editors, which
            // this tab draws.
            SetFocusedTable(btnTabCancelList, tbCancelList);
            flag = 1;
            RefreshCancelList();
            drwTbCtrl.Invalidate();
        }

        public void TabRealDeliverList()
        {
            SetFocusedTable(btnTabRealDeliverList, tbRealDeliverList);
            flag = 2;
            RefreshRealDeliver();
            drwTbCtrl.Invalidate();
        }

        public void TabRealEntrustList()
        {
            SetFocusedTable(btnTabRealEntrustList, tbRealEntrustList);
            flag = 3;
            RefreshRealEntrust();
            drwTbCtrl.Invalidate();
        }

        public void TabTakeProfitStopLossList()
        {
            SetFocusedTable(btnTabTakeProfitStopLossList, tbTakeProfitStopLossList);
            flag = 4;
            // Counts untriggered STOCK-market conditions on each switch. No data is requested; the
            // list is kept current by ConditionChange.
            profitLossCount = this.conditionService.AllCondition.Count(m => m.Status == ConditionStatus.UnTrigger && m.MarketType == GALMEZA.Service.Trade.Abstract.Enum.ConditionMarketType.STOCK );
            drwTbCtrl.Invalidate();
        }

        public void TabHistoryDeliverList()
        {
            // The history and condition tabs switch without requesting data. History fills are
            // fetched in Init and in SetVisiable.
            SetFocusedTable(btnTabHistoryDeliverList, tbHistoryDeliverList);
            flag = 5;
            drwTbCtrl.Invalidate();
        }

        public void TabConditionOrderList()
        {
            SetFocusedTable(btnTabConditionList, conditionInfo.tbConditionOrder);
            flag = 6;
            drwTbCtrl.Invalidate();
        }

        public void Dispose()
        {
            // Releases the TOS price subscription held in tosSubscribeResult.
            market.UnsubscribMsg(tosSubscribeResult);
        }

        private IEnumerable<TakeProfitStopLoss> ConvertTakeProfitStopLoss(IEnumerable<Condition> condition)
        {
            // Also updates the take-profit tab title with the number of untriggered conditions,
            // for example "止盈止损(2)".
            this.SetTabTxt(condition.Count(item => item.Status == ConditionStatus.UnTrigger), "止盈止损", this.btnTabTakeProfitStopLossList);
            // A positive volume is labelled long-close and any other volume short-close. The
            // projection is lazy LINQ, so the mapping runs again each time the result is
            // enumerated.
            var result = condition.Select(item => new TakeProfitStopLoss
            {
                Name = item.Name,
                Symbol = item.Symbol,
                BuyOrSell = item.Volume > 0 ? "多平" : "空平",
                ConditionType = item.ConditionType.GetDescription(),
                Status = item.Status.GetDescription(),
                ID = item.ID,
                TriggerPrice = item.TriggerPrice.Value,
                Lots = item.Count,
                CostPrice = item.CostPrice.Value,
                InitMargin = 1,
                ContractSize = 1,
                CommodityTickSize = 1,
                OrderTime = item.TriggerTime,
                ProfitRadioDisplay = item.ProfitLossRadio
            });
            if (result != null)
            {

                // Sorts by the status description text, then by trigger time with the newest
                // first.
                result = result.OrderBy(m => m.Status).ThenByDescending(m => m.OrderTime);
            }
            return result;
        }

        private void SetTabTxt(int count, string titleText, DrwButton tabDrwButton)
        {
            // A count of 3 with "当前挂单" gives "当前挂单(3)". A count of 0 or less leaves the bare
            // title.
            tabDrwButton.Text = count > 0 ? $"{titleText}({count})" : titleText;
            tabDrwButton.Invalidate();
        }

        /// <summary>
        /// Shortcut action with no default key (Keys.None). It commits pending edits in the price,
        /// volume and auto-sell editors, in that order, and then returns focus to the hidden text
        /// box. Any exception stops the remaining commits and is logged at Info level.
        /// </summary>
        [ShortCutObject("提交改单、自动卖出", Keys.None, "快速提交改单", "交易快捷键")]
        private void CommitChangeOrder()
        {
            try
            {
                this.cmptChangeOrderTextBox.CommitSelectEntrust();
                this.cmptChangeOrderVolTextBox.CommitSelectEntrust();
                this.cmptAutoSellPriceTextBox.CommitSelectEntrust();
                focusDefTextBox.Focus();
            }
            catch (Exception ex)
            {
                GALMEZA.Common.Logs.Logger.Singleton.Info($"股票快键键买异常" + ex.Message);
            }
        }

        /// <summary>
        /// Discards pending edits in all three editors. An exception in one skips the ones after it
        /// and is logged.
        /// </summary>
        [ShortCutObject("撤销改单、自动卖出", Keys.None, "快速撤销改单", "交易快捷键")]
        private void CancelChangeOrder()
        {
            try
            {
                this.cmptChangeOrderTextBox.CancelWaitCommit();
                this.cmptChangeOrderVolTextBox.CancelWaitCommit();
                this.cmptAutoSellPriceTextBox.CancelWaitCommit();
            }
            catch (Exception ex)
            {
                GALMEZA.Common.Logs.Logger.Singleton.Info($"股票快键键买异常" + ex.Message);
            }
        }

    }
}
