/*
 * Shows futures trading information as six tabbed, custom-drawn tables: positions, pending orders,
 * today's fills, today's orders, take-profit/stop-loss conditions and historical fills. The
 * FuturesCurrentInfo singleton raises change events, and their handlers replace a table's
 * DataSource, update the tab's count text and repaint. The Refresh methods only ask that singleton
 * to query again, so new data always comes back through those events. Draw paints just the focused
 * tab's table and keeps that table's scroll model, which the mouse handlers then drive. Cancels go
 * to TradeMsg as UnOrder messages after a confirm dialog, and the clock blocks auction orders
 * during their matching window.
 */
using Grpc.Core;
using Newtonsoft.Json;
using GALMEZA.Common;
using GALMEZA.Common.Logs;
using GALMEZA.Control.Bar;
using static GALMEZA.Control.Bar.BarFactory;
using GALMEZA.Control.Mask;
using GALMEZA.Service;
using GALMEZA.Service.DataExport;
using GALMEZA.Service.Model;
using GALMEZA.Service.VTrade;
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Controls;
using GALMEZA.UI.Core.Forms;
using GALMEZA.UI.Core.ExtendEventArgs;
using GALMEZA.UI.ViewModel;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using VTradePro;
using VTradePro.App_Code.Resources;
using VTradePro.FrmCommon;
using VTradePro.FrmFutures;
using VTradePro.Global;
using static GALMEZA.Common.Extends.EnumDescription;
using Service = GALMEZA.Service;
using Condition = GALMEZA.Service.Trade.Abstract.Condition;
using ConditionStatus = GALMEZA.Service.Trade.Abstract.ConditionStatus;
using PgEnum = GALMEZA.Service.Trade.Abstract.Enum;

namespace VTradePro.UI.Component.CmptTradeInfo
{
    /// <summary>
    /// Implements IDisposable only to release the TOS market subscription that GetPosition keeps.
    /// </summary>
    internal class CmptTradeInfoFutures : AModule, IDisposable
    {
        /// <summary>
        /// Records whether the position-click, pending-click and cancel-all handlers are attached,
        /// so that SetVisiable(true) does not attach them a second time. Init attaches them, and
        /// the constructor then sets this to true.
        /// </summary>
        private bool isAddClick = false;

        /// <summary>
        /// Showing turns on header column selection, attaches the click handlers once, and marks
        /// only the focused tab's table as HadShown before refreshing its data. Hiding clears
        /// HadShown on every table and detaches the handlers. HadShown is what gates
        /// tbPostion_CellMouseClick.
        /// </summary>
        public void SetVisiable(bool value)
        {
            tbPostion.Columns.IsHeaderSelectCol = value;
            tbCancelList.Columns.IsHeaderSelectCol = value;
            tbRealDeliverList.Columns.IsHeaderSelectCol = value;
            tbRealEntrustList.Columns.IsHeaderSelectCol = value;
            tbHistoryDeliverList.Columns.IsHeaderSelectCol = value;
            tbTakeProfitStopLossList.Columns.IsHeaderSelectCol = value;

            if (value)
            {
                if (!isAddClick)
                {
                    isAddClick = true;
                    tbPostion.CellMouseClick += new EventHandler<TableCellMouseClickEventArgs<Service.Model.Position>>(tbPostion_CellMouseClick);
                    tbCancelList.CellMouseClick += new EventHandler<TableCellMouseClickEventArgs<Service.Model.Entrust>>(tbCancelList_CellMouseClick);
                    btnFuturesFullCancel.Click += CancleAll;
                }
                // Only the focused tab is refreshed. The take-profit/stop-loss tab has no refresh
                // call, because its rows are rebuilt from conditionService.ConditionChange.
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
            }
            else
            {
                // With HadShown false on every table, position clicks are ignored until the panel
                // is shown again or a tab is focused.
                tbPostion.Columns.HadShown = false;
                tbCancelList.Columns.HadShown = false;
                tbRealDeliverList.Columns.HadShown = false;
                tbRealEntrustList.Columns.HadShown = false;
                tbHistoryDeliverList.Columns.HadShown = false;
                tbTakeProfitStopLossList.Columns.HadShown = false;

                isAddClick = false;
                tbPostion.CellMouseClick -= new EventHandler<TableCellMouseClickEventArgs<Service.Model.Position>>(tbPostion_CellMouseClick);
                tbCancelList.CellMouseClick -= new EventHandler<TableCellMouseClickEventArgs<Service.Model.Entrust>>(tbCancelList_CellMouseClick);
                btnFuturesFullCancel.Click -= CancleAll;
            }

            Invalidate();
        }

        /// <summary>
        /// Icons are scaled to 15x15 bitmaps. The first three are the normal, alternate and hover
        /// states of the delete icon used by the cancel and condition columns. bmpDelForbit marks
        /// auction orders that can no longer be cancelled.
        /// </summary>
        Bitmap bmpCnlListDel = new Bitmap(ProRes.icon_cnllst_del2, 15, 15);
        Bitmap bmpCnlListDelMo = new Bitmap(ProRes.icon_cnllst_del_mo2, 15, 15);
        Bitmap bmpCnlListDelSelect = new Bitmap(ProRes.icon_cnllst_del_select, 15, 15);
        Bitmap bmpDelForbit = new Bitmap(ProRes.icon_48_del_forbid, 15, 15);
        /// <summary>
        /// Set in Init to HsTradeFuturesClient.Instance; both single and bulk cancel requests go
        /// through its GetMsg.
        /// </summary>
        GALMEZA.Service.VTrade.ITradeMsg TradeMsg { get; set; }
        /// <summary>
        /// CancleAll and ShowTakeProfitStopLossFrm act only when this is BarType.FUTURES_HK.
        /// </summary>
        public BarFactory.BarType barType { get; set; }
        /// <summary>
        /// Confirm text for cancel-all. concelMsg is rebuilt on each cancel-cell click so that it
        /// names the order's symbol.
        /// </summary>
        string concelAllMsg = "请确认是否全部撤单?";
        string concelMsg = null;
        /// <summary>
        /// 持仓期货代码列表
        /// </summary>
        private ConcurrentDictionary<string, GALMEZA.FutureMarket.Protubuf.FutureInfo> DicFutureInfos = new ConcurrentDictionary<string, GALMEZA.FutureMarket.Protubuf.FutureInfo>();

        /// <summary>
        /// The services are stored before Init because Init's handlers and the initial condition
        /// table read conditionService. An Init failure is logged rather than thrown. clock is
        /// assigned only after Init, so it is there for the draw and click callbacks that call
        /// IsOverMakeMatch but not for Init itself.
        /// </summary>
        public CmptTradeInfoFutures(Control control, VTradePro.Global.IClock clock, GALMEZA.Service.Trade.Abstract.IConditionService conditionService, GALMEZA.Service.Market.IFuturesMarketService futuresMarketService, GALMEZA.Service.Storage.ISymbolDataService symbolDataService) : base(control)
        {
            this.conditionService = conditionService;
            this.futuresMarketService = futuresMarketService;
            this.symbolDataService = symbolDataService;
            try
            {
                Init();
                isAddClick = true;
            }
            catch (Exception ex)
            {
                Logger.Singleton.Info("期货交易信息初始化异常：" + ex.Message);
            }
            tbPostion.SetScrollBar(true);
            tbCancelList.SetScrollBar(true);
            tbRealEntrustList.SetScrollBar(true);
            tbRealDeliverList.SetScrollBar(true);
            tbHistoryDeliverList.SetScrollBar(true);
            tbTakeProfitStopLossList.SetScrollBar(true);
            // Hovering the host control shows the scroll bars of all six tables, and leaving hides
            // them again.
            control.MouseLeave += Control_MouseLeave;
            control.MouseEnter += Control_MouseEnter;
            this.clock = clock;
        }
        private void Control_MouseEnter(object sender, EventArgs e)
        {
            // The ShowScrollBar flags are set first, and showTableScrollBar then applies them to
            // each table.
            tbPostion.ShowScrollBar = tbCancelList.ShowScrollBar = tbRealEntrustList.ShowScrollBar = tbRealDeliverList.ShowScrollBar =
                tbHistoryDeliverList.ShowScrollBar = tbTakeProfitStopLossList.ShowScrollBar = true;

            tbPostion.showTableScrollBar();
            tbCancelList.showTableScrollBar();
            tbRealEntrustList.showTableScrollBar();
            tbRealDeliverList.showTableScrollBar();
            tbHistoryDeliverList.showTableScrollBar();
            tbTakeProfitStopLossList.showTableScrollBar();
        }
        private void Control_MouseLeave(object sender, EventArgs e)
        {
            tbPostion.ShowScrollBar = tbCancelList.ShowScrollBar = tbRealEntrustList.ShowScrollBar = tbRealDeliverList.ShowScrollBar =
                  tbHistoryDeliverList.ShowScrollBar = tbTakeProfitStopLossList.ShowScrollBar = false;

            tbPostion.showTableScrollBar();
            tbCancelList.showTableScrollBar();
            tbRealEntrustList.showTableScrollBar();
            tbRealDeliverList.showTableScrollBar();
            tbHistoryDeliverList.showTableScrollBar();
            tbTakeProfitStopLossList.showTableScrollBar();
        }

        /// <summary>
        /// Builds the tabs and tables in a fixed order and binds each table to its
        /// FuturesCurrentInfo list and change event. It then wires the mask and the scroll mouse
        /// handlers, focuses the position tab and starts the first query of five lists. The
        /// condition table is filled directly from conditionService instead.
        /// </summary>
        void Init()
        {
            TradeMsg = HsTradeFuturesClient.Instance;
            market = GALMEZA.Service.Market.StockMarket.HsMarket.Instance;
            drwTbCtrl = new DrwTabControl(Control);
            drwTbCtrl.TabHeigth = 28;

            // The tab bar order is positions, pending orders, today's fills, today's orders,
            // conditions and history. drwTable's "0" to "4" indexes follow that order, except that
            // "2" selects today's fills and history has no index.
            btnTabPositon = new DrwButton(Control);
            btnTabPositon.Text = "持仓列表";
            // This is set true here, and SetFocusedTable at the end of Init makes the focus state
            // consistent across all tabs.
            btnTabPositon.Focused = true;
            Style.SetStyleToButtonTabItemCommon(btnTabPositon);
            drwTbCtrl.AddTab(btnTabPositon);
            btnTabPositon.Click += (s, e) =>
            {
                TabPositon();
            };

            // This button is not added as a tab. Draw paints it under the position table, and
            // clicking it opens the take-profit/stop-loss form for the selected position.
            btnTakeProfitStopLoss = new DrwButton(Control);
            btnTakeProfitStopLoss.Text = "止盈止损";
            btnTakeProfitStopLoss.Click += BtnTakeProfitStopLoss_Click;

            btnTabCancelList = new DrwButton(Control);
            btnTabCancelList.Text = "当前挂单";
            Style.SetStyleToButtonTabItemCommon(btnTabCancelList);
            drwTbCtrl.AddTab(btnTabCancelList);
            btnTabCancelList.Click += (s, e) =>
            {
                TabCancelList();
            };

            btnTabRealDeliverList = new DrwButton(Control);
            btnTabRealDeliverList.Text = "当日成交";
            Style.SetStyleToButtonTabItemCommon(btnTabRealDeliverList);
            drwTbCtrl.AddTab(btnTabRealDeliverList);
            btnTabRealDeliverList.Click += (s, e) =>
            {
                TabRealDeliverList();
            };

            btnTabRealEntrustList = new DrwButton(Control);
            btnTabRealEntrustList.Text = "当日委托";
            Style.SetStyleToButtonTabItemCommon(btnTabRealEntrustList);
            drwTbCtrl.AddTab(btnTabRealEntrustList);
            btnTabRealEntrustList.Click += (s, e) =>
            {
                TabRealEntrustList();
            };

            btnTabTakeProfitStopLossList = new DrwButton(Control);
            btnTabTakeProfitStopLossList.Text = "止盈止损";
            Style.SetStyleToButtonTabItemCommon(btnTabTakeProfitStopLossList);
            drwTbCtrl.AddTab(btnTabTakeProfitStopLossList);
            btnTabTakeProfitStopLossList.Click += (s, e) =>
            {
                TabTakeProfitStopLossList();
            };

            btnTabHistoryDeliverList = new DrwButton(Control);
            btnTabHistoryDeliverList.Text = "历史成交";
            Style.SetStyleToButtonTabItemCommon(btnTabHistoryDeliverList);
            drwTbCtrl.AddTab(btnTabHistoryDeliverList);
            btnTabHistoryDeliverList.Click += (s, e) =>
            {
                TabHistoryDeliverList();
            };

            #region 持仓列表
            // The two position events both replace the whole DataSource with the sender's list,
            // then show the count in the tab title, for example 持仓列表(3).
            tbPostion = new DrwTable<Service.Model.Position>(Control);
            InitTable(tbPostion);
            AddPositionCol(tbPostion);
            tbPostion.AllowUserToSelctedRows = true;
            tbPostion.AllowUserToSelctedRows = true;
            tbPostion.CellMouseClick += new EventHandler<TableCellMouseClickEventArgs<Service.Model.Position>>(tbPostion_CellMouseClick);
            tbPostion.CellDoubleMouseClick += TbPostion_CellDoubleMouseClick;
            tbPostion.DataSource = FuturesCurrentInfo.Instance.FPosition;
            FuturesCurrentInfo.Instance.FPostionDataChange += (s, e) =>
            {
                tbPostion.DataSource = s as List<Service.Model.Position>;
                SetTabTxt(tbPostion.DataSource.Count(), "持仓列表", btnTabPositon);
                tbPostion.Invalidate();
            };
            FuturesCurrentInfo.Instance.FPostionPriceDataChange += (s, e) =>
            {
                tbPostion.DataSource = s as List<Service.Model.Position>;
                SetTabTxt(tbPostion.DataSource.Count(), "持仓列表", btnTabPositon);
                tbPostion.Invalidate();
            };
            #endregion

            #region 当前挂单
            tbCancelList = new DrwTable<Entrust>(Control);
            InitTable(tbCancelList);
            AddCurrEntrustCol(tbCancelList);
            // Inserts a custom-drawn operation column at index 2, which shifts the later columns
            // right. tbCancelList_CellMouseClick reacts to ColumnIndex 2, so both must stay in
            // step.
            tbCancelList.Columns.Insert(2, new DrwTable<Entrust>.ColumnHeader("", "操作", 100, 0) { IsDrawCustom = true });
            // imgSize comes from RowHeight (26 from InitTable), and the icon is centred
            // horizontally in the cell, then moved 5 px right and 6 px down. Example: cell Left
            // 200, Width 100 gives x = 200 + 74/2 = 237 and the icon at 242. Auction orders past
            // matching get the forbid icon, and otherwise the hover icon shows when the mouse is
            // inside that rectangle. The empty string return means no text is drawn.
            tbCancelList.CustomDrawCell = (col, row, entrust, rctDrw, isSelected, g) =>
            {
                int imgSize = tbCancelList.RowHeight;
                int x = (int)(rctDrw.Left + (rctDrw.Width - imgSize) / 2f);
                int y = (int)rctDrw.Top;
                int imgSize2 = (int)tbCancelList.RowHeight;
                x = (int)(rctDrw.Left + (rctDrw.Width - imgSize2) / 2f);
                y = (int)rctDrw.Top;
                Rectangle rctIcon = new Rectangle(x + 5, y + 6, imgSize, (int)rctDrw.Height);
                Rectangle rctRes = new Rectangle(0, 0, imgSize, (int)rctDrw.Height);
                if (entrust.EntrustType.Contains("竞价") && IsOverMakeMatch(entrust.EntrustTime))
                {
                    g.DrawImage(bmpDelForbit, rctIcon, rctRes, GraphicsUnit.Pixel);
                }
                else if (rctIcon.Contains(Control.PointToClient(Control.MousePosition)))
                {
                    g.DrawImage(bmpCnlListDelSelect, rctIcon, rctRes, GraphicsUnit.Pixel);
                }
                else
                {
                    g.DrawImage(bmpCnlListDel, rctIcon, rctRes, GraphicsUnit.Pixel);
                }

                return String.Empty;
            };
            tbCancelList.CellMouseClick += new EventHandler<TableCellMouseClickEventArgs<Service.Model.Entrust>>(tbCancelList_CellMouseClick);
            tbCancelList.DataSource = FuturesCurrentInfo.Instance.FCancelList;
            // Each change logs the whole serialized pending list before binding it.
            FuturesCurrentInfo.Instance.FCancelListDataChange += (s, e) =>
            {
                Logger.Singleton.Info("绑定期货挂单" + JsonConvert.SerializeObject(s).ToString());
                tbCancelList.DataSource = s as List<Service.Model.Entrust>;
                SetTabTxt(tbCancelList.DataSource.Count(), "当前挂单", btnTabCancelList);
                tbCancelList.Invalidate();
            };
            // Drawn only under the pending-order table. Its Click is attached here and can also be
            // attached again or detached by SetVisiable.
            btnFuturesFullCancel = new DrwButton(Control);
            btnFuturesFullCancel.Text = "全部撤单";
            btnFuturesFullCancel.Click += CancleAll;
            #endregion
            #region 当日成交
            tbRealDeliverList = new DrwTable<Service.Model.Deliver>(Control);
            InitTable(tbRealDeliverList);
            AddDeliverList(tbRealDeliverList);
            tbRealDeliverList.DataSource = FuturesCurrentInfo.Instance.FRealDeliver;
            FuturesCurrentInfo.Instance.FRealDeliverDataChange += (s, e) =>
            {
                tbRealDeliverList.DataSource = s as List<Service.Model.Deliver>;
                tbRealDeliverList.Invalidate();
            };
            #endregion
            #region 当日委托
            tbRealEntrustList = new DrwTable<Entrust>(Control);
            InitTable(tbRealEntrustList);
            AddEntrustCol(tbRealEntrustList);
            tbRealEntrustList.DataSource = FuturesCurrentInfo.Instance.FRealEntrust;
            FuturesCurrentInfo.Instance.FRealEntrustDataChange += (s, e) =>
            {
                tbRealEntrustList.DataSource = s as List<Service.Model.Entrust>;
                tbRealEntrustList.Invalidate();
            };
            #endregion
            #region 历史成交
            tbHistoryDeliverList = new DrwTable<Service.Model.Deliver>(Control);
            InitTable(tbHistoryDeliverList);
            AddDeliverList(tbHistoryDeliverList);
            // The history table starts with an empty list, and this class never assigns it from an
            // event.
            tbHistoryDeliverList.DataSource = new List<Service.Model.Deliver>();

            // The id argument is ignored: every change rebuilds the rows from all FUTURES-market
            // conditions. The lambda reads tbTakeProfitStopLossList when the event fires, so it
            // updates the table created below.
            conditionService.ConditionChange += (_, id) =>
            {
                tbTakeProfitStopLossList.DataSource = ConvertTakeProfitStopLoss(conditionService.AllCondition.Where(m => m.MarketType == PgEnum.ConditionMarketType.FUTURES));
                tbTakeProfitStopLossList.Invalidate();
            };
            #endregion
            #region 止盈止损
            tbTakeProfitStopLossList = new DrwTable<TakeProfitStopLoss>(Control);
            InitTable(tbTakeProfitStopLossList);
            AddTakeProStopLossList(tbTakeProfitStopLossList);
            // Only column 5 (the Operation column from AddTakeProStopLossList) at row 0 or later
            // gets an icon. Untriggered conditions get the normal delete icon and every other
            // status gets the alternate one. Status is compared as its description string.
            tbTakeProfitStopLossList.CustomDrawCell = (row, col, model, rect, b, g) =>
            {
                var imagePoint = new PointF(rect.Location.X + rect.Width / 2 - bmpCnlListDel.Width / 2, rect.Location.Y + rect.Height / 2 - bmpCnlListDel.Height / 2);
                if (row >= 0 && col == 5)
                {
                    if (model.Status == ConditionStatus.UnTrigger.GetDescription())
                    {
                        g.DrawImage(bmpCnlListDel, imagePoint);
                    }
                    else
                    {
                        g.DrawImage(bmpCnlListDelMo, imagePoint);
                    }
                }
                return string.Empty;
            };
            // A click on column 5 cancels the condition only while its tab is focused and the
            // status description equals UnTrigger's. conditionService then raises ConditionChange,
            // which rebuilds this table.
            tbTakeProfitStopLossList.CellMouseClick += (_, rowInfo) =>
            {
                if (rowInfo.RowIndex >= 0 && rowInfo.ColumnIndex == 5 && btnTabTakeProfitStopLossList.Focused)
                {
                    if (rowInfo.Element.Status == ConditionStatus.UnTrigger.GetDescription())
                        conditionService.CancleOne(rowInfo.Element.ID);
                }
            };

            // First fill of the condition table. ConvertTakeProfitStopLoss also sets the tab title
            // count.
            tbTakeProfitStopLossList.DataSource = ConvertTakeProfitStopLoss(conditionService.AllCondition.Where(m => m.MarketType == PgEnum.ConditionMarketType.FUTURES));
            FuturesCurrentInfo.Instance.FHistoryDeliverDataChange +=
            (s, e) =>
            {
            };
            #endregion
            // The mask is added to the host's parent form, not to the host control.
            cmptMask = new PGMask();
            Control.FindForm().Controls.Add(cmptMask);
            // These three handlers scroll whichever table Draw painted last, through funScrollY.
            Control.MouseDown += Control_MouseDown;
            Control.MouseMove += Control_MouseMove;
            Control.MouseWheel += Control_MouseWheel;

            // Focus is set before the refreshes so that the change handlers repaint with the
            // position tab active.
            SetFocusedTable(btnTabPositon, tbPostion);
            RefreshPosition();
            RefreshCancelList();
            RefreshRealEntrust();
            RefreshRealDeliver();
            RefreshHistoryDeliver();
        }

        /// <summary>
        /// Acts only on the operation column of the focused pending tab, and auction orders inside
        /// their matching window are skipped. The hit area is a square whose side is the cell
        /// height, centred horizontally at the cell top. Example: Left 200, Width 100, Height 26
        /// gives the square (237, top, 26, 26). After Yes, the order id, price, volume and
        /// converted trade symbol go out as an UnOrder message. Any exception is logged, not
        /// thrown.
        /// </summary>
        private void tbCancelList_CellMouseClick(object sender, TableCellMouseClickEventArgs<Service.Model.Entrust> e)
        {
            try
            {
                if (btnTabCancelList.Focused && e.ColumnIndex == 2)
                {

                    if (e.Element.EntrustType.Contains("竞价") && IsOverMakeMatch(e.Element.EntrustTime))
                    {
                        return;
                    }
                    var cellRectangle = e.CellRectangle;
                    int x = (int)(cellRectangle.Left + (cellRectangle.Width - cellRectangle.Height) / 2f);
                    int y = (int)cellRectangle.Top;
                    int idx = (int)cellRectangle.Height;
                    Rectangle rctCancel = new Rectangle(x, y, idx, idx);
                    concelMsg = "请确认是否对 " + e.Element.Symbol + " 的委托进行撤单";
                    if (rctCancel.Contains(e.Location))
                    {
                        if (ShowConfirm(concelMsg) == DialogResult.Yes)
                        {
                            string result = SymbolConvert.ConvertToTradeSymbol(e.Element.Symbol);
                            TradeMsg.GetMsg(UnOrderResoult, Service.Model.MarketType.Futures, MsgType.UnOrder, false, e.Element.EntrustId, e.Element.EntrustPrice, e.Element.EntrustVolume, result);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error("撤单异常！", ex);
            }
        }

        /// <summary>
        /// Modal message box of 240x116 with no custom drawing. Callers go on only when it returns
        /// DialogResult.Yes.
        /// </summary>
        private DialogResult ShowConfirm(string concelMsg)
        {
            Action<Graphics, Rectangle> funDrw = null;
            var result = FrmMsg.ShowDialog(funDrw, new Size(240, 116), "撤单提示", concelMsg);
            return result;
        }

        /// <summary>
        /// Selects the double-clicked row first, because ShowTakeProfitStopLossFrm reads
        /// SingleSelctedIdx. That method also rechecks the tab focus and the bar type.
        /// </summary>
        private void TbPostion_CellDoubleMouseClick(object sender, TableCellMouseClickEventArgs<Service.Model.Position> modelEvg)
        {
            tbPostion.SingleSelctedIdx = modelEvg.RowIndex;
            if (modelEvg.Element != null)
            {
                ShowTakeProfitStopLossFrm();
            }
        }

        /// <summary>
        /// Open forms are checked in order. The first visible, undisposed FrmTradeFutures or
        /// FrmTrade causes one OnPositionSelected event, with spaces removed from the symbol and
        /// with the position's latest price, volume and side, and the loop stops there. If no such
        /// form is open, nothing is raised.
        /// </summary>
        private void tbPostion_CellMouseClick(object sender, TableCellMouseClickEventArgs<Service.Model.Position> modelEvg)
        {
            if (FocuesdDrawButton == btnTabPositon && tbPostion.Columns.HadShown)
            {
                tbPostion.SingleSelctedIdx = modelEvg.RowIndex;
                Service.Model.Position pos = modelEvg.Element;
                if (pos != null)
                {
                    //刷新交易界面快捷按键
                    foreach (var f in System.Windows.Forms.Application.OpenForms)
                    {
                        var frm = f as FrmTradeFutures;
                        if (frm != null && frm.Visible && !frm.IsDisposed)
                        {
                            var args = new PositionEventArgs(pos.Symbol.Replace(" ", ""), pos.NewestPrice, pos.Volume, pos.Side);
                            AppEvent.OnPositionSelected(tbPostion, args);
                            return;
                        }
                        var frmTrade = f as FrmTrade;
                        if (frmTrade != null && frmTrade.Visible && !frmTrade.IsDisposed)
                        {
                            var args = new PositionEventArgs(pos.Symbol.Replace(" ", ""), pos.NewestPrice, pos.Volume, pos.Side);
                            AppEvent.OnPositionSelected(tbPostion, args);
                            return;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// A count above zero is appended in brackets, so 3 gives "当前挂单(3)"; zero or less shows the
        /// bare title.
        /// </summary>
        private void SetTabTxt(int count, string titleText, DrwButton tabDrwButton)
        {
            tabDrwButton.Text = count > 0 ? string.Format("{0}({1})", titleText, count) : titleText;
            tabDrwButton.Invalidate();
        }
        /// <summary>
        /// 当期挂单全撤
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancleAll(object sender, EventArgs e)
        {
            // Cancel-all acts only while the pending-order tab is focused and the bar is
            // FUTURES_HK. The button's Click can be wired while another tab is showing.
            if (!btnTabCancelList.Focused || barType != BarType.FUTURES_HK)
            {
                return;
            }
            // One confirmation covers the whole list. The filter keeps every non-auction order and
            // any auction order that is not inside its matching window.
            if (tbCancelList.DataSource != null && tbCancelList.DataSource.Count() > 0)
            {
                DialogResult dr = ShowConfirm(concelAllMsg);
                if (dr == DialogResult.Yes)
                {
                    Func<Service.Model.Entrust, bool> whereFunc = m => !m.EntrustType.Contains("竞价") || !IsOverMakeMatch(m.EntrustTime);
                    foreach (var entrust in tbCancelList.DataSource.Where(whereFunc))
                    {
                        var SymbolName = entrust.Symbol;
                        // Puts a space after the third character of the symbol, so ABCDE is sent
                        // as "ABC DE".
                        if (!string.IsNullOrEmpty(SymbolName.Substring(3, 1)))
                        {
                            SymbolName = entrust.Symbol.Substring(0, 3) + " " + entrust.Symbol.Substring(3, entrust.Symbol.Length - 3);
                        }
                        // Each cancelled order's callback refreshes the pending and today's order
                        // lists and requests positions. With N orders, this happens N times.
                        TradeMsg.GetMsg((obj, obj1) =>
                        {
                            RefreshCancelList();
                            RefreshRealEntrust();
                            TradeMsg.GetMsg(GetMsg, Service.Model.MarketType.Futures, MsgType.Position, false, new object[] { });
                        }, Service.Model.MarketType.Futures, MsgType.UnOrder, false, entrust.EntrustId, entrust.EntrustPrice, entrust.EntrustVolume, SymbolName);

                    }
                }
            }
        }
        /// <summary>
        /// The button under the position table opens the same form as a position double-click.
        /// </summary>
        private void BtnTakeProfitStopLoss_Click(object sender, EventArgs e)
        {
            ShowTakeProfitStopLossFrm();
        }
        /// <summary>
        /// The form opens only for the focused position tab on a FUTURES_HK bar, and only when a
        /// row is selected. It is pre-filled from that position and shown without blocking.
        /// </summary>
        private void ShowTakeProfitStopLossFrm()
        {
            if (!btnTabPositon.Focused || barType != BarType.FUTURES_HK)
            {
                return;
            }
            // SingleSelctedIdx is below zero when no row is selected, and the upper bound keeps
            // ElementAt inside the list.
            if (barType == BarType.FUTURES_HK && tbPostion.SingleSelctedIdx >= 0 && tbPostion.SingleSelctedIdx < tbPostion.DataSource.Count())
            {
                var model = tbPostion.DataSource.ElementAt(tbPostion.SingleSelctedIdx);
                var frm = new FrmTakeProfitStopLossFutures(new TakeProfitStopLoss()
                {
                    Symbol = model.Symbol,
                    Name = model.Name,
                    CostPrice = model.CostPrice,
                    Lots = model.Volume,
                    BuyOrSell = model.SideDesc
                }, conditionService, futuresMarketService, symbolDataService);
                frm.Show();
            }
        }
        /// <summary>
        /// Splits on the order time. Before 12:00:00 the morning matching check applies, and
        /// otherwise the evening one does. Example: "09:15:00" uses IsEarlyMakeMatch, while
        /// "13:05:00" uses IsEveningMakeMatch. Called from the cancel-cell drawing, the
        /// single-cancel click and the cancel-all filter.
        /// </summary>
        bool IsOverMakeMatch(string EntrustTime)
        {
            //如果是上午委托，且是上午撤单；那么此时这笔单已经完成集合竞价了，不允许撤单；
            //如果是上午委托，下午撤单，那么此时处于连续交易阶段，可以撤单；
            //如果是下午委托，下午撤单，那么也处于连续交易阶段，可以撤单；
            if (DateTime.Parse(EntrustTime).TimeOfDay < new TimeSpan(12, 00, 00))
            {
                return clock.IsEarlyMakeMatch();

            }
            return clock.IsEveningMakeMatch();

        }
        /// <summary>
        /// Reply callback handed to TradeMsg.GetMsg for single cancels; it does nothing with the
        /// reply.
        /// </summary>
        private void UnOrderResoult(object obj, object obj2)
        {

        }
        /// <summary>
        /// Reply callback for the position request sent after each bulk cancel; it also does
        /// nothing with the reply.
        /// </summary>
        private void GetMsg(object obj, object obj2)
        {

        }

        /// <summary>
        /// Shared setup for all six tables. IsResetOnDataSourceChange is false because every change
        /// handler replaces DataSource. RowHeight 26 also sets the cancel icon size and the bottom
        /// strip that Draw keeps free for the operation buttons.
        /// </summary>
        private void InitTable<T>(DrwTable<T> table)
        {
            table.CustomScroll = System.Windows.Forms.ScrollBars.Vertical;
            table.IsResetOnDataSourceChange = false;
            table.RowHeight = 26;
            table.IsDrawHGrid = true;
            table.IsDrawVGrid = true;
            table.Columns.IsDragHeaderOrder = true;
            table.Columns.IsHeaderSelectCol = true;
            table.ForeColor = global::UI.Style.Common.FontColorCommon.CrTableContent;
            table.CustomSelectedRowBg = (rowIdx, model, rctDrw, g) =>
            {
                Style.TableCustomSelectedRowBgDrawRect(rowIdx, model, rctDrw, g);
            };
            table.CustomMouseEnterRowBg = (rowIdx, model, rctDrw, g) =>
            {
                Style.TableCustomMouseEnterRowBgDrawRect(rowIdx, model, rctDrw, g);
            };
        }
        /// <summary>
        /// Gives focus to exactly one tab. Every table's HadShown and every button's Focused are
        /// cleared, and then only the given pair is set. The host's Desc is set to the tab text,
        /// including any count, when the host is a DefForm.
        /// </summary>
        public void SetFocusedTable<T>(DrwButton whoFouced, DrwTable<T> table)
        {
            tbPostion.Columns.HadShown = false;
            tbCancelList.Columns.HadShown = false;
            tbRealDeliverList.Columns.HadShown = false;
            tbRealEntrustList.Columns.HadShown = false;
            tbHistoryDeliverList.Columns.HadShown = false;
            tbTakeProfitStopLossList.Columns.HadShown = false;

            table.Columns.HadShown = true;
            btnTabPositon.Focused = false;
            btnTabCancelList.Focused = false;
            btnTabRealDeliverList.Focused = false;
            btnTabRealEntrustList.Focused = false;
            btnTabHistoryDeliverList.Focused = false;
            btnTabTakeProfitStopLossList.Focused = false;
            whoFouced.Focused = true;
            FocuesdDrawButton = whoFouced;
            var frm = Control as DefForm;
            if (frm != null)
            {
                frm.Desc = whoFouced.Text;
            }
        }
        /// <summary>
        /// Columns bind by property name. ResetTBCol and GetIndex address them by position, so
        /// reordering changes which columns those indexes hit.
        /// </summary>
        private void AddPositionCol<T>(DrwTable<T> table)
        {
            table.Columns.Add(new DrwTable<T>.ColumnHeader("Name", "名称", 100));
            table.Columns.Add(new DrwTable<T>.ColumnHeader("Symbol", "合约", 105));
            table.Columns.Add(new DrwTable<T>.ColumnHeader("SideDesc", "方向", 100));
            table.Columns.Add(new DrwTable<T>.ColumnHeader("Volume", "持仓量", 100));
            table.Columns.Add(new DrwTable<T>.ColumnHeader("NewestPrice", "最新价", 100));
            table.Columns.Add(new DrwTable<T>.ColumnHeader("CostPrice", "成本价", 100));
            table.Columns.Add(new DrwTable<T>.ColumnHeader("MarketValue", "价值", 100));
            table.Columns.Add(new DrwTable<T>.ColumnHeader("AssetBalance", "盈亏", 100));
            table.Columns.Add(new DrwTable<T>.ColumnHeader("SpreadPrice", "价差", 100));
            table.Columns.Add(new DrwTable<T>.ColumnHeader("MortgageFund", "保证金金额 ", 100));
        }
        /// <summary>
        /// Ten columns, then Init inserts the operation column at index 2. Two columns both bind
        /// EntrustType.
        /// </summary>
        private void AddCurrEntrustCol<T>(DrwTable<T> table)
        {
            table.Columns.Add(new DrwTable<T>.ColumnHeader("Name", "名称", 100));
            table.Columns.Add(new DrwTable<T>.ColumnHeader("Symbol", "合约", 110));
            table.Columns.Add(new DrwTable<T>.ColumnHeader("BuyOrSell", "方向", 100));
            table.Columns.Add(new DrwTable<T>.ColumnHeader("EntrustPrice", "价格", 100));
            table.Columns.Add(new DrwTable<T>.ColumnHeader("EntrustVolume", "数量", 100));
            table.Columns.Add(new DrwTable<T>.ColumnHeader("EntrustState", "状态", 100));
            table.Columns.Add(new DrwTable<T>.ColumnHeader("EntrustId", "单号", 100));
            table.Columns.Add(new DrwTable<T>.ColumnHeader("DeliverTime", "时间", 100));
            table.Columns.Add(new DrwTable<T>.ColumnHeader("EntrustType", "类型", 100));
            table.Columns.Add(new DrwTable<T>.ColumnHeader("EntrustType", "自动卖出", 100));
        }
        private void AddEntrustCol<T>(DrwTable<T> table)
        {
            table.Columns.Add(new DrwTable<T>.ColumnHeader("Name", "名称", 100));
            table.Columns.Add(new DrwTable<T>.ColumnHeader("Symbol", "合约", 110));
            table.Columns.Add(new DrwTable<T>.ColumnHeader("DeliverPrice", "成交价格", 100));
            table.Columns.Add(new DrwTable<T>.ColumnHeader("DeliverVolume", "成交数量", 100));
            table.Columns.Add(new DrwTable<T>.ColumnHeader("BuyOrSell", "委托方向", 100));
            table.Columns.Add(new DrwTable<T>.ColumnHeader("EntrustPrice", "委托价格", 100));
            table.Columns.Add(new DrwTable<T>.ColumnHeader("EntrustVolume", "委托数量", 100));
            table.Columns.Add(new DrwTable<T>.ColumnHeader("EntrustState", "状态", 100));
            table.Columns.Add(new DrwTable<T>.ColumnHeader("EntrustId", "委托单号", 100));
            table.Columns.Add(new DrwTable<T>.ColumnHeader("EntrustTime", "委托时间", 100));
            table.Columns.Add(new DrwTable<T>.ColumnHeader("EntrustType", "委托类型", 100));
        }
        private void AddDeliverList<T>(DrwTable<T> table)
        {
            table.Columns.Add(new DrwTable<T>.ColumnHeader("Name", "名称", 100));
            table.Columns.Add(new DrwTable<T>.ColumnHeader("Symbol", "合约", 105));
            table.Columns.Add(new DrwTable<T>.ColumnHeader("BuyOrSell", "委托方向", 100));
            table.Columns.Add(new DrwTable<T>.ColumnHeader("DeliverPrice", "成交价格", 100));
            table.Columns.Add(new DrwTable<T>.ColumnHeader("DeliverVolume", "成交数量", 100));
            table.Columns.Add(new DrwTable<T>.ColumnHeader("DeliverTime", "成交时间", 100));
            table.Columns.Add(new DrwTable<T>.ColumnHeader("State", "状态", 100));
            table.Columns.Add(new DrwTable<T>.ColumnHeader("Fee", "交易费", 100));
        }
        /// <summary>
        /// Operation is index 5, the number hard-coded in the condition table's draw and click
        /// handlers.
        /// </summary>
        void AddTakeProStopLossList<T>(DrwTable<T> table)
        {
            table.Columns.Add(new DrwTable<T>.ColumnHeader("Name", "名称", 100));
            table.Columns.Add(new DrwTable<T>.ColumnHeader("Symbol", "合约", 105));
            table.Columns.Add(new DrwTable<T>.ColumnHeader("TriggerSide", "方向", 100));
            table.Columns.Add(new DrwTable<T>.ColumnHeader("ConditionType", "类型", 100));
            table.Columns.Add(new DrwTable<T>.ColumnHeader("Status", "状态", 100));
            table.Columns.Add(new DrwTable<T>.ColumnHeader("Operation", "操作", 100) { IsDrawCustom = true });
            table.Columns.Add(new DrwTable<T>.ColumnHeader("ID", "订单号", 200));
            table.Columns.Add(new DrwTable<T>.ColumnHeader("TriggerPrice", "触发价", 100));
            table.Columns.Add(new DrwTable<T>.ColumnHeader("CostPrice", "成本价格", 100));
            table.Columns.Add(new DrwTable<T>.ColumnHeader("Lots", "数量", 100));
            table.Columns.Add(new DrwTable<T>.ColumnHeader("ProfitRadioDisplay", "盈亏比例", 100));
            table.Columns.Add(new DrwTable<T>.ColumnHeader("ProfitAmount", "盈亏金额", 100));
        }
        #region testcmpnt
        /// <summary>
        /// ClientRectangle keeps the full area, and the tab control gets a 2 px inset starting at y
        /// 58. Example: 800x400 gives (2, 58, 796, 338). The page then loses 2 px at the top and
        /// RowHeight + 6 = 32 px at the bottom for the operation buttons. Each TableDraw call
        /// checks focus, so only the active tab's table is painted, and nothing is painted when the
        /// page is 10 px or less.
        /// </summary>
        public override void Draw(Graphics g, Rectangle rect)
        {
            ClientRectangle = rect;
            rect = new Rectangle(2, 58, rect.Width - 4, rect.Height - 60 - 2);

            drwTbCtrl.Draw(g, rect);
            Rectangle rectPage = drwTbCtrl.PageArea;
            if (rectPage.Width > 10 && rectPage.Height > 10)
            {
                rectPage.Y += 2;
                rectPage.Height -= 2;
                rectPage.Height -= tbCancelList.RowHeight + 6;
                TableDrawBtnBottom(btnTabPositon, tbPostion, g, rectPage, btnTakeProfitStopLoss);
                TableDrawBtnBottom(btnTabCancelList, tbCancelList, g, rectPage, btnFuturesFullCancel);
                TableDraw(btnTabRealEntrustList, tbRealEntrustList, g, rectPage);
                TableDraw(btnTabTakeProfitStopLossList, tbTakeProfitStopLossList, g, rectPage);
                TableDraw(btnTabRealDeliverList, tbRealDeliverList, g, rectPage);
                TableDraw(btnTabHistoryDeliverList, tbHistoryDeliverList, g, rectPage);
            }

        }

        /// <summary>
        /// Callers hide every table's columns and then make only the one being drawn visible.
        /// </summary>
        private void SetTabelVisiableFalse()
        {
            tbPostion.Columns.Visiable = false;
            tbCancelList.Columns.Visiable = false;
            tbRealDeliverList.Columns.Visiable = false;
            tbRealEntrustList.Columns.Visiable = false;
            tbTakeProfitStopLossList.Columns.Visiable = false;
            tbHistoryDeliverList.Columns.Visiable = false;
        }
        /// <summary>
        /// The operation button goes at the bottom right, 104x26 and 8 px in from the edges.
        /// Example: ClientRectangle right 800, bottom 400 gives (688, 366, 104, 26).
        /// </summary>
        private void TableDrawBtnBottom<T>(DrwButton btn, DrwTable<T> tab, Graphics g, Rectangle rect, DrwButton operationBtn)
        {
            if (btn.Focused)
            {
                SetTabelVisiableFalse();
                tab.Columns.Visiable = true;
                tab.Draw(g, rect);
                // The scroll model of the table just drawn becomes the target of the mouse
                // handlers.
                funScrollY = tab.ScrollY;
                operationBtn.Draw(g, new Rectangle(ClientRectangle.Right - 104 - 8, ClientRectangle.Bottom - 26 - 8, 104, 26));
            }
        }
        private void TableDraw<T>(DrwButton btn, DrwTable<T> tab, Graphics g, Rectangle rect)
        {
            if (btn.Focused)
            {
                SetTabelVisiableFalse();
                tab.Columns.Visiable = true;
                tab.Draw(g, rect);
                funScrollY = tab.ScrollY;
            }
        }
        #endregion
        #region 滚动条事件
        /// <summary>
        /// Null until the first Draw. After that it always refers to the last table drawn.
        /// </summary>
        FunScrollY funScrollY;

        /// <summary>
        /// A press on the thumb records how far below the thumb top it landed, which starts a drag.
        /// A press elsewhere in the right-hand scroll strip scrolls one step, passing whether the
        /// click was above the thumb.
        /// </summary>
        private void Control_MouseDown(object sender, MouseEventArgs e)
        {
            cyScrollDrag = 0;
            if (null != funScrollY)
            {
                if (funScrollY.ScrollRect.Contains(e.Location))
                {
                    cyScrollDrag = e.Y - funScrollY.ScrollRect.Top;
                }
                else if (funScrollY.ClientRectangle.Contains(e.Location))
                {
                    if (e.X >= funScrollY.ClientRectangle.Width - funScrollY.ScrollWidth)
                    {
                        funScrollY.Scroll(e.Y < funScrollY.ScrollRect.Top);
                    }
                }
            }
        }
        /// <summary>
        /// Offset of the pointer below the thumb top during a drag; 0 means no drag is in progress.
        /// </summary>
        float cyScrollDrag;
        /// <summary>
        /// Dragging runs only while the control has capture and the pointer is inside the scroll
        /// area's vertical bounds. The new thumb top is e.Y - Padding.Top - cyScrollDrag, clamped
        /// to [0, Height - thumb height]. Example: Y 150, padding 30, offset 10 gives 110, which
        /// stays inside [0, 240] for Height 300 and a 60 px thumb.
        /// </summary>
        private void Control_MouseMove(object sender, MouseEventArgs e)
        {
            if (Control.Capture)
            {
                if (cyScrollDrag > 0)
                {
                    if (e.Y > funScrollY.ClientRectangle.Top)
                    {
                        if (e.Y < funScrollY.ClientRectangle.Bottom)
                        {
                            float cy = Math.Min(Math.Max(0, e.Y - funScrollY.Padding.Top - cyScrollDrag),
                                funScrollY.Height - funScrollY.ScrollRect.Height);

                            funScrollY.Scroll(cy);
                        }
                    }
                }
            }
            else cyScrollDrag = 0;
        }
        /// <summary>
        /// The wheel scrolls only when the content is taller than the view and the pointer is over
        /// the table. The direction comes from the sign of Delta.
        /// </summary>
        private void Control_MouseWheel(object sender, MouseEventArgs e)
        {

            if (null == funScrollY) return;

            if (funScrollY.TotalHeight > funScrollY.Height)
            {
                if (funScrollY.ClientRectangle.Contains(e.Location))
                {
                    funScrollY.Scroll(e.Delta > 0);
                }
            }
        }
        #endregion
        #region
        /// <summary>
        /// Starts a new position query. The result comes back through FPostionDataChange, not
        /// through a return value.
        /// </summary>
        public void RefreshPosition()
        {
            FuturesCurrentInfo.Instance.RefreshFuturesPosition();
        }
        /// <summary>
        /// Index of the focused tab, from 0 to 5, set by the Tab methods.
        /// </summary>
        private int flag = 0;
        /// <summary>
        /// Binds the list, starts the cost calculation and subscribes to TOS for all the position
        /// symbols joined by commas. The previous certificate is passed in, and the returned one is
        /// kept for Dispose.
        /// </summary>
        private void GetPosition(object obj, object obj2)
        {
            var list = obj as List<Service.Model.Position>;
            tbPostion.DataSource = list;
            positionCount = list.Count;
            CalcPosCount();

            //计算浮动盈亏        
            tosSubscribeResult = market.SubscribeMsg(ReceiveTos, Service.Model.MarketType.Futures, string.Join(",", list.Select(p => p.Symbol)), MsgType.TOS, tosSubscribeResult);
        }
        /// <summary>
        /// Finds the position by exact symbol match and sets its NewestPrice from the message's
        /// price string. A message for a symbol not in the table is ignored, and this method does
        /// not repaint.
        /// </summary>
        public void ReceiveTos(object obj, object obj2)
        {
            string symbol = obj2 as string;
            var msg = (Tos)obj;
            var pose = tbPostion.DataSource.FirstOrDefault(p => p.Symbol.Equals(symbol));
            if (pose != null)
                pose.NewestPrice = decimal.Parse(msg.Price);
        }

        public void RefreshCancelList()
        {
            FuturesCurrentInfo.Instance.RefreshFuturesCancelList();
        }
        public void RefreshRealEntrust()
        {
            FuturesCurrentInfo.Instance.RefreshRealFuturesEntrust();
        }

        public void RefreshRealDeliver()
        {
            FuturesCurrentInfo.Instance.RefreshRealFuturesDeliver();
        }
        public void RefreshHistoryDeliver()
        {
            FuturesCurrentInfo.Instance.RefreshFuturesHistoryDeliver();
        }

        /// <summary>
        /// On a background task, each position with CostPrice of zero or less gets an average cost
        /// from its fills. Today's fills are read first, then historical fills sorted descending by
        /// the first eight characters of QueryParamStr and then by DeliverTime. Buys add balance
        /// plus fee, while sells subtract it and count negative volume. When the running volume
        /// equals the position volume, cost = total / volume. Example: two buys of 1 at balance
        /// 1000 give 1006.58 + 1006.58 = 2013.16 over 2, so 1006.58.
        /// </summary>
        private async void CalcPosCount()
        {
            await Task.Run(() =>
            {
                if (tbPostion.DataSource != null)
                {
                    for (int i = 0; i < tbPostion.DataSource.Count(); i++)
                    {
                        Service.Model.Position pos = tbPostion.DataSource.ElementAt(i);
                        if (pos.CostPrice <= 0)
                        {
                            int count = 0;
                            decimal dTotal = 0;
                            if (tbRealDeliverList.DataSource != null)
                                foreach (var deliver in tbRealDeliverList.DataSource.Where(p => p.Symbol.Equals(pos.Symbol)))
                                {
                                    int vol = deliver.DeliverVolume;
                                    if ("买".Equals(deliver.BuyOrSell))
                                    {
                                        dTotal += (deliver.DeliverBalance + CalcFee(deliver.DeliverBalance));
                                    }
                                    else
                                    {
                                        dTotal -= (deliver.DeliverBalance + CalcFee(deliver.DeliverBalance));
                                        vol = -vol;
                                    }
                                    count += vol;
                                    if (count == pos.Volume)
                                    {
                                        pos.CostPrice = decimal.Parse(((dTotal / (decimal)count).ToString("0.00##")));
                                        break;
                                    }
                                }
                            // count and dTotal carry over from today's fills, so history only
                            // continues the same running sum.
                            if (pos.CostPrice <= 0)
                            {
                                if (tbHistoryDeliverList.DataSource != null)
                                    foreach (var deliver in tbHistoryDeliverList.DataSource.Where(p => p.Symbol.Equals(pos.Symbol)).OrderByDescending(p => p.QueryParamStr.Substring(0, 8)).ThenByDescending(p => p.DeliverTime))
                                    {
                                        int vol = deliver.DeliverVolume;
                                        if ("买".Equals(deliver.BuyOrSell))
                                        {
                                            dTotal += (deliver.DeliverBalance + CalcFee(deliver.DeliverBalance));
                                        }
                                        else
                                        {
                                            dTotal -= (deliver.DeliverBalance + CalcFee(deliver.DeliverBalance));
                                            vol = -vol;
                                        }
                                        count += vol;
                                        if (count == pos.Volume)
                                        {
                                            pos.CostPrice = decimal.Parse(((dTotal / (decimal)count).ToString("0.00##")));
                                            break;
                                        }
                                    }
                            }
                        }
                    }
                    // Runs once after all positions are processed, whether or not any cost was
                    // found. A position with no match keeps its non-positive cost.
                    Invalidate();
                }
            });
        }

        /// <summary>
        /// 计算交易费
        /// </summary>
        /// <param name="cost"></param>
        /// <returns></returns>
        public static decimal CalcFee(decimal cost)
        {
            // The base fee is 6.5. Up to 1000 the first rate applies, the band from 1000 to 110000
            // uses the second rate, and anything above 110000 adds the extra rate to the second
            // one. A negative cost gives 0, and a cost of 0 gives 6.5. Example: 11000 gives 6.5 +
            // 0.08 + 10000 x 0.0000107697 = 6.687697.
            var firstRate = 0.00008M;
            var secondRate = 0.0000107697M;
            var extraRate = 0.00005M;
            var fee = 6.5M;

            //合约价值<0 手续费0
            if (cost < 0M)
                fee = 0;
            else if (cost <= 1000)
                fee += cost * firstRate;
            else if (cost <= 110000)
                fee += 1000 * firstRate + (cost - 1000) * secondRate;
            else
                fee += 1000 * firstRate + 109000 * secondRate + (cost - 110000) * (secondRate + extraRate);

            return fee;
        }
        #region 隐藏指定列
        /// <summary>
        /// Hides the listed column indexes of the table each key names, using the same keys
        /// GetIndex produces. It never shows a column again, and unknown keys are ignored.
        /// </summary>
        public void ResetTBCol(Dictionary<string, IEnumerable<int>> keyValuePairs)
        {
            foreach (var item in keyValuePairs)
            {
                var IndexValue = item.Key;
                switch (IndexValue)
                {
                    case "Position":
                        foreach (var i in item.Value)
                        {
                            tbPostion.Columns[i].IsVisiable = false;
                        }
                        break;
                    case "Cancel":
                        foreach (var i in item.Value)
                        {
                            tbCancelList.Columns[i].IsVisiable = false;
                        }
                        break;
                    case "RealDeliver":
                        foreach (var i in item.Value)
                        {
                            tbRealDeliverList.Columns[i].IsVisiable = false;
                        }
                        break;
                    case "RealEntrust":
                        foreach (var i in item.Value)
                        {
                            tbRealEntrustList.Columns[i].IsVisiable = false;
                        }
                        break;
                    case "HistoryDeliver":
                        foreach (var i in item.Value)
                        {
                            tbHistoryDeliverList.Columns[i].IsVisiable = false;
                        }
                        break;
                    case "TakeProfitStopLoss":
                        foreach (var i in item.Value)
                        {
                            tbTakeProfitStopLossList.Columns[i].IsVisiable = false;
                        }
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// ToArray takes a snapshot, so later changes to the columns do not alter the returned
        /// indexes.
        /// </summary>
        public Dictionary<string, IEnumerable<int>> GetIndex(bool isVisible = false)
        {

            return new Dictionary<string, IEnumerable<int>>
                {
                    ["Position"] = tbPostion.Columns.GetVisibleColIdx(isVisible).ToArray(),
                    ["Cancel"] = tbCancelList.Columns.GetVisibleColIdx(isVisible).ToArray(),
                    ["RealDeliver"] = tbRealDeliverList.Columns.GetVisibleColIdx(isVisible).ToArray(),
                    ["RealEntrust"] = tbRealEntrustList.Columns.GetVisibleColIdx(isVisible).ToArray(),
                    ["HistoryDeliver"] = tbHistoryDeliverList.Columns.GetVisibleColIdx(isVisible).ToArray(),
                    ["TakeProfitStopLoss"] = tbTakeProfitStopLossList.Columns.GetVisibleColIdx(isVisible).ToArray()
                };
        }
        #endregion
        /// <summary>
        /// "0" to "4" select positions, pending orders, today's fills, today's orders and
        /// conditions. An empty, null or other index does nothing.
        /// </summary>
        public void drwTable(string index)
        {
            if (!String.IsNullOrEmpty(index))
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
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Each Tab method focuses its table, records flag, requests fresh data and repaints the
        /// tab bar.
        /// </summary>
        public void TabPositon()
        {
            SetFocusedTable(btnTabPositon, tbPostion);
            flag = 0;

            RefreshPosition();
            drwTbCtrl.Invalidate();
        }

        public void TabCancelList()
        {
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

        /// <summary>
        /// Instead of refreshing, this counts the untriggered FUTURES conditions into
        /// profitLossCount.
        /// </summary>
        public void TabTakeProfitStopLossList()
        {
            SetFocusedTable(btnTabTakeProfitStopLossList, tbTakeProfitStopLossList);
            flag = 4;
            profitLossCount = conditionService.AllCondition.Count(m => m.Status == ConditionStatus.UnTrigger && m.MarketType == PgEnum.ConditionMarketType.FUTURES);
            drwTbCtrl.Invalidate();
        }
        /// <summary>
        /// Unlike the other tabs, no refresh is requested here.
        /// </summary>
        public void TabHistoryDeliverList()
        {
            SetFocusedTable(btnTabHistoryDeliverList, tbHistoryDeliverList);

            flag = 5;
            drwTbCtrl.Invalidate();
        }

        /// <summary>
        /// positionCount is set by GetPosition and profitLossCount by TabTakeProfitStopLossList.
        /// </summary>
        int positionCount = 0;
        int profitLossCount = 0;
        /// <summary>
        /// Certificate from the last TOS subscription, which Dispose passes to UnsubscribMsg.
        /// </summary>
        GALMEZA.Service.Market.ISubscribeCert tosSubscribeResult;
        #endregion

        DrwTabControl drwTbCtrl;
        Service.Trade.Abstract.IConditionService conditionService;
        GALMEZA.Service.Market.IFuturesMarketService futuresMarketService;
        GALMEZA.Service.Storage.ISymbolDataService symbolDataService;

        DrwButton btnTabPositon, btnTabCancelList, btnTabRealEntrustList, btnTabRealDeliverList, btnTabTakeProfitStopLossList, btnTabHistoryDeliverList, btnTakeProfitStopLoss, btnFuturesFullCancel;
        /// <summary>
        /// The active tab. SetVisiable and the position click compare against it.
        /// </summary>
        public DrwButton FocuesdDrawButton;
        public DrwTable<Service.Model.Position> tbPostion;
        public DrwTable<Entrust> tbCancelList;
        public DrwTable<Entrust> tbRealEntrustList;
        public DrwTable<Deliver> tbRealDeliverList;
        public DrwTable<Deliver> tbHistoryDeliverList;
        public DrwTable<TakeProfitStopLoss> tbTakeProfitStopLossList;

        PGMask cmptMask;
        GALMEZA.Service.Market.IMarketMsg market;
        private readonly IClock clock;

        /// <summary>
        /// Releases only the TOS subscription held in tosSubscribeResult.
        /// </summary>
        public void Dispose()
        {
            market.UnsubscribMsg(tosSubscribeResult);
        }

        /// <summary>
        /// The tab title count of untriggered conditions is set straight away. The row mapping is
        /// deferred LINQ, so rows are rebuilt each time the table enumerates them. Direction is
        /// flipped: a "买" description becomes "卖", and anything else becomes "买". Rows are ordered
        /// by status text ascending, then by newest OrderTime first.
        /// </summary>
        private IEnumerable<TakeProfitStopLoss> ConvertTakeProfitStopLoss(IEnumerable<Condition> condition)
        {
            SetTabTxt(
                condition.Where(item => item.Status == ConditionStatus.UnTrigger).Count(),
                "止盈止损",
                btnTabTakeProfitStopLossList
                );

            var result = condition.Select(item =>
            {
                return new TakeProfitStopLoss
                {
                    Name = item.Name,
                    Symbol = item.Symbol,
                    BuyOrSell = item.Direction.GetDescription() == "买" ? "卖" : "买",
                    ConditionType = "超价委托",
                    Status = item.Status.GetDescription(),
                    ID = item.ID,
                    TriggerPrice = item.TriggerPrice.Value,
                    Lots = item.Count,
                    CostPrice = item.CostPrice.Value,
                    InitMargin = GetFutureInfo(item.Symbol).InitialMargin,
                    ContractSize = GetFutureInfo(item.Symbol).ContractSize,
                    OrderTime = item.TriggerTime,
                    ProfitRadioDisplay = item.ProfitLossRadio,
                };
            });
            if (result != null)
            {
                result = result.OrderBy(m => m.Status).ThenByDescending(m => m.OrderTime);
            }
            return result;
        }
        /// <summary>
        /// 缓存获取合约信息
        /// </summary>
        /// <param name="symbol"></param>
        /// <returns></returns>
        private GALMEZA.FutureMarket.Protubuf.FutureInfo GetFutureInfo(string symbol)
        {
            // Only the first request for a symbol goes to futuresMarketService; later calls,
            // including the repeated deferred row builds, read the cache. Under concurrent calls
            // GetOrAdd can run the factory more than once, but one value is stored.
            return DicFutureInfos.GetOrAdd(symbol, (key) =>
            {
                var data = futuresMarketService.RequestFutureInfo(symbol);
                return data;
            });
        }
    }
}
