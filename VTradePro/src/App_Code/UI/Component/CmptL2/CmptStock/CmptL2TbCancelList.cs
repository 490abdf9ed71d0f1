/*
 * Drives the L2 window's table of cancellable orders. It sets up five columns, draws in-cell
 * editors for price, volume and auto-sell price plus a cancel icon, and sends an HK cancel request
 * when that icon is clicked. Order lists arrive through UpdateCancelListData, which moves the work
 * to the UI thread, and auto-sell changes arrive as CurrentInfo events; each path updates the
 * editor components and then re-sorts the table. InitTbCancelList supplies the table and tab
 * button that the other methods use. UnRegisterTradeData detaches the handlers that the
 * constructor subscribes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using Grpc.Core;
using GALMEZA.Service.Market.StockMarket.MarketCache;
using GALMEZA.Service.Model;
using GALMEZA.Service.Storage.Model;
using GALMEZA.Service.VTrade;
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Controls;
using GALMEZA.UI.Core.ExtendEventArgs;
using static GALMEZA.UI.ViewModel.ModelEnum;
using VTradePro.App_Code.Resources;
using VTradePro.App_Code.UI.Component.OrderTextBox;
using VTradePro.Global;
using VTradePro.UI.Component;
using GALMEZA.Service.TradeModel.Hs.Oms;
using GALMEZA.Service.VTrade.Memory.Hs.Oms.Data.AutoSell;
using Drawing = System.Drawing;
using GALMEZA.Service.DataExport;
using GALMEZA.Service.Storage;
using UI.Style.Common;
using System.Windows.Forms;

namespace VTradePro.App_Code.UI.Component.CmptL2.CmptStock
{
    public class CmptL2TbCancelList
    {
        /// <summary>
        /// hsTradePB and TradeMsg are both taken from HsTradeClient.Instance; hsTradePB is the one
        /// that sends cancel requests.
        /// </summary>
        private HsTradeClient hsTradePB = HsTradeClient.Instance;
        private IMarketCacheServer marketCacheServer = GALMEZA.Service.Market.StockMarket.MarketCache.MarketCacheServer.Instance;
        private GALMEZA.Service.VTrade.ITradeMsg TradeMsg = GALMEZA.Service.VTrade.HsTradeClient.Instance;
        /// <summary>
        /// Cancel-icon bitmaps scaled to 15x15: the normal icon, the hovered icon, and the grey
        /// variant drawn for orders that may not be cancelled at the moment.
        /// </summary>
        private System.Drawing.Bitmap bmpDelIcon = new System.Drawing.Bitmap(ProRes.icon_cnllst_del2, 15, 15);
        private System.Drawing.Bitmap bmpDelIconHover = new System.Drawing.Bitmap(ProRes.icon_cnllst_del_select, 15, 15);
        private System.Drawing.Bitmap bmpDelIconForbid = new System.Drawing.Bitmap(ProRes.icon_48_del_forbid_gray, 15, 15);
        private Entrust selectEntrust;
        private IClock clock;
        private ISymbolDataService symbolDataService;
        /// <summary>
        /// Control hosts the focus text box and the editor text boxes. control is where mouse
        /// clicks are watched, cross-thread invokes are made, and the cursor is hit-tested for the
        /// hover icon.
        /// </summary>
        private Control Control;
        private Control control;

        private CodeType codeType = CodeType.stock;
        public IAutoSellCacheService autoSellCacheServiceL2 { get; }

        private VTradeLogin vTradeLogin = VTradeLogin.GetInstance();

        private DrwTable<Entrust> tbCancelList;

        private DrwButton btnTabCancelList;

        public CmptChangeOrderPriceTextBoxL2 cmptChangeOrderTextBox;
        public CmptChangeOrderVolTextBoxL2 cmptChangeOrderVolTextBox;
        public CmptAutoSellPriceTextBoxL2 cmptAutoSellPriceTextBox;

        public Dictionary<string, CmptAddTextbox> cmptAddTextboxDic { get; }

        public DefTextBox focusDefTextBox { get; }
        //撤单列表长度
        public int cancelListHeight { get; set; }
        //经纪队的高度
        public int brokerHeight { get; set; }
        //是否收缩
        public bool L2IsShrink { get; set; }

        public float autoSellTextBoxstartX { get; set; }
        public float autoSellTextBoxstartY { get; set; }
        public float autoSellTextBoxstartWidth { get; set; }
        //当前鼠标是否在撤单处
        public bool isMounseInCancelRec { get; set; }

        private string frmGroupId { get; set; }
        /// <summary>
        /// Holds the last list passed to UpdateCancelListDataUi; the auto-sell handlers and the
        /// auto-sell column click re-apply auto-sell state to it.
        /// </summary>
        private List<Entrust> StockCancelList = new List<Entrust> { };

        public CmptL2TbCancelList(string frmGroupId, Control Control, Control control, IClock clock,ISymbolDataService symbolDataService)
        {
            this.Control = Control;
            this.control = control;
            this.clock = clock;
            this.frmGroupId = frmGroupId;
            this.focusDefTextBox = new DefTextBox();
            control.MouseClick += Control_MouseClick;
            this.symbolDataService = symbolDataService;
            this.autoSellCacheServiceL2 = AutoSellCacheService.Instance;
            this.Control.Controls.Add(this.focusDefTextBox);
            cmptAddTextboxDic = new Dictionary<string, CmptAddTextbox>();

            cmptChangeOrderTextBox = new CmptChangeOrderPriceTextBoxL2(frmGroupId, this.symbolDataService, this.Control);
            cmptChangeOrderTextBox.sourceFormType = FormType.L2Trade;

            //修改数量输入框
            cmptChangeOrderVolTextBox = new CmptChangeOrderVolTextBoxL2(frmGroupId, this.symbolDataService, this.Control);
            cmptChangeOrderVolTextBox.sourceFormType = FormType.L2Trade;

            //自动卖出价格输入框
            cmptAutoSellPriceTextBox = new CmptAutoSellPriceTextBoxL2(frmGroupId, this.symbolDataService, this.Control);

            // Subscribes the auto-sell handlers. They redraw tbCancelList, which is assigned only
            // by InitTbCancelList.
            RegisterTradeData();
        }
        public void ClearControl()
        {

            this.cmptChangeOrderTextBox.ClearControl();
            this.cmptChangeOrderVolTextBox.ClearControl();
            this.cmptAutoSellPriceTextBox.ClearControl();

        }

   
        /// <summary>
        /// Entry point for new order lists from any thread. The update runs synchronously on
        /// control's UI thread through Invoke, so the caller waits until the table has been
        /// refreshed.
        /// </summary>
        public void UpdateCancelListData(List<GALMEZA.Service.Model.Entrust> stockCancels)
        {
            if (control.InvokeRequired)
            {
                // A window closed while the list was on its way has no handle to invoke on.
                if (!control.IsHandleCreated)
                {
                    return;
                }
                control.Invoke(new Action(() =>
                {
                    UpdateCancelListDataUi(stockCancels);
                }));
            }
            else
            {
                UpdateCancelListDataUi(stockCancels);
            }
        }
        public void UpdateCancelListDataUi(List<GALMEZA.Service.Model.Entrust> stockCancels)
        {

            // The auto-sell editor receives the list before the table is re-sorted, and the price
            // and volume editors receive the same list afterwards.
            this.StockCancelList = stockCancels;
            cmptAutoSellPriceTextBox.UpdateEntrustAutoSell(stockCancels, true);
            BindTbCancelListDataSource();
            cmptChangeOrderTextBox.UpdateByCanCancelEntrust(stockCancels);
            cmptChangeOrderVolTextBox.UpdateByCanCancelEntrust(stockCancels);

            tbCancelList.Invalidate();
        }

        private void RegisterTradeData()
        {

            CurrentInfo.Instance.SubAutoSellChange += CurrentInfo_SubAutoSellChange;
            CurrentInfo.Instance.AutoSellDataChange += CurrentInfo_AutoSellDataChange;
        }

        /// <summary>
        /// 窗口关闭时注销自动卖出事件
        /// </summary>
        public void UnRegisterTradeData()
        {
            // Detaches the handlers added in RegisterTradeData and lets the auto-sell editor
            // detach its own. Without this, the CurrentInfo singleton keeps referencing this
            // object after the window closes.
            CurrentInfo.Instance.SubAutoSellChange -= CurrentInfo_SubAutoSellChange;
            CurrentInfo.Instance.AutoSellDataChange -= CurrentInfo_AutoSellDataChange;
            cmptAutoSellPriceTextBox.UnRegisterEvent();
        }

        private void CurrentInfo_SubAutoSellChange(object s, EventArgs e)
        {
            // The sender is the changed AutoSellRecord itself, so only that record is applied.
            // False is passed here, as in the full-list refresh below, while new order lists pass
            // true.
            var autoSellRecord = s as AutoSellRecord;
            cmptAutoSellPriceTextBox.UpdateEntrustAutoSellByAutoSellRecord(autoSellRecord, false);
            BindTbCancelListDataSource();
            tbCancelList.Invalidate();
        }

        private void CurrentInfo_AutoSellDataChange(object s, EventArgs e)
        {
            cmptAutoSellPriceTextBox.UpdateEntrustAutoSell(StockCancelList, false);
            BindTbCancelListDataSource();

            tbCancelList.Invalidate();
        }
        /// <summary>
        /// 监控关闭未撤可撤单文本框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Control_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // While the tab button has focus, only clicks inside the table are forwarded to the
            // three editors; clicks on the button or outside the table are ignored. Without that
            // focus, every click hides all editors.
            if (btnTabCancelList.Focused)
            {
                if (this.btnTabCancelList.ClientRectangle.Contains(e.Location))
                {
                }
                else if (!this.tbCancelList.ClientRectangle.Contains(e.Location))
                {
                    //在撤单列表之外的地方
                }
                else
                {
                    cmptChangeOrderTextBox.Control_MouseClick(sender, e, this.focusDefTextBox);
                    cmptChangeOrderVolTextBox.Control_MouseClick(sender, e, this.focusDefTextBox);
                    cmptAutoSellPriceTextBox.Control_MouseClick(sender, e, this.focusDefTextBox);
                }
                return;
            }
            HideTxtAutoSellPrice();
        }

        public void InitTbCancelList(DrwTable<Entrust> tbCancelList, DrwButton btnTabCancelList)
        {
            this.tbCancelList = tbCancelList;
            this.btnTabCancelList = btnTabCancelList;
            // Columns end up at indices 0 price, 1 volume, 2 side, 3 auto-sell and 4 cancel, and
            // the draw, colour and click callbacks switch on these indices. The two Inserts at 3
            // and 4 land at the end, the same as Add.
            tbCancelList.Columns.Add(new DrwTable<Entrust>.ColumnHeader(nameof(Entrust.EntrustPrice), "挂单价格", 156) { IsDrawCustom = true });
            tbCancelList.Columns.Add(new DrwTable<Entrust>.ColumnHeader(nameof(Entrust.EntrustVolume), "数量", 136) { IsDrawCustom = true });
            tbCancelList.Columns.Add(new DrwTable<Entrust>.ColumnHeader(nameof(Entrust.SideDesc), "方向", 66));
            tbCancelList.Columns.Insert(3, new DrwTable<Entrust>.ColumnHeader("", "自动卖出", 156) { IsDrawCustom = true });
            tbCancelList.Columns.Insert(4, new DrwTable<Entrust>.ColumnHeader("", "操作", 66) { IsDrawCustom = true });
            tbCancelList.DataSource = new List<Entrust>();
            
            tbCancelList.CustomDrawCell = new Func<int, int, Entrust, RectangleF, Boolean, Graphics, string>((row, col, entrust, rctDrw, isSelected, g) =>
            {
                // This is recorded for every column of row 0, so these properties hold the last
                // row-0 cell painted.
                if (row == 0)
                {
                    this.autoSellTextBoxstartX = rctDrw.X;
                    this.autoSellTextBoxstartY= rctDrw.Y;
                    this.autoSellTextBoxstartWidth = rctDrw.Width;
                }
                if (col == 0)
                {
                    //改撤单价格文本框
                    if (btnTabCancelList.Focused)
                    {
                        this.cmptChangeOrderTextBox.isAutoSellOpened = true;
                        this.cmptChangeOrderTextBox.DrawTextBox(this.tbCancelList, row, entrust, rctDrw, g, this.brokerHeight, this.L2IsShrink);
                    }
                    else
                    {
                        this.cmptChangeOrderTextBox.HideTxtAutoSellPrice();
                    }

                }
                else if (col == 1)
                {
                    //改撤单量文本框
                    if (btnTabCancelList.Focused)
                    {
                        this.cmptChangeOrderVolTextBox.isAutoSellOpened = true;
                        this.cmptChangeOrderVolTextBox.DrawTextBox(this.tbCancelList, row, entrust, rctDrw, g, this.brokerHeight, this.L2IsShrink);
                    }
                    else
                    {
                        this.cmptChangeOrderVolTextBox.HideTxtAutoSellPrice();
                    }

                }
                else if (col == 4)
                {
                    // The icon box starts 6 px right and 4 px down inside the cell, is RowHeight
                    // wide and cell-height tall, and copies a same-size region from the bitmap
                    // origin. A cell at (500, 40) with height 24 and RowHeight 24 gives the
                    // destination (506, 44, 24, 24).
                    int rectWandH = tbCancelList.RowHeight;
                    int LeftX = (int)rctDrw.Left + 6;
                    int TopY = (int)rctDrw.Top + 4;
                    Rectangle rctDrwSrc = new Rectangle(LeftX, TopY, rectWandH, (int)rctDrw.Height);
                    Rectangle rctSrc = new Rectangle(0, 0, rectWandH, (int)rctDrw.Height);

                    // The grey icon wins for an order whose EntrustType contains "竞价" when
                    // IsOverMakeMatch is true. Hover is tested against the live cursor position in
                    // control's coordinates.
                    if (entrust.EntrustType.Contains("竞价") && IsOverMakeMatch(entrust.EntrustTime))
                    {
                        g.DrawImage(this.bmpDelIconForbid, rctDrwSrc, rctSrc, GraphicsUnit.Pixel);
                    }
                    else if (rctDrwSrc.Contains(this.control.PointToClient(Cursor.Position)))
                    {
                        g.DrawImage(this.bmpDelIconHover, rctDrwSrc, rctSrc, GraphicsUnit.Pixel);
                    }
                    else
                    {
                        g.DrawImage(this.bmpDelIcon, rctDrwSrc, rctSrc, GraphicsUnit.Pixel);
                    }
                }
                else if (col == 3 && entrust.Side == 1)
                {

                    try
                    {
                        if (row == 0)
                        {
                            this.autoSellTextBoxstartX = rctDrw.X;
                            this.autoSellTextBoxstartY = rctDrw.Y;
                            this.autoSellTextBoxstartWidth = rctDrw.Width;
                        }
                        //自动卖出文本框
                        if (btnTabCancelList.Focused)
                        {
                            this.cmptAutoSellPriceTextBox.DrawTextBox(this.tbCancelList, row, entrust, rctDrw, g, this.brokerHeight, this.L2IsShrink);
                            ;
                        }
                        else
                        {
                            this.cmptAutoSellPriceTextBox.HideTxtAutoSellPrice();
                        }

                    }
                    catch (Exception ex)
                    {

                    }

                }

                return String.Empty;
            });

            tbCancelList.CustomCellColor = new Func<int, int, Entrust, System.Drawing.Color>((row, col, entrust) =>
            {
                // Column 2 (side) is always red; columns 0, 1 and 3 take their colours from their
                // editors, and column 4 gets Color.Empty.
                System.Drawing.Color color = System.Drawing.Color.Empty;
                switch (col)
                {
                    case 0:
                        return cmptChangeOrderTextBox.GetCellColor(row, col, entrust);
                        break;
                    case 1:
                        return cmptChangeOrderVolTextBox.GetCellColor(row, col, entrust);
                        break;
                    case 2:
                        color = System.Drawing.Color.Red;
                        break;
                    case 3:
                        return cmptAutoSellPriceTextBox.GetCellColor(row, col, entrust);
                        break;
                }
                return color;
            });

            tbCancelList.CellMouseClick += new EventHandler<TableCellMouseClickEventArgs<Entrust>>((s, e) =>
            {   
                if (btnTabCancelList.Focused)
                {
                    if (e.ColumnIndex == 4 )
                    {
                        // Clicks on orders that show the grey icon are ignored, using the same
                        // test as the drawing code.
                        if (e.Element.EntrustType.Contains("竞价") && IsOverMakeMatch(e.Element.EntrustTime))
                        {
                            return;
                        }
                        RectangleF rctDrw = e.CellRectangle;
                        int LeftX = (int)rctDrw.Left ;
                        int TopY = (int)rctDrw.Top;
                        int rectWandH = (int)rctDrw.Height;
                        // The hit area is a square of the cell height at the cell's top-left
                        // corner, not the offset box the icon is drawn in. A cancel is sent only
                        // when isMounseInCancelRec is true and the order has an id.
                        Rectangle getEditrctDrw = new Rectangle(LeftX, TopY, rectWandH, rectWandH);
                        if (getEditrctDrw.Contains(e.Location) && isMounseInCancelRec  && e.Element.EntrustId != null)
                        {
                            // The cancel goes out as an HK UnOrder message carrying id, price,
                            // volume and symbol, and its result callback does nothing. Position
                            // and the cancel list are refreshed right after sending, but only when
                            // a login password is held.
                            CurrentInfo.Instance.PageSize = 10;
                            this.hsTradePB.GetMsg(new Action<object, object>(UnOrderResoult), MarketType.HK, MsgType.UnOrder, false, new object[] { e.Element.EntrustId, e.Element.EntrustPrice, e.Element.EntrustVolume, e.Element.Symbol });
                            if (!(string.IsNullOrEmpty(vTradeLogin.Password)))
                            { 
                                CurrentInfo.Instance.RefreshPosition();
                                CurrentInfo.Instance.RefreshCancelList();
                            }
                        }
                    }
                    else if (e.ColumnIndex == 3)
                    {
                        // Sell-side orders are skipped. For other orders in one of the listed
                        // statuses, a click while the auto-sell editor is showing re-applies
                        // auto-sell state to the cached list and re-sorts the table.
                        if(e.Element.Side == (int)EntrustSide.sell)
                        {
                            return;
                        }
                        OrdStatus status = e.Element.ordStatus;
                        if (status == OrdStatus.REPORTED
                            || status == OrdStatus.PART_FINISHED
                            || status == OrdStatus.REPORTING
                            || status == OrdStatus.ALL_FINISHED
                            || status == OrdStatus.DISABLED) 
                        {
                            if (this.cmptAutoSellPriceTextBox.isShowAutoSell)
                            {
                                cmptAutoSellPriceTextBox.UpdateEntrustAutoSell(StockCancelList, true);
                                BindTbCancelListDataSource();
                            }

                        }

                    }
                }
            });
        }

        
        private void DrawCommitImage(RectangleF rctDrw, Graphics g)
        {
            int rectWandH = tbCancelList.RowHeight;
            // Centres a RowHeight-wide icon in the cell, then shifts it 5 px right and 6 px down.
            // A 100-wide cell with RowHeight 24 centres at Left+38 and draws at Left+43.
            int LeftX = (int)(rctDrw.Left + (rctDrw.Width - rectWandH) / 2);
            int TopY = (int)rctDrw.Top;
            Rectangle rctDest = new Rectangle(LeftX + 5, TopY + 6, rectWandH, (int)rctDrw.Height);
            Rectangle rctSrc = new Rectangle(0, 0, rectWandH, (int)rctDrw.Height);
            g.DrawImage(GALMEZA.UI.Core.Resources.CoreRes.icon_32_yesselect, rctDest, rctSrc, GraphicsUnit.Pixel);
        }
        private void UnOrderResoult(object obj, object obj2)
        {

        }
        public void HideTxtAutoSellPrice()
        {
            this.cmptChangeOrderTextBox.HideTxtAutoSellPrice();
            this.cmptChangeOrderVolTextBox.HideTxtAutoSellPrice();
            this.cmptAutoSellPriceTextBox.HideTxtAutoSellPrice();
        }

        /// <summary>
        /// Picks the check by the order's time of day: before 12:00 it asks clock.IsEarlyMakeMatch,
        /// otherwise IsEveningMakeMatch. An order at 09:20 gets the early check and one at 12:00 or
        /// later the evening check. EntrustTime must be parseable by DateTime.Parse.
        /// </summary>
        private bool IsOverMakeMatch(string EntrustTime)
        {
            DateTime time = DateTime.Parse(EntrustTime);
            if (time.TimeOfDay < new TimeSpan(12, 0, 0))
            {
                return clock.IsEarlyMakeMatch();
            }
            return clock.IsEveningMakeMatch();
        }

        private void BindTbCancelListDataSource()
        {
            // Re-sorts the list the table already holds: rows with isAutoSellReported true come
            // first, then rows by EntrustTime descending. A null DataSource stays null, and
            // otherwise the table receives a new list object each time.
            this.tbCancelList.DataSource = this.tbCancelList.DataSource?.OrderByDescending(a => a.isAutoSellReported).ThenByDescending(a => a.EntrustTime).ToList();
            tbCancelList.Invalidate();
        }
    }
}
