/*
 * Shows an editable quantity box over each on-screen order row of a TradeInfo order table, so the
 * user can change an open order's volume by typing or with the add and subtract buttons. Boxes are
 * built on demand, keyed by EntrustId in the inherited cmptAddTextboxDic, and reused on later
 * paints. The order being edited is held in selectEntrust and in the shared trade cache slot
 * picked by sourceFormType. GetSelectEntrust reads that slot and SetSelectEntrust writes it.
 * Moving to another order, clicking the host outside a box, or an app-wide click raised by another
 * component type calls CommitSelectEntrust, which checks the new volume and sends a change-order
 * request through the trade client.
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
    public class CmptChangeOrderVolTextBox : ChangeOrderTextBoxVolBase
    {
        private ISymbolDataService symbolDataService;
        /// <summary>
        /// Shared singleton cache that holds the selected order for each form type. It keeps the
        /// selection between handler calls, and every instance of this class reads and writes the
        /// same slots.
        /// </summary>
        private readonly ITradeCacheService tradeCacheService;
        /// <summary>
        /// Only GetSelectEntrust assigns this field. SetSelectEntrust writes the cache alone, so
        /// after a SetSelectEntrust this field keeps the old order until the next GetSelectEntrust.
        /// </summary>
        private Entrust selectEntrust;

        /// <summary>
        /// Trade client singleton. CommitSelectEntrust sends the change-order request through it.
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

        CodeType codeType = CodeType.stock;
        /// <summary>
        /// control is the host that the boxes are added to and painted on. The subscription means a
        /// click in another component commits this component's pending edit.
        /// </summary>
        public CmptChangeOrderVolTextBox(ISymbolDataService symbolDataService, Control control)
        {
            this.symbolDataService = symbolDataService;
            this.control = control;
            TradeMsg = GALMEZA.Service.VTrade.HsTradeClient.Instance;
            tradeCacheService = GALMEZA.Service.VTrade.Memory.Hs.Oms.Data.TradeCacheService.Instance;
            //交易信息窗口点击处理由AppEvent包来接收，这样三窗口保持同步
            AppEvent.tradeInfoTxtMouseEvent += AppEvent_TradeInfoTxtMouseEvent;
        }

        /// <summary>
        /// obj carries the type name of the component that raised the click. The check compares
        /// type names, so a click raised by any instance of this class is ignored. Only clicks from
        /// other component types commit the pending edit, and a null obj does nothing.
        /// </summary>
        private void AppEvent_TradeInfoTxtMouseEvent(object sender, object obj)
        {
            if (obj != null)
            {
                string name = obj.ToString();
                if (this.GetType().Name.Equals(name))
                {
                    return;
                }
                CommitSelectEntrust();
            }
        }

        /// <summary>
        /// If nothing is selected yet and a box is supplied, that box's bound order becomes the
        /// selection, both locally and in the cache. Otherwise the field is reloaded from the cache
        /// slot for sourceFormType, which may set it to null. Any other form type leaves the field
        /// as it was.
        /// </summary>
        private void GetSelectEntrust(CmptAddTextbox cmptAddTextbox = null)
        {
            if (selectEntrust == null && cmptAddTextbox != null)
            {
                var entrust = cmptAddTextbox.bindDataObj as Entrust;
                this.selectEntrust = entrust;
                this.SetSelectEntrust(entrust);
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
        /// Publishes the selection to the cache slot matching sourceFormType. Other form types
        /// write nothing.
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
                    break;
            }
        }
        #region

        /// <summary>
        /// 绘制输入框
        /// </summary>
        /// <param name="tbCancelList">绑定的表格</param>
        /// <param name="row">当前绑定的数据</param>
        public void DrawTextBoxTradeInfo(DrwTable<Entrust> tbCancelList, int row, Entrust entrust, RectangleF rctDrw)
        {
            // Works out which rows are on screen. Example: ScrolledHeight -120 with ScrollOffset
            // 30 gives firstDrw 4. A viewport 300 high with RowHeight 30 gives drwCount 10, so
            // LastDrw is 14 and rows 4 to 13 get a box.
            var fsy = tbCancelList.ScrollY;
            int offset = fsy.ScrollOffset;
            float scrollHeight = fsy.ScrolledHeight;
            int drwCount = Convert.ToInt32(fsy.Height / tbCancelList.RowHeight);
            int firstDrw = Convert.ToInt32(Math.Abs(scrollHeight) / offset);

            int LastDrw = Convert.ToInt32(firstDrw + drwCount);

            // Only on-screen rows get a box. A box is built the first time an EntrustId is drawn
            // and then reused from the dictionary.
            if (row >= firstDrw && row < LastDrw)
            {
                CmptAddTextbox txtSellPrice;
                if (!this.cmptAddTextboxDic.TryGetValue(entrust.EntrustId, out txtSellPrice))
                {
                    txtSellPrice = GetTxtAutoSellPrice(entrust);
                    this.cmptAddTextboxDic.Add(entrust.EntrustId, txtSellPrice);
                }
                // The float cell rectangle is truncated to whole pixels for the box's Draw call.
                Rectangle rct = new Rectangle((int)rctDrw.X, (int)rctDrw.Y, (int)rctDrw.Width, (int)rctDrw.Height);
                txtSellPrice.Visible = true;

                // Conditional and OCO orders are always read-only. Other orders are editable only
                // while REPORTED or PART_FINISHED.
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

                // Re-adds the box if it is no longer among the host's child controls, so a cached
                // box can be shown again.
                if (!this.control.Controls.Contains(txtSellPrice))
                {
                    this.control.Controls.Add(txtSellPrice);
                }

                txtSellPrice.Draw(rct);
            }
            // Cached boxes for rows scrolled off the top are hidden here, and the next loop hides
            // those for rows past the last visible one. Without this they would stay drawn over
            // other rows.
            for (int i = 0; i < firstDrw; i++)
            {
                var item = tbCancelList.DataSource.ToList()[i];
                if (this.cmptAddTextboxDic.TryGetValue(item.EntrustId, out CmptAddTextbox txtSellPrice))
                {
                    txtSellPrice.Visible = false;
                }

            }

            for (int i = LastDrw; i < tbCancelList.DataSource.Count(); i++)
            {
                var item = tbCancelList.DataSource.ToList()[i];
                if (this.cmptAddTextboxDic.TryGetValue(item.EntrustId, out var txtSellPrice))
                {
                    txtSellPrice.Visible = false;
                }
            }
        }


        #endregion

        /// <summary>
        /// 绘制输入框
        /// </summary>
        /// <param name="tbCancelList">绑定的表格</param>
        /// <param name="row">当前绑定的数据</param>
        public void DrawTextBox(DrwTable<Entrust> tbCancelList, int row, Entrust entrust, RectangleF rctDrw)
        {
            // Only the TradeInfo form type is drawn. For any other sourceFormType nothing is shown
            // or hidden.
            if (sourceFormType == FormType.TradeInfo)
            {
                this.DrawTextBoxTradeInfo(tbCancelList, row, entrust, rctDrw);
            }
        }

        /// <summary>
        /// Builds the box for one order. The box is bound to the order through bindDataObj, starts
        /// with its EntrustVolume as unit text, gets its edit handlers wired and is added to the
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
            // Each button first makes sure a selection exists, falling back to this box's order.
            // It then steps the value by +1 or -1 through UpdateText.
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

            // A leading minus clears the box. Plain digits or a number with a unit suffix are
            // kept, cut to six characters (for example "1234567" becomes "123456"), and passed to
            // UpdateText with step 0. Any other text clears the box and only moves the selection
            // to this order.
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
            // Broadcasts this class's name so other component types commit their edits. If the
            // previously selected order differs from this box's order, it is committed first. This
            // order is selected only when its text parses to a positive number.
            txtSellPrice.MouseClick += (s, e) =>
            {
                AppEvent.OnTradeInfoTxtMouseEvent(s, this.GetType().Name);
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
        /// Does nothing when the text does not parse. Otherwise the inherited UpdateTextBuyVolme
        /// applies step muilt to the parsed value for the selected order's symbol, then the
        /// selection logic runs. selectEntrust must be set here; each handler above calls
        /// GetSelectEntrust with the box first.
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
        /// Decides the selection after an edit. For an open order, a value of 0 or a value equal to
        /// its EntrustPrice only selects it. Otherwise, if a different order is already selected,
        /// that order is committed first and then this one is selected. Editing the already
        /// selected order returns without a commit.
        /// </summary>
        void CommitAutoSellPriceByEditTxtSellPrice(CmptAddTextbox txtSellPrice, int curPrice)
        {
            Entrust entrust = txtSellPrice.bindDataObj as Entrust;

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

        #region
        /// <summary>
        /// 提交选择的委托单
        /// </summary>
        public void CommitSelectEntrust()
        {
            // Commits the edited volume of the selected order. Only a REPORTED or PART_FINISHED
            // order that already has a box is handled. Any other state, or no selection, does
            // nothing.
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
                                // Empty text, zero, or an unchanged volume restores the original
                                // volume text and sends nothing. Example: EntrustVolume 2000 with
                                // the box showing 2000 returns here.
                                if (string.IsNullOrEmpty(txtSellPrice.Text.Trim()) || (isConvert && curPrice == 0) || curPrice == selectEntrust.EntrustVolume)
                                {
                                    txtSellPrice.Text = UnitConvert.ConvertIntToUnitStr(selectEntrust.EntrustVolume);
                                    return;
                                }
                                // Text that did not parse skips the checks and the request, and
                                // only repaints.
                                if (isConvert)
                                {
                                    // When the change-order prompt is switched on in the trade
                                    // settings, a declined confirmation restores the original
                                    // volume and stops.
                                    if (CfgWholeSet.Current.Trade.ShowChangeOrderMsg && !ChangeOrderConfim.ChekConfim(selectEntrust, selectEntrust.EntrustPrice, curPrice))
                                    {
                                        txtSellPrice.Text = UnitConvert.ConvertIntToUnitStr(selectEntrust.EntrustVolume);
                                        return;
                                    }
                                    // Failing the inherited volume check also restores the
                                    // original text before any request is sent.
                                    if (!CheckChangeOrderVol(selectEntrust, txtSellPrice, curPrice))
                                    {
                                        txtSellPrice.Text = UnitConvert.ConvertIntToUnitStr(selectEntrust.EntrustVolume);
                                        return;
                                    }
                                    // Sends the change for the HK market with the order id, its
                                    // unchanged price, the new volume and the symbol. The outcome
                                    // goes to the inherited ChangeOrderResoult callback, and the
                                    // selection is not cleared afterwards.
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
        /// Shared styling for a new box: visible, bordered on all four sides, with panel background
        /// and combo border colours.
        /// </summary>
        private void InitTextBox(GALMEZA.UI.Core.Controls.DefTextBox txt)
        {
            txt.Visible = true;
            txt.PaddingEx = new Padding(5, 4, 5, 1);
            txt.BorderPositon = GALMEZA.UI.Core.Controls.DefTextBox.BorderPos.Left | GALMEZA.UI.Core.Controls.DefTextBox.BorderPos.Top | GALMEZA.UI.Core.Controls.DefTextBox.BorderPos.Right | GALMEZA.UI.Core.Controls.DefTextBox.BorderPos.Bottom;
            txt.Location = new Point(100, 100);
            txt.BackColor = ColorCommon.CrPanelBack;
            txt.BorderColor = ColorCommon.CrComboBorder2;
        }

        #endregion

        /// <summary>
        /// Hides every cached box without removing it, so the next draw can show it again.
        /// </summary>
        public void HideTxtAutoSellPrice()
        {
            foreach (var item in cmptAddTextboxDic.Values)
            {
                item.Visible = false;
            }
        }

        /// <summary>
        /// Checks whether the click point falls inside the ClientRectangle of any visible box.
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
            // A click outside every box moves focus to focusDefTextBox, reloads the selection from
            // the cache and commits it. Without a focusDefTextBox the click does nothing.
            if (!isInCmptAddcell && focusDefTextBox != null)
            {
                focusDefTextBox.Focus();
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
