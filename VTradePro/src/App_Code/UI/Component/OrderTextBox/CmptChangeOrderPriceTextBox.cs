/*
 * Overlays an editable price box with step-up and step-down buttons on each visible row of an
 * order table, and sends a change-order request once an edited price is committed. Boxes are made
 * lazily per EntrustId, cached in cmptAddTextboxDic and added to the host control; each draw shows
 * the boxes for rows inside the scrolled window and hides the rest. Typing, stepping or clicking
 * marks the edited order as the selected entrust in the trade-cache slot chosen by sourceFormType.
 * Moving to another order's box, clicking elsewhere in the host, or a click broadcast from another
 * box class commits the previous selection through CommitSelectEntrust.
 */
using GALMEZA.Common;
using GALMEZA.Service.Model;
using GALMEZA.Service.Storage;
using GALMEZA.Service.Storage.Model;
using GALMEZA.Service.TradeModel.Hs.Oms;
using GALMEZA.Service.VTrade;
using GALMEZA.Service.VTrade.Memory.Hs.Oms.Data;
using GALMEZA.UI.Core.Controls;
using static GALMEZA.UI.ViewModel.ModelEnum;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Management.Instrumentation;
using System.Security.Policy;
using System.Windows.Forms;
using UI.Style.Common;
using VTradePro.UI.Component;


namespace VTradePro.App_Code.UI.Component.OrderTextBox
{
    //修改价格
    public class CmptChangeOrderPriceTextBox : ChangeOrderTextBoxBase
    {       
        /// <summary>
        /// Supplies PriceUnitInfos, the price bands whose UnitPrice is the step used by the add and
        /// subtract buttons.
        /// </summary>
        private ISymbolDataService symbolDataService;
       
        /// <summary>
        /// Shared singleton cache that holds the selected order per form, so other instances may
        /// change the selection between calls.
        /// </summary>
        private readonly ITradeCacheService tradeCacheService;
        /// <summary>
        /// Sends the ChangeOrder message and passes ChangeOrderResoult as the callback.
        /// </summary>
        private ITradeMsg TradeMsg { get; set; }
        /// <summary>
        /// Local copy of the cache slot; GetSelectEntrust must refresh it before it is read in an
        /// event handler.
        /// </summary>
        private GALMEZA.Service.Model.Entrust selectEntrust;

        /// <summary>
        /// Picks the cache slot that is read and written, and DrawTextBox draws only when this is
        /// TradeInfo.
        /// </summary>
        public FormType sourceFormType { get; set; }
        public bool isAutoSellOpened { get; set; }
        /// <summary>
        /// The host control receives every box in its Controls list; the subscription lets clicks
        /// on other box types commit this instance's pending edit.
        /// </summary>
        public CmptChangeOrderPriceTextBox(ISymbolDataService symbolDataService, Control control)
        {

            this.symbolDataService = symbolDataService;
            this.control = control;
            TradeMsg = HsTradeClient.Instance;
            tradeCacheService = TradeCacheService.Instance;
            AppEvent.tradeInfoTxtMouseEvent += AppEvent_TradeInfoTxtMouseEvent;
        }

        /// <summary>
        /// Fixed to stock, so only stock price bands are matched when stepping.
        /// </summary>
        private GALMEZA.Service.Storage.Model.CodeType codeType = GALMEZA.Service.Storage.Model.CodeType.stock;
        /// <summary>
        /// obj is the class name raised by a box's MouseClick; a click from a box of this same
        /// class is ignored, since that click handles its own commit.
        /// </summary>
        private void AppEvent_TradeInfoTxtMouseEvent(object sender, object obj)
        {
            if(obj != null)
            {
                string txtName = obj.ToString();
                if (this.GetType().Name.Equals(txtName))
                    return;
                this.CommitSelectEntrust();
            }
        }

        /// <summary>
        /// Form types other than TradeInfo and L2Trade leave selectEntrust unchanged.
        /// </summary>
        private void GetSelectEntrust()
        {
            switch (sourceFormType)
            {
                case FormType.TradeInfo:
                    this.selectEntrust = this.tradeCacheService.tradeInfoSelectEntrust;
                    break;
                case FormType.L2Trade:
                    this.selectEntrust = this.tradeCacheService.l2SelectEntrust;
                    break;
            }
        }

        /// <summary>
        /// Form types other than TradeInfo and L2Trade write nothing.
        /// </summary>
        private void SetSelectEntrust(GALMEZA.Service.Model.Entrust entrust)
        {
            switch (sourceFormType)
            {
                case FormType.TradeInfo:
                    this.tradeCacheService.tradeInfoSelectEntrust = entrust;
                    break;
                case FormType.L2Trade:
                    this.tradeCacheService.l2SelectEntrust = entrust;
                    break;
            }
        }

        /// <summary>
        /// Works out which table rows are on screen from the scroll state, then shows a box on the
        /// given row if it is inside that window and hides the boxes of rows above and below it.
        /// </summary>
        public void DrawTextBoxTradeInfo(DrwTable<GALMEZA.Service.Model.Entrust> tbCancelList, int row, GALMEZA.Service.Model.Entrust entrust, RectangleF rctDrw)
        {
            var scrollY = tbCancelList.ScrollY;
            int scrollOffset = scrollY.ScrollOffset;
            float scrolledHeight = scrollY.ScrolledHeight;

            var visibleRows = Convert.ToInt32(scrollY.Height / tbCancelList.RowHeight);
            var yOffset = Math.Abs(scrolledHeight) % scrollOffset;

            // The quotient is a float, so Convert.ToInt32 rounds rather than truncates. Example:
            // ScrolledHeight -60, ScrollOffset 20, Height 200, RowHeight 20 gives hideRows 3 and
            // minVisibleRow 13, so rows 3 to 12 get boxes.
            var hideRows = Convert.ToInt32(Math.Abs(scrolledHeight) / scrollOffset);
            var minVisibleRow = Convert.ToInt32(hideRows + visibleRows);

            bool autoSellOpened = true;

            if (row >= hideRows && row < minVisibleRow)
            {
                if (autoSellOpened)
                {
                    // A box is made once per EntrustId and reused on every later draw of that
                    // order.
                    if (!this.cmptAddTextboxDic.TryGetValue(entrust.EntrustId, out CmptAddTextbox txtAutoSellPrice))
                    {
                        txtAutoSellPrice = this.GetTxtAutoSellPrice(entrust);
                        this.cmptAddTextboxDic.Add(entrust.EntrustId, txtAutoSellPrice);
                    }

                    var rowHeight = tbCancelList.RowHeight;
                    // Casting truncates the float cell rectangle to whole pixels.
                    var locationPoint = new Rectangle((int)rctDrw.X, (int)rctDrw.Y, (int)rctDrw.Width, (int)rctDrw.Height);

                    txtAutoSellPrice.Visible = true;

                    // The price stays editable only for orders that are not market or at-auction
                    // and are REPORTED or PART_FINISHED.
                    switch (entrust.orderType)
                    {
                        case OrderType.Market:
                        case OrderType.Bidding:
                            txtAutoSellPrice.Enabled = false;
                            break;
                        default:
                            switch (entrust.ordStatus)
                            {
                                case OrdStatus.REPORTED:
                                case OrdStatus.PART_FINISHED:
                                    txtAutoSellPrice.Enabled = true;
                                    break;
                                default:
                                    txtAutoSellPrice.Enabled = false;
                                    break;
                            }
                            break;
                    }

                    // GetTxtAutoSellPrice already adds new boxes, so this check keeps a box from
                    // being added twice.
                    if (!control.Controls.Contains(txtAutoSellPrice))
                    {
                        control.Controls.Add(txtAutoSellPrice);
                    }

                    txtAutoSellPrice.Draw(locationPoint);
                }
            }

            // Rows before hideRows are scrolled off the top; their boxes are hidden but stay
            // cached.
            for (int i = 0; i < hideRows; i++)
            {
                var item = tbCancelList.DataSource.ToList()[i];
                if (cmptAddTextboxDic.TryGetValue(item.EntrustId, out CmptAddTextbox txtAutoSellPrice))
                {
                    txtAutoSellPrice.Visible = false;
                }
            }

            // Rows from minVisibleRow to the end are below the window.
            for (int i = minVisibleRow; i < tbCancelList.DataSource.Count(); i++)
            {
                var item = tbCancelList.DataSource.ToList()[i];
                if (cmptAddTextboxDic.TryGetValue(item.EntrustId, out CmptAddTextbox txtAutoSellPrice))
                {
                    txtAutoSellPrice.Visible = false;
                }
            }
        }

        /// <summary>
        /// Form types other than TradeInfo draw no boxes.
        /// </summary>
        public void DrawTextBox(DrwTable<GALMEZA.Service.Model.Entrust> tbCancelList, int row, GALMEZA.Service.Model.Entrust entrust, RectangleF rctDrw)
        {
            if (this.sourceFormType == FormType.TradeInfo)
            {
                this.DrawTextBoxTradeInfo(tbCancelList, row, entrust, rctDrw);
            }
        }

        /// <summary>
        /// Always returns Color.Empty; its real effect is recolouring the box text. Example:
        /// EntrustPrice 10.5 with text "10.6" gets the selected colour, and text "10.5" the normal
        /// content colour. Unparsable text or a missing box leaves the colour as it was.
        /// </summary>
        public Color GetCellColor(int row, int col, GALMEZA.Service.Model.Entrust entrust)
        {
            Color result = Color.Empty;

            if (this.cmptAddTextboxDic.TryGetValue(entrust.EntrustId, out CmptAddTextbox txtAutoSellPrice))
            {
                if (decimal.TryParse(txtAutoSellPrice.Text.Trim(), out decimal autoPrice))
                {
                    if (entrust.EntrustPrice == autoPrice)
                    {
                        txtAutoSellPrice.ForeColor = FontColorCommon.CrTableContent;                     
                        return result;
                    }
                    else
                    {
                        txtAutoSellPrice.ForeColor = ColorCommon.CrTableSelected;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Builds a box bound to the order, starting from its current price, and wires the step
        /// buttons, typing and clicks to record the selection.
        /// </summary>
        private CmptAddTextbox GetTxtAutoSellPrice(GALMEZA.Service.Model.Entrust entrust)
        {
            var txtSellPrice = new CmptAddTextbox();
            txtSellPrice.ImgBgColor = ColorCommon.CrPanelBack;

            InitTextBox(txtSellPrice);

            txtSellPrice.bindDataObj = entrust;
            txtSellPrice.Text = entrust.EntrustPrice.ToString();
            txtSellPrice.PaddingEx = new Padding(15, 5, 15, 0);
            txtSellPrice.TabIndex = 2;
            txtSellPrice.TextAlign = HorizontalAlignment.Center;
            txtSellPrice.ShortcutsEnabled = true;

            // Steps up by the unit of the band holding the current price, where LowPrice <= price
            // < HightPrice. Example: band [10,20) with unit 0.02 turns 10.5 into 10.52. Zero or
            // unparsable text jumps to 0.01.
            txtSellPrice.AddMouseClick += (s, e) =>
            {
                this.GetSelectEntrust();

                decimal.TryParse(txtSellPrice.Text, out decimal curPrice);
                if (curPrice == 0)
                {
                    txtSellPrice.Text = "0.01";
                    this.CommitAutoSellPriceByEditTxtSellPrice(txtSellPrice, 0.01m);
                    return;
                }

                var priceUnitInfo = symbolDataService.PriceUnitInfos.Where(a => a.HightPrice > curPrice && a.LowPrice <= curPrice && a.codeType == this.codeType).FirstOrDefault();
                // With no matching band the price is kept and only the selection is recorded.
                if (priceUnitInfo == null)
                {
                    this.CommitAutoSellPriceByEditTxtSellPrice(txtSellPrice, curPrice);
                    return;
                }
                else
                {
                    curPrice += priceUnitInfo.UnitPrice;
                    if (curPrice > 0)
                    {
                        txtSellPrice.Text = curPrice.ToString();
                    }
                    this.CommitAutoSellPriceByEditTxtSellPrice(txtSellPrice, curPrice);
                }
            };

            // Steps down by the unit of the band holding the current price. At a boundary such as
            // 10 in band [10,20) the lower step uses that band's unit.
            txtSellPrice.SubMouseClick += (s, e) =>
            {
                this.GetSelectEntrust();

                decimal.TryParse(txtSellPrice.Text, out decimal curPrice);
                // 0 and 0.01 are the floor; the price is not lowered further.
                if (curPrice == 0 || curPrice == 0.01m)
                {
                    this.CommitAutoSellPriceByEditTxtSellPrice(txtSellPrice, curPrice);
                    return;
                }

                var priceUnitInfo = symbolDataService.PriceUnitInfos.Where(a => a.HightPrice > curPrice && a.LowPrice <= curPrice && a.codeType == this.codeType).FirstOrDefault();
                // With no matching band the box is cleared to 0, which marks the order selected
                // without sending.
                if (priceUnitInfo == null)
                {
                    txtSellPrice.Text = "0";
                    this.CommitAutoSellPriceByEditTxtSellPrice(txtSellPrice, 0m);
                    return;
                }
                else
                {
                    curPrice = curPrice - priceUnitInfo.UnitPrice;
                    // A result at or below zero leaves the text as it was, although that value is
                    // still passed on.
                    if (curPrice > 0)
                    {
                        txtSellPrice.Text = curPrice.ToString();
                    }
                    this.CommitAutoSellPriceByEditTxtSellPrice(txtSellPrice, curPrice);
                }
            };

            // Keeps the text a non-negative number of at most six characters and records the order
            // as selected after each change.
            txtSellPrice.TextChanged += (s, e) =>
            {
                this.GetSelectEntrust();

                if (string.IsNullOrEmpty(txtSellPrice.Text))
                {
                    this.CommitAutoSellPriceByEditTxtSellPrice(txtSellPrice, 0);
                    return;
                }

                // A leading minus clears the box and records nothing.
                if (txtSellPrice.Text.StartsWith("-"))
                {
                    txtSellPrice.Text = string.Empty;
                    return;
                }

                if (CheckDigit.CheckIsDigit(txtSellPrice.Text))
                {
                    // Example: "123.4567" is cut to "123.45".
                    if (txtSellPrice.Text.Length > 6)
                    {
                        txtSellPrice.Text = txtSellPrice.Text.Substring(0, 6);
                    }
                    decimal.TryParse(txtSellPrice.Text, out decimal price);
                    if (price < 0)
                    {
                        price = 0;
                        txtSellPrice.Text = string.Empty;
                    }
                    this.CommitAutoSellPriceByEditTxtSellPrice(txtSellPrice, price);
                }
                else
                {
                    txtSellPrice.Text = string.Empty;
                    this.CommitAutoSellPriceByEditTxtSellPrice(txtSellPrice, 0m);
                }
            };

            // Broadcasts this class name so boxes of other classes commit their pending edits.
            txtSellPrice.MouseClick += (s, e) =>
            {
                AppEvent.OnTradeInfoTxtMouseEvent(s, this.GetType().Name);

                this.GetSelectEntrust();

                var oldEntrust = txtSellPrice.bindDataObj as GALMEZA.Service.Model.Entrust;
                // Clicking a different order's box first sends the edit pending on the previously
                // selected order.
                if (this.selectEntrust != null && !this.selectEntrust.EntrustId.Equals(oldEntrust.EntrustId))
                {
                    this.CommitSelectEntrust();
                }

                // The order becomes selected only when its box holds a positive price.
                if (decimal.TryParse(txtSellPrice.Text, out decimal price) && price > 0)
                {
                    this.SetSelectEntrust(oldEntrust);
                }
            };

            control.Controls.Add(txtSellPrice);
            return txtSellPrice;
        }

        /// <summary>
        /// Sends nothing for this box itself; it only moves the selection to the edited order,
        /// first committing a different order that was selected. The actual send for this order
        /// happens on a later CommitSelectEntrust.
        /// </summary>
        private void CommitAutoSellPriceByEditTxtSellPrice(CmptAddTextbox txtSellPrice, decimal curPrice)
        {
            var oldEntrust = txtSellPrice.bindDataObj as GALMEZA.Service.Model.Entrust;

            switch (oldEntrust.ordStatus)
            {
                case OrdStatus.REPORTED:
                case OrdStatus.PART_FINISHED:
                    // For a live order, an empty or unchanged price just records the selection,
                    // replacing any previous one without committing it.
                    if (curPrice == 0 || curPrice == oldEntrust.EntrustPrice)
                    {
                        this.SetSelectEntrust(oldEntrust);
                        return;
                    }
                    break;
            }

            if (this.selectEntrust != null)
            {
                // Re-editing the order that is already selected needs no commit.
                if (oldEntrust.EntrustId == this.selectEntrust.EntrustId)
                {
                    return;
                }

                this.CommitSelectEntrust();
                this.SetSelectEntrust(oldEntrust);
            }
            else
            {
                this.SetSelectEntrust(oldEntrust);
            }
        }

        /// <summary>
        /// Sends the price-change request for the selected order. It acts only when the order is
        /// REPORTED or PART_FINISHED and still has a box.
        /// </summary>
        public void CommitSelectEntrust()
        {
            if (this.selectEntrust != null)
            {
                switch (this.selectEntrust.ordStatus)
                {
                    case OrdStatus.REPORTED:
                    case OrdStatus.PART_FINISHED:
                        if (this.cmptAddTextboxDic.TryGetValue(this.selectEntrust.EntrustId, out CmptAddTextbox txtSellPrice))
                        {
                            var result = decimal.TryParse(txtSellPrice.Text.Trim(), out decimal price);
                            // An empty, zero or unchanged price restores the box to the order's
                            // current price and sends nothing.
                            if (string.IsNullOrEmpty(txtSellPrice.Text.Trim())
                                || (result && price == 0m)
                                || price == this.selectEntrust.EntrustPrice)
                            {
                                txtSellPrice.Text = this.selectEntrust.EntrustPrice.ToString();
                                return;
                            }

                            // Unparsable text sends nothing; only a repaint follows.
                            if (result)
                            {
                                // When the setting asks for confirmation and the user declines,
                                // the box reverts to the order's price.
                                if (CfgWholeSet.Current.Trade.ShowChangeOrderMsg && !ChangeOrderConfim.ChekConfim(this.selectEntrust, price, this.selectEntrust.EntrustVolume))
                                {
                                    txtSellPrice.Text = this.selectEntrust.EntrustPrice.ToString();
                                    return;
                                }
                                // Only the price changes; the order's id, current volume and
                                // symbol are sent with it.
                                this.TradeMsg.GetMsg(this.ChangeOrderResoult, MarketType.HK, MsgType.ChangeOrder, false, new object[]{
                                        selectEntrust.EntrustId,
                                        price,
                                        selectEntrust.EntrustVolume,
                                        selectEntrust.Symbol
                                });
                            }

                            // Repainting lets GetCellColor recolour the box against the order's
                            // price.
                            this.control.Invalidate();
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Shared look for the boxes; the starting location is replaced when Draw receives the cell
        /// rectangle.
        /// </summary>
        private void InitTextBox(DefTextBox txt)
        {
            txt.Visible = true;
            txt.PaddingEx = new Padding(5, 4, 5, 1);
            txt.BorderPositon = DefTextBox.BorderPos.Left | DefTextBox.BorderPos.Top | DefTextBox.BorderPos.Right | DefTextBox.BorderPos.Bottom;
            txt.Location = new Point(100, 100);
            txt.BackColor = ColorCommon.CrPanelBack;
            txt.BorderColor = ColorCommon.CrComboBorder2;
        }

        /// <summary>
        /// Boxes are hidden but stay cached and inside the host control.
        /// </summary>
        public void HideTxtAutoSellPrice()
        {
            foreach (var txtAutoSellPrice in this.cmptAddTextboxDic.Values)
            {
                txtAutoSellPrice.Visible = false;
            }
        }

        /// <summary>
        /// Uses the local selection without refreshing it from the cache, and does nothing when
        /// none is held.
        /// </summary>
        public void CancelWaitCommit()
        {
            if (this.selectEntrust == null)
                return;

            CancelPriceWaitCommit(this.selectEntrust);
        }

        /// <summary>
        /// A click that misses every visible box moves focus to focusDefTextBox and commits the
        /// pending edit. Without a focus target nothing happens.
        /// </summary>
        public void Control_MouseClick(object sender, MouseEventArgs e, DefTextBox focusDefTextBox=null)
        {
            bool controlVisibleMouse = false;
            foreach (var txtAutoSellPrice in cmptAddTextboxDic.Values)
            {
                if (txtAutoSellPrice.Visible)
                {
                    if (txtAutoSellPrice.ClientRectangle.Contains(e.Location))
                    {
                        controlVisibleMouse = true;
                        break;
                    }
                }
            }

            if (!controlVisibleMouse&&focusDefTextBox!=null)
            {
                focusDefTextBox.Focus();
                this.GetSelectEntrust();
                this.CommitSelectEntrust();
            }
        }

        /// <summary>
        /// Hides boxes first, then updates box prices from the same list of cancellable orders.
        /// </summary>
        public void UpdateByCanCancelEntrust(List<GALMEZA.Service.Model.Entrust> stockCancels)
        {
            this.HideTxtByCanCancelEntrust1(stockCancels);
            UpdateTextboxPriceByCanCancelEntrust(stockCancels);
        }
    }
}
