/*
 * Shows an editable quantity box over the top rows of an L2 order table, so the user can change an
 * open order's volume by typing or with add and subtract buttons. When the panel is shrunk, it
 * paints the order's AutoSellPrice as plain text instead. Boxes are built per EntrustId, cached in
 * the inherited cmptAddTextboxDic and reused. The selected order is kept in selectEntrust, in the
 * shared trade cache slot chosen by sourceFormType, and, for L2Trade, in preSelectEntrust.
 * Switching orders, clicking outside the boxes, or an app-wide L2 click from another component
 * type in the same window group calls CommitSelectEntrust, which checks the new volume and sends a
 * change-order request without a confirmation prompt.
 */
using GALMEZA.Common;
using GALMEZA.Service;
using GALMEZA.Service.Model;
using GALMEZA.Service.Storage;
using GALMEZA.Service.Storage.Model;
using GALMEZA.Service.TradeModel.Hs.Oms;
using GALMEZA.Service.VTrade.Memory.Hs.Oms.Data;
using GALMEZA.UI.Core.Controls;
using static GALMEZA.UI.ViewModel.ModelEnum;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using UI.Style.Common;
using VTradePro.UI.Component;
using static GALMEZA.Common.AppEvent;

namespace VTradePro.App_Code.UI.Component.OrderTextBox
{
    /// <summary>
    /// 更改订单数量
    /// </summary>
    public class CmptChangeOrderVolTextBoxL2 : ChangeOrderTextBoxVolBase
    {
        private ISymbolDataService symbolDataService;
        /// <summary>
        /// Shared singleton cache holding the selected order for each form type. Every instance of
        /// this class writes the same slot for its form type.
        /// </summary>
        private readonly ITradeCacheService tradeCacheService;
        /// <summary>
        /// Only GetSelectEntrust assigns this field. SetSelectEntrust updates the cache and
        /// preSelectEntrust, but not this field.
        /// </summary>
        private Entrust selectEntrust;
        /// <summary>
        /// Written on every L2Trade call of SetSelectEntrust, so it mirrors the last order this
        /// instance put into the shared l2 slot. Control_MouseClick writes it back into that slot
        /// before committing.
        /// </summary>
        private Entrust preSelectEntrust;//保留上一个选择的委托单，当按钮提交的时候要进行上一个的提交，否则会提交两次
        /// <summary>
        /// Trade client singleton used by CommitSelectEntrust to send the change-order request.
        /// </summary>
        GALMEZA.Service.VTrade.ITradeMsg TradeMsg { get; set; }

        /// <summary>
        /// 界面出发类型
        /// </summary>
        public FormType sourceFormType { set; get; }

        /// <summary>
        /// 是否打开条件单
        /// </summary>
        public bool isAutoSellOpened { get; set; }
        /// <summary>
        /// 买卖盘口对应的窗口ID
        /// </summary>
        private string frmGroupId { get; set; }
        CodeType codeType = CodeType.stock;

        /// <summary>
        /// frmGroupId ties this instance to one window group, so app-wide L2 clicks from other
        /// groups are ignored. control is the host that the boxes are added to and painted on.
        /// </summary>
        public CmptChangeOrderVolTextBoxL2(string frmGroupId, ISymbolDataService symbolDataService, Control control)
        {
            this.frmGroupId = frmGroupId;
            this.symbolDataService = symbolDataService;
            this.control = control;
            TradeMsg = GALMEZA.Service.VTrade.HsTradeClient.Instance;
            tradeCacheService = GALMEZA.Service.VTrade.Memory.Hs.Oms.Data.TradeCacheService.Instance;
            //交易信息窗口点击处理由AppEvent包来接收，这样三窗口保持同步
            AppEvent.l2TxtMouseEvent += AppEvent_L2TxtMouseEvent;
        }

        /// <summary>
        /// Commits the pending edit only for clicks raised in the same window group by a component
        /// of another type. Events from other groups, from any instance of this class, or with a
        /// null obj are ignored.
        /// </summary>
        private void AppEvent_L2TxtMouseEvent(string sourceFrmGroupId, object obj)
        {
            if (obj != null)
            {
                if (frmGroupId != sourceFrmGroupId)
                {
                    return;
                }
                string name = obj.ToString();
                if (this.GetType().Name.Equals(name))
                {
                    return;
                }
                CommitSelectEntrust();
            }
        }

        /// <summary>
        /// If nothing is selected and a box is given, the box's order becomes the selection,
        /// locally and in the cache. Otherwise selectEntrust is reloaded from the cache slot for
        /// sourceFormType and may become null. Other form types leave it unchanged.
        /// </summary>
        private void GetSelectEntrust(CmptAddTextbox cmptAddTextbox = null)
        {
            if (selectEntrust == null && cmptAddTextbox != null)
            {
                var entrust = cmptAddTextbox.bindDataObj as Entrust;
                selectEntrust = entrust;
                SetSelectEntrust(entrust);
                return;
            }
            switch (sourceFormType)
            {
                case FormType.TradeInfo:
                    selectEntrust = tradeCacheService.tradeInfoSelectEntrust;
                    break;
                case FormType.L2Trade:
                    selectEntrust = tradeCacheService.l2SelectEntrust;
                    break;
            }
        }

        /// <summary>
        /// Publishes the selection to the cache slot for sourceFormType. The L2Trade branch also
        /// records it in preSelectEntrust, and other form types write nothing.
        /// </summary>
        private void SetSelectEntrust(Entrust entrust)
        {
            switch (sourceFormType)
            {
                case FormType.TradeInfo:
                    tradeCacheService.tradeInfoSelectEntrust = entrust;
                    break;
                case FormType.L2Trade:
                    tradeCacheService.l2SelectEntrust = entrust;
                    preSelectEntrust = entrust;
                    break;
            }
        }

        /// <summary>
        /// 绘制输入框
        /// </summary>
        /// <param name="tbCancelList">绑定的表格</param>
        /// <param name="row">当前绑定的数据</param>
        public void DrawTextBox(DrwTable<Entrust> tbCancelList, int row, Entrust entrust, RectangleF rctDrw, Graphics g, int brokerHeight, bool L2IsShrink)
        {
            // Any exception while drawing is caught and dropped, so a failed paint leaves the
            // boxes in whatever state they had reached.
            try
            {
                // Row capacity comes from the host height minus brokerHeight and a fixed 372. A
                // partial row counts only when more than 85% of it fits. Example: 27 px left over
                // with RowHeight 30 gives 0.9, so one more row is counted, while 20 px gives 0.67
                // and is not.
                int conrolHeight = control.ClientRectangle.Height - brokerHeight - 372;
                int drwCount = Convert.ToInt32(conrolHeight / tbCancelList.RowHeight);
                if ((double)conrolHeight % tbCancelList.RowHeight / tbCancelList.RowHeight > 0.85)
                {
                    drwCount += 1;
                }
                // There is no scroll offset here; rows 0 to drwCount-1 are treated as visible.
                if (row < drwCount)
                {
                    // Expanded panel: a box is built the first time an EntrustId is drawn and
                    // reused after that.
                    if (!L2IsShrink)
                    {
                        CmptAddTextbox txtSellPrice;
                        if (!this.cmptAddTextboxDic.TryGetValue(entrust.EntrustId, out txtSellPrice))
                        {
                            txtSellPrice = GetTxtAutoSellPrice(entrust);
                            this.cmptAddTextboxDic.Add(entrust.EntrustId, txtSellPrice);
                        }

                        // The box is drawn one pixel above the cell, with the float rectangle
                        // truncated to whole pixels.
                        Rectangle rct = new Rectangle((int)rctDrw.X, (int)rctDrw.Y - 1, (int)rctDrw.Width, (int)rctDrw.Height);
                        txtSellPrice.Visible = true;

                        // Conditional and OCO orders are always read-only. Other orders are
                        // editable only while REPORTED or PART_FINISHED.
                        switch (entrust.orderType)
                        {
                            //条件单不能改数量
                            case GALMEZA.Service.Model.OrderType.Conditional:
                            case GALMEZA.Service.Model.OrderType.OcoCondition:
                                {
                                    txtSellPrice.Enabled = false;
                                    break;
                                }
                            default:
                                switch (entrust.ordStatus)
                                {
                                    //等待成交和部分成交才能改数量
                                    case OrdStatus.REPORTED:
                                    case OrdStatus.PART_FINISHED:
                                        txtSellPrice.Enabled = true;
                                        break;
                                    default:
                                        txtSellPrice.Enabled = false;
                                        break;
                                }
                                break;
                        }

                        // Re-adds the box when it is no longer a child of the host, so a cached
                        // box can appear again.
                        if (!this.control.Controls.Contains(txtSellPrice))
                        {
                            this.control.Controls.Add(txtSellPrice);
                        }

                        txtSellPrice.Draw(rct);
                    }
                    else
                    {
                        // Shrunk panel: the AutoSellPrice is painted as text 4 px below the cell
                        // top. This order's box is hidden if it exists, and no box is created.
                        Rectangle rct = new Rectangle((int)rctDrw.X, (int)rctDrw.Y + 4, (int)rctDrw.Width, (int)rctDrw.Height);
                        g.DrawString(entrust.AutoSellPrice.ToString(),
                            FontCommon.CaptionTitleFont,
                            BrushCommon.LabelBrush2,
                            rct);
                        CmptAddTextbox txtSellPrice;
                        if (this.cmptAddTextboxDic.TryGetValue(entrust.EntrustId, out txtSellPrice))
                        {
                            txtSellPrice.Visible = false;
                        }
                    }
                }

                // Rows from drwCount to the end of the data source have their cached boxes hidden.
                for (int i = drwCount; i < tbCancelList.DataSource.Count(); i++)
                {
                    var item = tbCancelList.DataSource.ToList()[i];
                    if (this.cmptAddTextboxDic.TryGetValue(item.EntrustId, out var txtSellPrice))
                    {
                        txtSellPrice.Visible = false;
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Builds the box for one order. The box is bound through bindDataObj, starts with the
        /// order's EntrustVolume as unit text, gets its edit handlers wired and is added to the
        /// host.
        /// </summary>
        private CmptAddTextbox GetTxtAutoSellPrice(Entrust entrust)
        {
            CmptAddTextbox txtSellPrice = new CmptAddTextbox();
            txtSellPrice.ImgBgColor = ColorCommon.CrPanelBack;
            InitTextBox(txtSellPrice);
            txtSellPrice.bindDataObj = entrust;
            txtSellPrice.Text = UnitConvert.ConvertIntToUnitStr(entrust.EntrustVolume);
            txtSellPrice.PaddingEx = new Padding(15, 5, 15, 0);
            txtSellPrice.TabIndex = 2;
            txtSellPrice.TextAlign = HorizontalAlignment.Center;
            txtSellPrice.ShortcutsEnabled = true;
            // Each button makes sure a selection exists, falling back to this box's order. It then
            // steps the value by +1 or -1 through UpdateText.
            txtSellPrice.AddMouseClick += (s, e) =>
            {
                GetSelectEntrust(txtSellPrice);
                UpdateText(txtSellPrice, 1);
            };
            txtSellPrice.SubMouseClick += (s, e) =>
            {
                GetSelectEntrust(txtSellPrice);
                UnitConvert.ConvertToInt(txtSellPrice.Text, out int inputedVol);
                UpdateText(txtSellPrice, -1);
            };

            // A leading minus clears the box. Digits or a number with a unit suffix are kept, cut
            // to six characters (for example "1234567" becomes "123456"), and sent to UpdateText
            // with step 0. Any other text clears the box and only moves the selection to this
            // order.
            txtSellPrice.TextChanged += (s, e) =>
            {
                GetSelectEntrust(txtSellPrice);
                if (txtSellPrice.Text.StartsWith("-"))
                {
                    txtSellPrice.Text = "";
                    return;
                }
                if (CheckDigit.CheckIsDigit(txtSellPrice.Text) || CheckDigit.CheckIsEndWithUnit(txtSellPrice.Text))
                {
                    if (txtSellPrice.Text.Length > 6)
                    {
                        txtSellPrice.Text = txtSellPrice.Text.Substring(0, 6);
                    }
                    UpdateText(txtSellPrice, 0);
                }
                else
                {
                    txtSellPrice.Text = "";
                    CommitAutoSellPriceByEditTxtSellPrice(txtSellPrice, 0);
                }
            };
            // Raises the L2 click for this window group so other component types there commit
            // their edits. If the old selection is a different order, it is committed. This order
            // is selected only if its text parses to a positive number.
            txtSellPrice.MouseClick += (s, e) =>
            {
                AppEvent.OnL2TxtMouseEvent(frmGroupId, this.GetType().Name);
                GetSelectEntrust(txtSellPrice);
                var bindEntrust = txtSellPrice.bindDataObj as Entrust;
                //进行数量改变
                if (selectEntrust != null && !selectEntrust.EntrustId.Equals(bindEntrust.EntrustId))
                {
                    CommitSelectEntrust();
                }
                if (UnitConvert.ConvertToInt(txtSellPrice.Text, out int sellPrice) && sellPrice > 0)
                {
                    this.SetSelectEntrust(bindEntrust);
                }
            };
            this.control.Controls.Add(txtSellPrice);
            return txtSellPrice;
        }

        /// <summary>
        /// Skipped when the text does not parse. Otherwise the inherited UpdateTextBuyVolme applies
        /// step muilt to the parsed value using the selected order's symbol, so selectEntrust must
        /// be set. Each caller above runs GetSelectEntrust with the box first.
        /// </summary>
        private void UpdateText(CmptAddTextbox txtSellPrice, int muilt)
        {
            if (UnitConvert.ConvertToInt(txtSellPrice.Text, out int curPrice))
            {
                UpdateTextBuyVolme(selectEntrust.Symbol, txtSellPrice, muilt, curPrice);
                CommitAutoSellPriceByEditTxtSellPrice(txtSellPrice, curPrice);
            }
        }

        /// <summary>
        /// 当修改数量框的数值的时候确定选择的委托单
        /// </summary>
        /// <param name="txtSellPrice"></param>
        /// <param name="curPrice"></param>
        void CommitAutoSellPriceByEditTxtSellPrice(CmptAddTextbox txtSellPrice, int curPrice)
        {
            Entrust entrust = txtSellPrice.bindDataObj as Entrust;

            // For an open order, a value of 0 or a value equal to its EntrustPrice only selects
            // it. Otherwise a different, already selected order is committed before this one is
            // selected. The same order returns with no commit.
            switch (entrust.ordStatus)
            {
                case OrdStatus.REPORTED:
                case OrdStatus.PART_FINISHED:
                    if (curPrice == 0 || curPrice == entrust.EntrustPrice)
                    {
                        this.SetSelectEntrust(entrust);
                        return;
                    }
                    break;
            }

            //将原来选中的提交了，然后设置现在选中的状态
            if (this.selectEntrust != null)
            {
                if (entrust.EntrustId == selectEntrust.EntrustId)
                {
                    return;
                }
                CommitSelectEntrust();
                this.SetSelectEntrust(entrust);
            }
            else
            {
                this.SetSelectEntrust(entrust);
            }
        }

        /// <summary>
        /// 提交选择的委托单
        /// </summary>
        public void CommitSelectEntrust()
        {
            // Handles only a selected REPORTED or PART_FINISHED order that already has a box;
            // anything else does nothing.
            if (selectEntrust != null)
            {
                switch (selectEntrust.ordStatus)
                {
                    case OrdStatus.PART_FINISHED:
                    case OrdStatus.REPORTED:
                        {
                            if (cmptAddTextboxDic.TryGetValue(selectEntrust.EntrustId, out CmptAddTextbox txtSellPrice))
                            {
                                bool isConvert = UnitConvert.ConvertToInt(txtSellPrice.Text.Trim(), out int curPrice);
                                // Empty text, zero or an unchanged volume puts the original volume
                                // text back and sends nothing. Example: EntrustVolume 500 with the
                                // box showing 500.
                                if (string.IsNullOrEmpty(txtSellPrice.Text.Trim()) || (isConvert && curPrice == 0) || curPrice == selectEntrust.EntrustVolume)
                                {
                                    txtSellPrice.Text = UnitConvert.ConvertIntToUnitStr(selectEntrust.EntrustVolume);
                                    return;
                                }
                                // Text that did not parse skips the check and the request and only
                                // repaints. No confirmation prompt is shown before a request.
                                if (isConvert)
                                {
                                    // A failed inherited volume check restores the original volume
                                    // text and stops.
                                    if (!CheckChangeOrderVol(selectEntrust, txtSellPrice, curPrice))
                                    {
                                        txtSellPrice.Text = UnitConvert.ConvertIntToUnitStr(selectEntrust.EntrustVolume);
                                        return;
                                    }
                                    // Sends the change for the HK market with the order id, its
                                    // unchanged price, the new volume and the symbol. The result
                                    // goes to the inherited ChangeOrderResoult callback, and the
                                    // selection stays set.
                                    TradeMsg.GetMsg(ChangeOrderResoult, GALMEZA.Service.Model.MarketType.HK, GALMEZA.Service.Model.MsgType.ChangeOrder, false, selectEntrust.EntrustId, selectEntrust.EntrustPrice, curPrice, selectEntrust.Symbol);
                                }
                                control.Invalidate();
                            }
                            break;
                        }
                }
            }
        }
        /// <summary>
        /// Hands the selected order to the inherited CancelQtyWaitCommit. Does nothing when no
        /// order is selected.
        /// </summary>
        public void CancelWaitCommit()
        {
            if (selectEntrust == null)
            {
                return;
            }
            CancelQtyWaitCommit(selectEntrust);
        }

        /// <summary>
        /// Common styling for a new box: four-sided border, panel colours and the small text font.
        /// </summary>
        private void InitTextBox(GALMEZA.UI.Core.Controls.DefTextBox txt)
        {
            txt.Visible = true;
            txt.PaddingEx = new Padding(5, 4, 5, 1);
            txt.BorderPositon = GALMEZA.UI.Core.Controls.DefTextBox.BorderPos.Left | GALMEZA.UI.Core.Controls.DefTextBox.BorderPos.Top | GALMEZA.UI.Core.Controls.DefTextBox.BorderPos.Right | GALMEZA.UI.Core.Controls.DefTextBox.BorderPos.Bottom;
            txt.Location = new Point(100, 100);
            txt.BackColor = ColorCommon.CrPanelBack;
            txt.BorderColor = ColorCommon.CrComboBorder2;
            txt.Font = FontCommon.TextFontSmall;
        }
        /// <summary>
        /// Hides all cached boxes without removing them. The next expanded draw shows the rows that
        /// fit again.
        /// </summary>
        public void HideTxtAutoSellPrice()
        {
            foreach (var item in cmptAddTextboxDic.Values)
            {
                item.Visible = false;
            }
        }

        /// <summary>
        /// A click on the host that falls outside every visible box (tested against each box's
        /// ClientRectangle) moves focus to focusDefTextBox and commits. Without focusDefTextBox
        /// nothing happens.
        /// </summary>
        public void Control_MouseClick(object sender, MouseEventArgs e, GALMEZA.UI.Core.Controls.DefTextBox focusDefTextBox = null)
        {
            bool isInCmptAddcell = false;
            foreach (var item in cmptAddTextboxDic.Values)
            {
                if (item.Visible)
                {
                    if (item.ClientRectangle.Contains(e.Location))
                    {
                        isInCmptAddcell = true;
                        break;
                    }
                }
            }
            if (!isInCmptAddcell && focusDefTextBox != null)
            {
                focusDefTextBox.Focus();
                // Writes this instance's last chosen order back into the shared slot before
                // reloading. The commit then targets that order even if the slot was changed
                // elsewhere in the meantime.
                if (preSelectEntrust != null)
                {
                    SetSelectEntrust(preSelectEntrust);
                }
                GetSelectEntrust();
                CommitSelectEntrust();
            }
        }

        /// <summary>
        /// Runs the inherited hide step first, then the inherited volume refresh, for the given
        /// cancellable orders.
        /// </summary>
        public void UpdateByCanCancelEntrust(System.Collections.Generic.List<Entrust> stockCancels)
        {
            HideTxtByCanCancelEntrust1(stockCancels);
            UpdateTextboxVolByCanCancelEntrust(stockCancels);
        }

    }
}
