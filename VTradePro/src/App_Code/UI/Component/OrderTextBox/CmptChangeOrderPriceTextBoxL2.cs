/*
 * Gives each order row in an order table its own price editor box, so the user can change a live
 * order's price and send a change-order request. Price steps come from the symbol service's price
 * tiers. DrawTextBox creates one CmptAddTextbox per EntrustId and then reuses it, placing,
 * enabling or hiding it on each repaint. The box's click and text handlers first reload the
 * selected order from the shared trade cache, then call CommitAutoSellPriceByEditTxtSellPrice.
 * That method records which order is being edited and submits the previous one when the user moves
 * to another row. CommitSelectEntrust reads the edited text and sends the request through
 * TradeMsg. Clicks from other components in the same form group also trigger that submit.
 */
using GALMEZA.Common;
using GALMEZA.Service;
using GALMEZA.Service.Model;
using GALMEZA.Service.Storage;
using GALMEZA.Service.Storage.Model;
using GALMEZA.Service.TradeModel.Hs.Oms;
using GALMEZA.Service.VTrade;
using GALMEZA.Service.VTrade.Memory.Hs.Oms.Data;
using GALMEZA.UI.Core.Controls;
using static GALMEZA.UI.ViewModel.ModelEnum;
using VTradePro.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using UI.Style.Common;
using VTradePro.UI.Component;

namespace VTradePro.App_Code.UI.Component.OrderTextBox
{
    /// <summary>
    /// 变更委托价格
    /// </summary>
    public class CmptChangeOrderPriceTextBoxL2 : ChangeOrderTextBoxBase
    {
        /// <summary>
        /// Supplies PriceUnitInfos, the price tiers whose UnitPrice sets how far one up or down
        /// click moves the price.
        /// </summary>
        ISymbolDataService symbolDataService;
        private ITradeMsg TradeMsg { get; set; }
        /// <summary>
        /// Chooses which trade cache slot holds the order being edited: tradeInfoSelectEntrust for
        /// TradeInfo, l2SelectEntrust for L2Trade. For any other value the selection is neither
        /// read nor written.
        /// </summary>
        public FormType sourceFormType { get; set; }
        public bool isAutoSellOpened { get; set; }//是否开启了自动挂售
        /// <summary>
        /// Compared with the group id carried by l2TxtMouseEvent, so only components of the same
        /// form group react to each other's clicks.
        /// </summary>
        string frmGroupId { get; set; }
        /// <summary>
        /// Tier lookups only match PriceUnitInfo entries whose codeType equals this value.
        /// </summary>
        GALMEZA.Service.Storage.Model.CodeType codeType = GALMEZA.Service.Storage.Model.CodeType.stock;
        private readonly ITradeCacheService tradeCacheService;


        /// <summary>
        /// 改价文本框
        /// </summary>
        /// <param name="frmGroupId"></param>
        /// <param name="symbolDataService"></param>
        /// <param name="control"></param>
        public CmptChangeOrderPriceTextBoxL2(string frmGroupId, ISymbolDataService symbolDataService,
            Control control)
        {
            this.frmGroupId = frmGroupId;
            this.symbolDataService = symbolDataService;
            this.control = control;
            // Change-order requests in CommitSelectEntrust are sent through this client.
            TradeMsg = HsTradeClient.Instance;
            tradeCacheService = TradeCacheService.Instance;
            // The handler submits any pending edit when another component in the same group is
            // clicked.
            AppEvent.l2TxtMouseEvent += AppEvent_L2TxtMouseEvent;
        }

        /// <summary>
        /// Does nothing on a null payload or a different group. It also returns when the payload is
        /// this class's own type name, which the boxes' MouseClick handler broadcasts. So only
        /// clicks from other component types in the group commit the pending edit.
        /// </summary>
        private void AppEvent_L2TxtMouseEvent(string sourceFrmGroupId, object obj)
        {
            if (obj != null)
            {
                if (sourceFrmGroupId != frmGroupId) return;
                string objType = obj.ToString();
                if (GetType().Name.Equals(objType))
                {
                    return;
                }
                CommitSelectEntrust();
            }
        }

        /// <summary>
        /// 需要改价的委托编号
        /// </summary>
        Entrust selectEntrust { get; set; }

        /// <summary>
        /// Must run before selectEntrust is read, because another instance with the same form type
        /// may have changed the shared cache slot. For other form types, selectEntrust keeps its
        /// previous value.
        /// </summary>
        private void GetSelectEntrust()
        {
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
        /// 从缓存中读取上一次编辑的委托
        /// </summary>
        Entrust preSelectEntrust { get; set; }
        /// <summary>
        /// Writes the cache slot and preSelectEntrust together, so Control_MouseClick can put the
        /// last edited order back into the cache later. For other form types neither one changes.
        /// </summary>
        private void SetSelectEntrust(Entrust entrust)
        {
            switch (sourceFormType)
            {
                case FormType.TradeInfo:
                    tradeCacheService.tradeInfoSelectEntrust = entrust;
                    preSelectEntrust = entrust;
                    break;
                case FormType.L2Trade:
                    tradeCacheService.l2SelectEntrust = entrust;
                    preSelectEntrust = entrust;
                    break;
            }
        }

        /// <summary>
        /// 绘制增减价文本框
        /// </summary>
        /// <param name="tbCancelList"></param>
        /// <param name="row"></param>
        /// <param name="entrust"></param>
        /// <param name="rctDrw"></param>
        /// <param name="g"></param>
        /// <param name="brokerHeight"></param>
        /// <param name="L2IsShrink"></param>
        public void DrawTextBox(GALMEZA.UI.Core.Controls.DrwTable<GALMEZA.Service.Model.Entrust> tbCancelList, int row, Entrust entrust, RectangleF rctDrw, Graphics g, int brokerHeight, bool L2IsShrink)
        {
            // Any exception while laying out editors is caught and ignored, so painting the rest
            // of the table carries on.
            try
            {
                // The height left for rows is the client height less brokerHeight and a fixed 372
                // pixels. pageBottom is how many rows fit in it.
                int pageHeight = control.ClientRectangle.Height - brokerHeight - 372;
                int pageBottom = Convert.ToInt32(pageHeight / tbCancelList.RowHeight);

                //只显示当前页可以显示的数
                if ((pageHeight % (double)tbCancelList.RowHeight) / (double)(tbCancelList.RowHeight) > 0.85)
                {
                    pageBottom = pageBottom + 1;
                }

                // Rows at or beyond pageBottom get no editor drawn here. The loop below hides
                // their editors instead.
                if (row < pageBottom)
                {
                    // In normal mode a live editor is shown. In shrunk mode the price is drawn as
                    // plain text and any existing editor is hidden.
                    if (!L2IsShrink)
                    {
                        CmptAddTextbox txtAutoSellPrice;

                        //未找到则重新实例化对象
                        if (!cmptAddTextboxDic.TryGetValue(entrust.EntrustId, out txtAutoSellPrice))
                        {
                            txtAutoSellPrice = GetTxtAutoSellPrice(entrust);
                            cmptAddTextboxDic.Add(entrust.EntrustId, txtAutoSellPrice);
                        }


                        // Placed one pixel above the cell rectangle. The plain-text price below is
                        // drawn four pixels lower instead.
                        Rectangle txtSellRec = new Rectangle((int)rctDrw.X,
                            (int)rctDrw.Y - 1, (int)rctDrw.Width, (int)rctDrw.Height);

                        //设置价格栏可编辑状态
                        txtAutoSellPrice.Visible = true;
                        // Market and at-auction orders are never editable. Other orders are editable only
                        // while REPORTED or PART_FINISHED.
                        switch (entrust.orderType)
                        {
                            case OrderType.Market:
                            case OrderType.Bidding:
                                txtAutoSellPrice.Enabled = false;
                                break;
                            default:
                                switch (entrust.ordStatus)
                                {
                                    case OrdStatus.PART_FINISHED:
                                    case OrdStatus.REPORTED:
                                        txtAutoSellPrice.Enabled = true;
                                        break;
                                    default:
                                        txtAutoSellPrice.Enabled = false;
                                        break;
                                }
                                break;
                        }

                        // Adds the box back if it has been taken out of the host's controls,
                        // without adding it twice.
                        if (!control.Controls.Contains(txtAutoSellPrice))
                        {
                            control.Controls.Add(txtAutoSellPrice);
                        }
                        txtAutoSellPrice.Draw(txtSellRec);

                    }
                    else
                    {
                        Rectangle priceRt = new Rectangle((int)rctDrw.X,
                            (int)rctDrw.Y + 4, (int)rctDrw.Width, (int)rctDrw.Height);

                        g.DrawString(entrust.EntrustPrice.ToString(), FontCommon.CaptionTitleFont, BrushCommon.LabelBrush2, priceRt);

                        //更改增减价文本框状态
                        CmptAddTextbox txtAutoSellPrice;
                        if (cmptAddTextboxDic.TryGetValue(entrust.EntrustId, out txtAutoSellPrice))
                        {
                            txtAutoSellPrice.Visible = false;
                        }
                    }
                }


                //增加绘制文本框 隐藏处理
                for (int i = pageBottom; i < tbCancelList.DataSource.Count(); i++)
                {
                    // Hides the cached editors of rows from pageBottom to the end of the data
                    // source, so boxes for rows that no longer fit do not stay on screen.
                    Entrust tmpEntrust = tbCancelList.DataSource.ToList()[i];

                    CmptAddTextbox txtAutoSellPrice;
                    if (cmptAddTextboxDic.TryGetValue(tmpEntrust.EntrustId, out txtAutoSellPrice))
                    {
                        txtAutoSellPrice.Visible = false;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 绘制文本框单元格里的文字颜色
        /// </summary>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <param name="entrust"></param>
        /// <returns></returns>
        public Color GetCellColor(int row, int col, Entrust entrust)
        {
            // The return value is always Color.Empty. The real effect is on the editor's
            // ForeColor: CrTableSelected when the typed price differs from EntrustPrice,
            // CrTableContent when it matches. With no cached box or unparsable text, nothing
            // changes.
            Color color = Color.Empty;
            CmptAddTextbox txtAutoSellPrice;
            decimal curPrice;
            if (cmptAddTextboxDic.TryGetValue(entrust.EntrustId, out txtAutoSellPrice)
                && decimal.TryParse(txtAutoSellPrice.Text.Trim(), out curPrice))
            {
                if (entrust.EntrustPrice == curPrice)
                {
                    //价格相等
                    txtAutoSellPrice.ForeColor = FontColorCommon.CrTableContent;
                    return color;
                }
                else
                {
                    //价格不相等
                    txtAutoSellPrice.ForeColor = ColorCommon.CrTableSelected;
                }
            }
            return color;
        }


        /// <summary>
        /// 获取文本输入框
        /// </summary>
        /// <param name="entrust"></param>
        /// <returns></returns>
        private CmptAddTextbox GetTxtAutoSellPrice(Entrust entrust)
        {
            // Builds the editor bound to the entrust and filled with its current price, then wires
            // add, subtract, text-change and click handlers. Each handler reloads the selection
            // before recording the edit.
            CmptAddTextbox txtSellPrice = new CmptAddTextbox();
            txtSellPrice.ImgBgColor = ColorCommon.CrPanelBack;
            InitTextBox(txtSellPrice);
            txtSellPrice.bindDataObj = entrust;
            txtSellPrice.Text = entrust.EntrustPrice.ToString();
            // Replaces the padding InitTextBox set, leaving room for the add and subtract areas.
            txtSellPrice.PaddingEx = new Padding(15, 5, 15, 0);
            txtSellPrice.TabIndex = 2;
            txtSellPrice.TextAlign = HorizontalAlignment.Center;
            txtSellPrice.ShortcutsEnabled = true;

            //增加增减价值
            txtSellPrice.AddMouseClick += delegate (object s, MouseEventArgs e)
            {
                decimal curPrice;
                GetSelectEntrust();
                // A failed parse leaves curPrice at 0, so unreadable text is treated as zero and
                // becomes 0.01.
                decimal.TryParse(txtSellPrice.Text, out curPrice);
                if (curPrice == 0)//如果为0，则设定值为0.01
                {
                    txtSellPrice.Text = "0.01";
                    CommitAutoSellPriceByEditTxtSellPrice(txtSellPrice, 0.01m);
                    return;
                }
                // Finds the first stock tier where LowPrice <= price < HightPrice. For example, in
                // a tier from 0.25 to 0.5 with UnitPrice 0.005, a price of 0.3 becomes 0.305.
                PriceUnitInfo priceUnitInfo = symbolDataService.PriceUnitInfos.Where(a => a.HightPrice > curPrice && a.LowPrice <= curPrice && a.codeType == codeType).FirstOrDefault();
                //价位段参数为空时直接提交
                if (priceUnitInfo == null)
                {
                    CommitAutoSellPriceByEditTxtSellPrice(txtSellPrice, curPrice);
                    return;
                }
                curPrice += priceUnitInfo.UnitPrice;
                // The text is updated only when the stepped price is positive. The stepped value
                // is passed on either way.
                if (curPrice > 0)
                {
                    txtSellPrice.Text = curPrice.ToString();
                }
                CommitAutoSellPriceByEditTxtSellPrice(txtSellPrice, curPrice);
            };
            //增加增减价值
            txtSellPrice.SubMouseClick += delegate (object s, MouseEventArgs e)
            {
                decimal curPrice;
                GetSelectEntrust();
                decimal.TryParse(txtSellPrice.Text, out curPrice);
                // Prices of 0 or 0.01 are not lowered further. They are only recorded as the
                // current edit.
                if (curPrice == 0 || curPrice == 0.01m)//如果为0或0.01，则不再减价
                {
                    CommitAutoSellPriceByEditTxtSellPrice(txtSellPrice, curPrice);
                    return;
                }
                // The tier is chosen by the current price before the step. So a price sitting
                // exactly on a tier's LowPrice steps down by that tier's unit. For example, 0.5 in
                // a tier starting at 0.5 with unit 0.01 becomes 0.49.
                PriceUnitInfo priceUnitInfo = symbolDataService.PriceUnitInfos.Where(a => a.HightPrice > curPrice && a.LowPrice <= curPrice && a.codeType == codeType).FirstOrDefault();
                //价位段参数为空时价格置0
                if (priceUnitInfo == null)
                {
                    // With no matching tier the editor is set to 0. For a live order a price of 0
                    // counts as "no change" and nothing is sent.
                    txtSellPrice.Text = "0";
                    CommitAutoSellPriceByEditTxtSellPrice(txtSellPrice, 0);
                    return;
                }
                curPrice -= priceUnitInfo.UnitPrice;
                if (curPrice > 0)
                {
                    txtSellPrice.Text = curPrice.ToString();
                }
                CommitAutoSellPriceByEditTxtSellPrice(txtSellPrice, curPrice);
            };

            //增加输入价格改变事件
            txtSellPrice.TextChanged += delegate (object s, EventArgs e)
            {
                GetSelectEntrust();
                // Empty text is recorded as price 0.
                if (string.IsNullOrEmpty(txtSellPrice.Text))
                {
                    CommitAutoSellPriceByEditTxtSellPrice(txtSellPrice, 0);
                    return;
                }
                // A leading minus sign clears the text instead of being accepted.
                if (txtSellPrice.Text.StartsWith("-"))
                {
                    txtSellPrice.Text = "";
                    return;
                }
                bool flag = CheckDigit.CheckIsDigit(txtSellPrice.Text);
                if (flag)
                {
                    // Accepted text is cut to its first six characters, so "12.3456" becomes
                    // "12.345".
                    if (txtSellPrice.Text.Length > 6)
                    {
                        txtSellPrice.Text = txtSellPrice.Text.Substring(0, 6);
                    }
                    decimal curPrice;
                    decimal.TryParse(txtSellPrice.Text, out curPrice);
                    if (curPrice < 0)
                    {
                        curPrice = 0;
                        txtSellPrice.Text = "";
                    }
                    CommitAutoSellPriceByEditTxtSellPrice(txtSellPrice, curPrice);
                    return;
                }
                // Text that CheckDigit.CheckIsDigit rejects is cleared and recorded as 0.
                txtSellPrice.Text = "";
                CommitAutoSellPriceByEditTxtSellPrice(txtSellPrice, 0);
            };

            txtSellPrice.MouseClick += (s, e) =>
            {
                // Broadcasts the click to the group so other components submit their own pending
                // edits. This class's own handler ignores the event because the type name matches.
                AppEvent.OnL2TxtMouseEvent(frmGroupId, GetType().Name);

                //失去焦点要恢复的
                GetSelectEntrust();
                Entrust tmpEntrust = txtSellPrice.bindDataObj as Entrust;

                // When a different order was being edited, that order is submitted before the
                // selection moves.
                if (selectEntrust != null && !selectEntrust.EntrustId.Equals(tmpEntrust.EntrustId))
                {
                    CommitSelectEntrust();
                }
                decimal curPrice;
                // The clicked order becomes the selection only when its box holds a positive
                // price.
                if (decimal.TryParse(txtSellPrice.Text, out curPrice)&& curPrice>0)
                {
                    SetSelectEntrust(tmpEntrust);
                }
            };

            control.Controls.Add(txtSellPrice);

            return txtSellPrice;
        }


        /// <summary>
        /// 输入完成 生成订单
        /// </summary>
        /// <param name="txtSellPrice"></param>
        private void CommitAutoSellPriceByEditTxtSellPrice(CmptAddTextbox txtSellPrice, decimal curPrice)
        {
            // curPrice is used only for the "no change" test. The price actually sent is read
            // later from the box text by CommitSelectEntrust. Callers must call GetSelectEntrust
            // first so selectEntrust matches the shared cache.
            Entrust tmpEntrust = txtSellPrice.bindDataObj as Entrust;
            switch (tmpEntrust.ordStatus)
            {
                case OrdStatus.PART_FINISHED:
                case OrdStatus.REPORTED:
                    // For live orders, a zero or unchanged price just marks this order as selected
                    // and submits nothing.
                    if (curPrice == 0 || curPrice == tmpEntrust.EntrustPrice)
                    {
                        SetSelectEntrust(tmpEntrust);
                        return;
                    }
                    break;
            }
            if (selectEntrust != null)
            {
                // Editing the order that is already selected submits nothing. Switching to another
                // order submits the old one first, then selects the new one.
                if (tmpEntrust.EntrustId == selectEntrust.EntrustId) return;
                CommitSelectEntrust();
                SetSelectEntrust(tmpEntrust);
            }
            else
            {
                SetSelectEntrust(tmpEntrust);
            }
        }

        /// <summary>
        /// 提交编辑中的选中的委托
        /// </summary>
        public void CommitSelectEntrust()
        {
            // Only orders in REPORTED or PART_FINISHED status that have a cached editor can be
            // submitted.
            if (selectEntrust != null)
            {
                switch (selectEntrust.ordStatus)
                {
                    case OrdStatus.PART_FINISHED:
                    case OrdStatus.REPORTED:
                        CmptAddTextbox txt;
                        if (cmptAddTextboxDic.TryGetValue(selectEntrust.EntrustId, out txt))
                        {
                            decimal curPrice;
                            bool b = decimal.TryParse(txt.Text.Trim(), out curPrice);

                            //如果为空，则将值赋回委托价格
                            if (string.IsNullOrEmpty(txt.Text.Trim()) || (b && curPrice == 0 || curPrice == selectEntrust.EntrustPrice))
                            {
                                txt.Text = selectEntrust.EntrustPrice.ToString();
                                return;
                            }

                            // Non-empty text that does not parse sends nothing, but the host is
                            // still invalidated.
                            if (b)
                            {
                                // Sends a change order for the HK market with the order id, new
                                // price, unchanged volume and symbol. ChangeOrderResoult receives
                                // the reply.
                                TradeMsg.GetMsg(ChangeOrderResoult, MarketType.HK, MsgType.ChangeOrder, false, new object[] { selectEntrust.EntrustId, curPrice, selectEntrust.EntrustVolume, selectEntrust.Symbol });
                            }

                            control.Invalidate();
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// 取消输入
        /// </summary>
        public void CancelWaitCommit()
        {
            // Does nothing when no order is selected. Otherwise CancelPriceWaitCommit handles the
            // selected order.
            if (selectEntrust == null) return;
            CancelPriceWaitCommit(selectEntrust);
        }

        /// <summary>
        /// 初始化输入框
        /// </summary>
        /// <param name="txt"></param>
        private void InitTextBox(DefTextBox txt)
        {
            // Shared base styling. GetTxtAutoSellPrice overrides PaddingEx after this call.
            txt.Visible = true;
            txt.PaddingEx = new Padding(5, 4, 5, 1);
            txt.BorderPositon = DefTextBox.BorderPos.All;
            txt.Location = new Point(100, 100);
            txt.BackColor = ColorCommon.CrPanelBack;
            txt.BorderColor = ColorCommon.CrComboBorder2;
            txt.Font = FontCommon.TextFontSmall;
        }

        /// <summary>
        /// 隐藏增减价文本
        /// </summary>
        public void HideTxtAutoSellPrice()
        {
            // Only hides the boxes. They stay cached in cmptAddTextboxDic and in the host's
            // controls.
            foreach (CmptAddTextbox txtSellPrice in cmptAddTextboxDic.Values)
            {
                txtSellPrice.Visible = false;
            }
        }

        /// <summary>
        /// 点击当前区域  
        /// </summary>
        /// <param name="e"></param>
        public void Control_MouseClick(object sender, MouseEventArgs e, DefTextBox focusDefTextBox = null)
        {
            bool clickAddTextBox = false;

            foreach (CmptAddTextbox txtSellPrice in cmptAddTextboxDic.Values)
            {
                //激活状态的改价文本框
                if (txtSellPrice.Visible)
                {
                    // The click point e.Location is tested against each visible box's
                    // ClientRectangle. A hit means the click belongs to an editor, and nothing is
                    // committed.
                    if (txtSellPrice.ClientRectangle.Contains(e.Location))
                    {
                        clickAddTextBox = true;
                        break;
                    }
                }
            }

            //还原获取焦点的小窗口焦点
            if (!clickAddTextBox && focusDefTextBox != null)
            {
                focusDefTextBox.Focus();
                if (preSelectEntrust != null)
                {
                    SetSelectEntrust(preSelectEntrust);
                }

                //判断选中的对象是否为null 如果为null 则重新赋值 否则改单
                GetSelectEntrust();
                CommitSelectEntrust();
            }
        }

        /// <summary>
        /// 更新委托状态,移除增删改价改手动控件
        /// </summary>
        /// <param name="stockCancels"></param>
        public void UpdateByCanCancelEntrust(List<Entrust> stockCancels)
        {
            // Calls HideTxtByCanCancelEntrust1 first, then UpdateTextboxPriceByCanCancelEntrust,
            // with the same list.
            HideTxtByCanCancelEntrust1(stockCancels);
            UpdateTextboxPriceByCanCancelEntrust(stockCancels);
        }

    }
}
