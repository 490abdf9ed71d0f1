/*
 * Puts an editable auto-sell price box over each visible row of an order table. DrawTextBox
 * creates one CmptAddTextbox per entrust ID on first draw, caches it in cmptAddTextboxDic, and
 * enables it by order status. Step buttons and typing go through
 * CommitAutoSellPriceByEditTxtSellPrice, which records the edit in the L2 editing cache and tracks
 * selectEntrust. When the user clicks another order or outside the boxes, CommitSelectEntrust
 * sends the pending price, or a close, through TradeMsg. Its callback AutoSellOrderReport then
 * updates and re-sorts the table. tbCancelList is set only by DrawTextBox, so committing needs at
 * least one draw first.
 */
using GALMEZA.Common;
using GALMEZA.Common.Logs;
using GALMEZA.Service;
using GALMEZA.Service.DataExport;
using GALMEZA.Service.Market.StockMarket.MarketCache;
using GALMEZA.Service.Model;
using GALMEZA.Service.Storage.Model;
using GALMEZA.Service.Storage;
using GALMEZA.Service.TradeModel.Hs.Oms;
using GALMEZA.Service.TradeModel.Hs;
using GALMEZA.Service.VTrade.Memory.Hs.Oms.Data.AutoSell;
using GALMEZA.Service.VTrade.Memory.Hs.Oms.Data;
using GALMEZA.Service.VTrade;
using GALMEZA.UI.Core.Controls;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using UI.Style.Common;
using VTradePro.UI.Component;
using GALMEZA.Service.AutoSell;
using GALMEZA.Service.Market.StockMarket.Model;
using GALMEZA.Service.ProLoginManage;
using GALMEZA.Service.ProOmsMiddle;

namespace VTradePro.App_Code.UI.Component.OrderTextBox
{
    /// <summary>
    /// This is not a control itself; it adds text boxes to the container passed in as control.
    /// frmGroupId ties each instance to one window group.
    /// </summary>
    public class CmptAutoSellPriceTextBoxL2
    {
        /// <summary>
        /// Process-wide market cache; InittxtSellPrice reads the L2 level-1 sell price from it to
        /// pre-fill a box.
        /// </summary>
        private GALMEZA.Service.Market.StockMarket.MarketCache.IMarketCacheServer marketCacheServer = GALMEZA.Service.Market.StockMarket.MarketCache.MarketCacheServer.Instance;

        /// <summary>
        /// 当前选中的entrust
        /// </summary>
        private Entrust selectEntrust;

        /// <summary>
        /// Source of PriceUnitInfos, the price bands whose UnitPrice is the step used by the plus
        /// and minus buttons.
        /// </summary>
        private GALMEZA.Service.Storage.ISymbolDataService symbolDataService;

        /// <summary>
        /// 委托管理列表区域
        /// </summary>
        private GALMEZA.UI.Core.Controls.DrwTable<Entrust> tbCancelList;
        private readonly GALMEZA.Service.VTrade.Memory.Hs.Oms.Data.ITradeCacheService tradeCacheService;

        /// <summary>
        /// 只保存界面暂存的编辑的订单
        /// </summary>
        public Dictionary<string, CmptAddTextbox> cmptAddTextboxDic = new Dictionary<string, CmptAddTextbox>();

        /// <summary>
        /// 控件应用的类
        /// </summary>
        public Control control;

        /// <summary>
        /// 下单触发历史委托
        /// </summary>
        public bool isShowAutoSell { get; set; }

        /// <summary>
        /// Last list handed to UpdateEntrustAutoSellToUi; UpdateEntrustAutoSellByAutoSellRecord
        /// looks rows up here, and it is null until the first update, so those lookups find
        /// nothing.
        /// </summary>
        List<Entrust> stockCancelList;

        /// <summary>
        ///     交易UI交互信息接口
        /// </summary>
        private ITradeMsg TradeMsg { get; set; }

        /// <summary>
        /// 自动触发股票缓存类
        /// </summary>
        public IAutoSellCacheService autoSellCacheService { get; }

        /// <summary>
        /// L2适用的自动触发股票缓存类(前期将来不做监听)
        /// </summary>
        public IL2AutoSellCacheService l2AutoSellCacheService { get; }

        /// <summary>
        /// 显示买入
        /// </summary>
        public bool isShowBuy { get; set; }

        /// <summary>
        /// 显示卖出
        /// </summary>
        public bool isShowSell { get; set; }

        /// <summary>
        /// Compared against the group ID carried by l2TxtMouseEvent so that clicks in other windows
        /// are ignored.
        /// </summary>
        private string frmGroupId { get; set; }

        /// <summary>
        /// Only price bands of this code type are considered when stepping a price.
        /// </summary>
        CodeType codeType = CodeType.stock;
        /// <summary>
        /// The static AppEvent subscriptions keep this instance reachable until UnRegisterEvent
        /// runs. isShowAutoSell starts false, so no boxes are drawn until a caller sets it.
        /// </summary>
        public CmptAutoSellPriceTextBoxL2(string frmGroupId, GALMEZA.Service.Storage.ISymbolDataService symbolDataService, Control control)
        {
            this.control = control;
            this.frmGroupId = frmGroupId;
            TradeMsg = GALMEZA.Service.VTrade.HsTradeClient.Instance;
            this.symbolDataService = symbolDataService;
            this.tradeCacheService = GALMEZA.Service.VTrade.Memory.Hs.Oms.Data.TradeCacheService.Instance;
            this.autoSellCacheService = GALMEZA.Service.VTrade.Memory.Hs.Oms.Data.AutoSell.AutoSellCacheService.Instance;
            this.l2AutoSellCacheService = GALMEZA.Service.VTrade.Memory.Hs.Oms.Data.AutoSell.L2AutoSellCacheService.Instance;
            // Both handlers must be detached with the same delegates in UnRegisterEvent, otherwise
            // a closed window keeps receiving events.
            AppEvent.l2TxtMouseEvent += AppEvent_L2TxtMouseEvent;
            AppEvent.CommitAutoSellEvent += AppEvent_CommitAutoSellEvent;
            this.isShowBuy = true;
            this.isShowSell = true;

        }

        /// <summary>
        /// 窗口关闭时注销应用事件
        /// </summary>
        public void UnRegisterEvent()
        {
            // Removes exactly the handlers added in the constructor; calling this twice is
            // harmless for events.
            AppEvent.l2TxtMouseEvent -= AppEvent_L2TxtMouseEvent;
            AppEvent.CommitAutoSellEvent -= AppEvent_CommitAutoSellEvent;
        }

        /// <summary>
        /// 通过挂单移除自动交易控件
        /// </summary>
        public void ClearControl()
        {
            // Any failure while detaching boxes is logged and swallowed. If an exception occurs
            // before the Clear call, the dictionary keeps its entries.
            try
            {
                // Each box is hidden and detached from the parent, and the dictionary is then
                // emptied, so the next DrawTextBox builds fresh boxes from the cache values.
                foreach (var item in this.cmptAddTextboxDic.Values)
                {
                    item.Visible = false;
                    this.control.Controls.Remove(item);
                }
                cmptAddTextboxDic.Clear();
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error($"通过挂单移除控件异常:{ex}");
            }
        }

        /// <summary>
        /// 防止买地方按钮失去点击失效的情况
        /// </summary>
        private void AppEvent_L2TxtMouseEvent(string sourceFrmGroupId, object obj)
        {
            // Only events from the same window group count. The payload equal to this class's name
            // comes from the box MouseClick handler, so clicks inside any of these boxes never
            // commit. Clicks from other components in the group commit the pending edit.
            if (obj != null)
            {
                if (sourceFrmGroupId != frmGroupId)
                {
                    return;
                }
                var arg = obj.ToString();
                if (this.GetType().Name.Equals(arg))
                {
                    return;
                }
                CommitSelectEntrust();
            }
        }

        /// <summary>
        /// int.Parse throws if entrustNo is not numeric. The entry is removed from the L2 editing
        /// cache before repainting.
        /// </summary>
        private void AppEvent_CommitAutoSellEvent(string entrustNo)
        {
            this.l2AutoSellCacheService.RemoveAutoSellStockEditingDic(int.Parse(entrustNo), false);
            //界面刷新，已关闭的窗口没有句柄可调用
            if (!this.control.InvokeRequired)
            {
                this.control.Invalidate();
            }
            else if (this.control.IsHandleCreated)
            {
                this.control.Invoke(new Action(() =>
                {
                    this.control.Invalidate();
                }));
            }
        }

        /// <summary>
        /// 当前选择列表控件事件处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void Control_MouseClick(object sender, MouseEventArgs e, DefTextBox focusDefTextBox = null)
        {
            // Hit test: a click inside the client rectangle of any visible box counts as a box
            // click and leaves the pending edit alone. Any other click moves focus to
            // focusDefTextBox, when given, and commits the selected entrust.
            bool isClickCmptTextBox = false;
            //当前点击添加到列表的控件坐标中
            foreach (var item in this.cmptAddTextboxDic.Values)
            {
                if (item.Visible)
                {
                    if (item.ClientRectangle.Contains(e.Location))
                    {
                        isClickCmptTextBox = true;
                        break;
                    }
                }
            }

            if (!isClickCmptTextBox)
            {
                focusDefTextBox?.Focus();
                CommitSelectEntrust();
            }
        }

        /// <summary>
        /// 获取自动卖出价格
        /// </summary>
        /// <param name="entrust"></param>
        /// <returns></returns>
        private CmptAddTextbox GetTxtAutoSellPrice(Entrust entrust)
        {
            // Builds the box for one entrust: initial text from the auto-sell cache, then the
            // step, typing and click handlers, then adds it to the parent. Called only from
            // DrawTextBox when the ID has no cached box.
            CmptAddTextbox txtSellPrice = new CmptAddTextbox();
            txtSellPrice.ImgBgColor = ColorCommon.CrPanelBack;
            // Runs before the box-specific settings, so the PaddingEx set after it replaces the
            // padding chosen in InitTextBox.
            this.InitTextBox(txtSellPrice);
            // Every handler below casts bindDataObj back to Entrust to find the order this box
            // edits.
            txtSellPrice.bindDataObj = entrust;
            decimal price = autoSellCacheService.GetInitTxtAutoSellPrice(entrust.EntrustId);
            txtSellPrice.Text = price.ToString();

            //文本框关键属性设置
            txtSellPrice.PaddingEx = new System.Windows.Forms.Padding(15, 5, 15, 0);
            txtSellPrice.TabIndex = 2;
            txtSellPrice.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;

            // Plus button. InittxtSellPrice may first replace the text with the level-1 sell
            // price. A zero or unparsable value jumps to 0.01. Otherwise the band with LowPrice <=
            // price < HightPrice supplies the step; for example, a band with unit 0.005 turns
            // 0.300 into 0.305. With no matching band, the price is committed unchanged. Setting
            // Text also runs the TextChanged handler, which commits the same value.
            txtSellPrice.AddMouseClick += delegate (object s, MouseEventArgs e)
            {
                InittxtSellPrice(txtSellPrice);
                //价格增加0.01元
                decimal.TryParse(txtSellPrice.Text, out decimal curPrice);
                //为0的时候点击默认为0.01
                if (curPrice == decimal.Zero)
                {
                    txtSellPrice.Text = "0.01";
                    CommitAutoSellPriceByEditTxtSellPrice(txtSellPrice, 0.01m);
                }
                else
                {
                    var priceUnit = symbolDataService.PriceUnitInfos.Where(a => a.HightPrice > curPrice && a.LowPrice <= curPrice && a.codeType == codeType).FirstOrDefault();
                    if (priceUnit == null)
                    {
                        CommitAutoSellPriceByEditTxtSellPrice(txtSellPrice, curPrice);
                        return;
                    }
                    curPrice += priceUnit.UnitPrice;
                    //价格大于0
                    if (curPrice > 0)
                    {
                        txtSellPrice.Text = curPrice.ToString();
                    }
                    CommitAutoSellPriceByEditTxtSellPrice(txtSellPrice, curPrice);
                }
            };

            // Minus button. A value of 0 or 0.01 is committed unchanged, and a value with no
            // matching band resets to 0. Otherwise the band's unit is subtracted; for example,
            // 0.305 with unit 0.005 becomes 0.300. The band is chosen from the price before the
            // step, and the text changes only when the result stays above zero.
            txtSellPrice.SubMouseClick += delegate (object s, MouseEventArgs e)
            {
                InittxtSellPrice(txtSellPrice);
                //价格减去0.01元
                decimal.TryParse(txtSellPrice.Text, out var curPrice);
                if (curPrice == 0 || curPrice == 0.01m)
                {
                    this.CommitAutoSellPriceByEditTxtSellPrice(txtSellPrice, curPrice);
                    return;
                }
                var priceUnit = symbolDataService.PriceUnitInfos.Where(a => a.HightPrice > curPrice && a.LowPrice <= curPrice && a.codeType == codeType).FirstOrDefault();
                if (priceUnit == null)
                {
                    txtSellPrice.Text = "0";
                    this.CommitAutoSellPriceByEditTxtSellPrice(txtSellPrice, 0);
                    return;
                }
                curPrice -= priceUnit.UnitPrice;

                //价格大于0
                if (curPrice > 0)
                {
                    txtSellPrice.Text = curPrice.ToString();
                }
                this.CommitAutoSellPriceByEditTxtSellPrice(txtSellPrice, curPrice);
            };

            //滚动滑轮进行值修改
            txtSellPrice.TextChanged += delegate (object s, EventArgs e)
            {
                InittxtSellPrice(txtSellPrice);
                if (string.IsNullOrEmpty(txtSellPrice.Text))
                {
                    this.CommitAutoSellPriceByEditTxtSellPrice(txtSellPrice, 0);
                }
                else if (txtSellPrice.Text.StartsWith("-"))
                {
                    txtSellPrice.Text = "";
                }
                else if (CheckDigit.CheckIsDigit(txtSellPrice.Text))
                {
                    if (txtSellPrice.Text.Length > 6)
                    {
                        txtSellPrice.Text = txtSellPrice.Text.Substring(0, 6);
                    }
                    decimal.TryParse(txtSellPrice.Text, out var curPrice);
                    if (curPrice < 0)
                    {
                        curPrice = 0;
                        txtSellPrice.Text = "";
                    }
                    this.CommitAutoSellPriceByEditTxtSellPrice(txtSellPrice, curPrice);
                }
                else
                {
                    txtSellPrice.Text = "";
                    this.CommitAutoSellPriceByEditTxtSellPrice(txtSellPrice, 0);
                }
            };
            // A click on the box body first raises l2TxtMouseEvent with this class's name, so
            // other components in the group commit their edits. A different previously selected
            // entrust is committed before this one is refreshed. A positive price puts the order
            // into the editing cache, unless it already has a reported auto-sell, and selects this
            // entrust either way.
            txtSellPrice.MouseClick += (s, e) =>
            {
                AppEvent.OnL2TxtMouseEvent(frmGroupId, this.GetType().Name);
                Entrust curEntrust = txtSellPrice.bindDataObj as Entrust;
                if (selectEntrust != null && !selectEntrust.EntrustId.Equals(curEntrust.EntrustId))
                {
                    CommitSelectEntrust();
                }
                InittxtSellPrice(txtSellPrice);

                //触发数据进入编辑
                if (decimal.TryParse(txtSellPrice.Text, out var curPrice))
                {
                    if (curPrice > decimal.Zero)
                    {
                        if (!this.autoSellCacheService.autoSellStockReportedDic.ContainsKey(curEntrust.EntrustId))
                        {
                            l2AutoSellCacheService.AddAutoSellStockEditingDic(int.Parse(curEntrust.EntrustId), curPrice);
                        }
                        selectEntrust = curEntrust;
                    }
                }
            };
            // Attached at creation; DrawTextBox re-attaches the box if something later removed it
            // from the parent.
            this.control.Controls.Add(txtSellPrice);
            return txtSellPrice;
        }

        /// <summary>
        /// GetTxtAutoSellPrice定义的东西
        /// </summary>
        /// <param name="txt"></param>
        private void InitTextBox(DefTextBox txt)
        {
            // Shared look for the box; the Location set here is only a starting point, since
            // DrawTextBox positions the box on each draw.
            txt.Visible = true;
            txt.PaddingEx = new System.Windows.Forms.Padding(5, 4, 5, 1);
            txt.BorderPositon = DefTextBox.BorderPos.All;
            txt.Location = new Point(100, 100);
            txt.BackColor = ColorCommon.CrPanelBack;
            txt.BorderColor = ColorCommon.CrComboBorder2;
            txt.Font = FontCommon.TextFontSmall;
        }

        /// <summary>
        /// 每次点击更新最新价格(前提条件当前委托没有触发过自动卖出)
        /// </summary>
        /// <param name="txtSellPrice"></param>
        private void InittxtSellPrice(CmptAddTextbox txtSellPrice)
        {
            // The text is overwritten with the level-1 sell price only when this box is not the
            // selected entrust, which protects what the user is typing. It is also skipped when
            // the order already has a reported auto-sell, so the saved price stays shown. The
            // float is formatted with its own ToString.
            Entrust curEntrust = txtSellPrice.bindDataObj as Entrust;
            if (selectEntrust == null || !selectEntrust.EntrustId.Equals(curEntrust.EntrustId))
            {
                //最好只要缓存字典里有这条记录那么就不触发(这样就可以兼容展示和赋值)
                if (!this.autoSellCacheService.autoSellStockReportedDic.ContainsKey(curEntrust.EntrustId))
                {
                    float sl1 = marketCacheServer.GetL2SellLevel1(curEntrust.Symbol);
                    txtSellPrice.Text = sl1.ToString();
                }
            }
        }

        /// <summary>
        /// 输入框触发保存逻辑
        /// </summary>
        /// <param name="txtSellPrice"></param>
        /// <param name="curPrice"></param>
        private void CommitAutoSellPriceByEditTxtSellPrice(CmptAddTextbox txtSellPrice, decimal curPrice)
        {
            // No-op edits only change the selection: zero on a closed auto-sell, or the initial
            // price on a reported one. Any other value is stored in the L2 editing cache. The
            // selection then switches: nothing more happens if this entrust is already selected,
            // it is selected if none was, and otherwise the old one is committed first. For
            // example, with A selected and B stepped to 1.23, B is cached, A is committed, and B
            // becomes selected.
            Entrust curEntrust = txtSellPrice.bindDataObj as Entrust;
            decimal price = autoSellCacheService.GetInitTxtAutoSellPrice(curEntrust.EntrustId);
            bool isChange = false;
            var ast = autoSellCacheService.GetAutoSellStatus(curEntrust.EntrustId);
            switch (ast)
            {
                case AutoSellStatus.Close:
                    if (curPrice == decimal.Zero)
                    {
                        if (selectEntrust != null && !curEntrust.EntrustId.Equals(selectEntrust.EntrustId))
                            CommitSelectEntrust();
                        selectEntrust = curEntrust;
                        return;
                    }
                    break;
                case AutoSellStatus.Reported:
                    if (curPrice == price)
                    {
                        if (selectEntrust != null && !curEntrust.EntrustId.Equals(selectEntrust.EntrustId))
                            CommitSelectEntrust();
                        selectEntrust = curEntrust;
                        return;
                    }
                    break;
            }
            l2AutoSellCacheService.AddAutoSellStockEditingDic(int.Parse(curEntrust.EntrustId), curPrice);
            //确定相同的股票并且相同的订单显示对应的自动卖出订单编辑框
            if (selectEntrust != null)
            {
                //找到了自己的编辑框不做任何处理
                if (curEntrust.EntrustId == selectEntrust.EntrustId)
                {
                    return;
                }
                isChange = true;
            }
            else
            {
                selectEntrust = curEntrust;
                return;
            }
            if (isChange)
            {
                CommitSelectEntrust();
                selectEntrust = curEntrust;
            }
        }

        /// <summary>
        /// 提交已经修改后的价格发送下单逻辑
        /// </summary>
        public void CommitSelectEntrust()
        {
            // Commits nothing unless the selected order is in the L2 editing cache or the
            // reporting cache. Only REPORTING, REPORTED and PART_FINISHED orders are handled.
            // selectEntrust is not cleared here; callers replace it afterwards.
            if (selectEntrust == null)
            {
                return;
            }
            if (!l2AutoSellCacheService.autoSellStockEditingDic.ContainsKey(int.Parse(selectEntrust.EntrustId)) && !this.autoSellCacheService.autoSellStockReportingDic.ContainsKey(int.Parse(selectEntrust.EntrustId)))
            {
                return;
            }
            switch (selectEntrust.ordStatus)
            {
                case OrdStatus.REPORTING:
                case OrdStatus.REPORTED:
                case OrdStatus.PART_FINISHED:
                    {
                        if (cmptAddTextboxDic.TryGetValue(selectEntrust.EntrustId, out var txt))
                        {
                            // Empty or zero text means switch off. A Reported auto-sell is sent as
                            // Close with price zero; one already Close just drops its editing
                            // entry. Non-numeric, non-empty text sends nothing.
                            bool isNumber = decimal.TryParse(txt.Text.Trim(), out var curAmt);
                            var ast = autoSellCacheService.GetAutoSellStatus(selectEntrust.EntrustId);
                            if (string.IsNullOrEmpty(txt.Text.Trim()) || (isNumber && curAmt == decimal.Zero))
                            {
                                //要把当前单子从已触发变成未触发
                                if (ast != AutoSellStatus.Close)
                                {
                                    if (ast == AutoSellStatus.Reported)
                                    {
                                        selectEntrust.AutoSellPrice = decimal.Zero;
                                        TradeMsg.PlaceAutoSellOrder(AutoSellOrderReport, MarketType.HK, selectEntrust.Symbol, selectEntrust.EntrustId, selectEntrust.AutoSellPrice, AutoSellStatus.Close, OrderFrmType.L2, TriggerStatus.NoTriggered);
                                        //出单后清除
                                        this.l2AutoSellCacheService.RemoveAutoSellStockEditingDic(int.Parse(selectEntrust.EntrustId), true);
                                    }
                                }
                                else
                                {
                                    if (isNumber || curAmt == decimal.Zero)
                                    {
                                        //出单后清除
                                        this.l2AutoSellCacheService.RemoveAutoSellStockEditingDic(int.Parse(selectEntrust.EntrustId), true);
                                    }
                                }
                            }
                            else
                            {
                                if (isNumber)
                                {
                                    //如果价格没变以及状态一样就不发单
                                    if (selectEntrust.AutoSellPrice == curAmt && ast == AutoSellStatus.Reported)
                                    {
                                        return;
                                    }
                                    // A numeric price is sent as Reported unless it equals the
                                    // stored AutoSellPrice and the status is already Reported. For
                                    // example, changing 1.20 to 1.25 sends 1.25, and the reply
                                    // arrives in AutoSellOrderReport.
                                    TradeMsg.PlaceAutoSellOrder(AutoSellOrderReport, MarketType.HK, selectEntrust.Symbol, selectEntrust.EntrustId, curAmt, AutoSellStatus.Reported, OrderFrmType.L2, TriggerStatus.NoTriggered);
                                    //出单后清除
                                    this.l2AutoSellCacheService.RemoveAutoSellStockEditingDic(int.Parse(selectEntrust.EntrustId), true);
                                }
                            }
                            // Relies on tbCancelList having been set by an earlier DrawTextBox
                            // call.
                            this.tbCancelList.Invalidate();
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// 自动下单的回报
        /// </summary>
        /// <param name="s"></param>
        /// <param name="arg2"></param>
        private void AutoSellOrderReport(object s, object arg2)
        {
            // Reply handler for PlaceAutoSellOrder. It matches the table row by comparing
            // entrustNo as a string with EntrustId. It copies price, status and trigger status,
            // recomputes the sort flag, re-sorts the table and refreshes the shared auto-sell
            // state. The table is repainted even when no row matches.
            if (s is AutoSellOrder autoSell)
            {
                Entrust temp = this.tbCancelList.DataSource?.Where(a => a.EntrustId.Equals(autoSell.entrustNo.ToString())).FirstOrDefault();
                if (temp != null)
                {
                    temp.AutoSellPrice = autoSell.entrustPrice;
                    temp.AutoSellStatus = (AutoSellStatus)autoSell.status;
                    temp.TriggerStatus = (TriggerStatus)autoSell.triggerStatus;
                    this.UpdateEntrustAutoSellShowStr(temp, TriggerStatus.NoTriggered);
                    BindTbCancelListDataSource();
                    CurrentInfo.Instance.RefreshAutoSell(false);
                }
            }
            this.tbCancelList.Invalidate();
        }

        /// <summary>
        /// 设置委托列表数据源
        /// </summary>
        private void BindTbCancelListDataSource()
        {
            // Reported auto-sell rows (flag 1) come first, then newest EntrustTime first. The data
            // source is replaced by a new list, so other holders of the old list do not see the
            // new order.
            this.tbCancelList.DataSource = this.tbCancelList.DataSource?.OrderByDescending<Entrust, int>(a => a.isAutoSellReported).ThenByDescending(a => a.EntrustTime).ToList();
            this.tbCancelList.Invalidate();
        }

        /// <summary>
        /// 触发气泡和触发状态记录
        /// </summary>
        private void UpdateEntrustAutoSellShowStr(Entrust entrust, TriggerStatus noTriggered)
        {
            // Buy rows keep their flag. A sell row gets isAutoSellReported 1 only when its
            // auto-sell status is Reported, and 0 otherwise; this flag drives the sort above.
            if (entrust.Side == (int)EntrustSide.buy)
            {
                return;
            }
            if (entrust.AutoSellStatus == AutoSellStatus.Reported)
            {
                entrust.isAutoSellReported = 1;
            }
            else
            {
                entrust.isAutoSellReported = 0;
            }
        }

        /// <summary>
        /// 绘制文本编辑框
        /// </summary>
        /// <param name="row"></param>
        public void DrawTextBox(GALMEZA.UI.Core.Controls.DrwTable<Entrust> tbCancelList, int row, Entrust entrust, RectangleF rctDrw, Graphics g, int brokerHeight, bool L2IsShrink)
        {
            // Called for every auto-sell cell drawn. The usable height is the client height minus
            // brokerHeight and a fixed 372 pixels. For example, with height 900, brokerHeight 100
            // and RowHeight 30: 428 / 30 gives 14 rows, and the remainder 8 / 30 ≈ 0.27 does not
            // exceed 0.85, so no partial row is added.
            this.tbCancelList = tbCancelList;
            int allShowHeight = control.ClientRectangle.Height - brokerHeight - 22 - 200 - 150;
            int maxNum = Convert.ToInt32(allShowHeight / tbCancelList.RowHeight);
            // A partial row at least 85% visible counts as a full row. When that extra row is not
            // added, row maxNum is drawn as plain text instead of a box.
            if (((double)allShowHeight % tbCancelList.RowHeight) / tbCancelList.RowHeight > 0.85)
            {
                maxNum += 1;
            }
            //显示表格区域之外的内容
            else if (row == maxNum)
            {
                Rectangle r = new Rectangle((int)rctDrw.X, (int)rctDrw.Y + 4, (int)rctDrw.Width, (int)rctDrw.Height);
                g.DrawString(entrust.AutoSellPrice.ToString(), FontCommon.CaptionTitleFont, global::UI.Style.Common.BrushCommon.LabelBrush2, r);
            }
            if (row < maxNum)
            {
                // Boxes are used only when auto-sell editing is shown and the panel is not shrunk.
                // Otherwise the stored price is painted as text and any cached box for the row is
                // hidden.
                if (this.isShowAutoSell && !L2IsShrink)
                {
                    if (!cmptAddTextboxDic.TryGetValue(entrust.EntrustId, out var txt))
                    {
                        txt = GetTxtAutoSellPrice(entrust);
                        cmptAddTextboxDic.Add(entrust.EntrustId, txt);
                    }
                    Rectangle r = new Rectangle((int)rctDrw.X, (int)rctDrw.Y - 1, (int)rctDrw.Width, (int)rctDrw.Height);

                    txt.Visible = true;
                    // The box is read-only while an auto-sell for this order is in the reporting
                    // cache, or when the order is not reported, finished, cancelled, partly
                    // cancelled or rejected.
                    if (this.autoSellCacheService.autoSellStockReportingDic.ContainsKey(int.Parse(entrust.EntrustId)))
                    {
                        txt.Enabled = false;
                    }
                    else
                    {
                        switch (entrust.ordStatus)
                        {
                            case GALMEZA.Service.TradeModel.Hs.Oms.OrdStatus.NOT_REPORT:
                            case GALMEZA.Service.TradeModel.Hs.Oms.OrdStatus.ALL_FINISHED:
                            case GALMEZA.Service.TradeModel.Hs.Oms.OrdStatus.ALL_CANCELED:
                            case GALMEZA.Service.TradeModel.Hs.Oms.OrdStatus.PART_CANCELED:
                            case GALMEZA.Service.TradeModel.Hs.Oms.OrdStatus.REJECTED:
                                txt.Enabled = false;
                                break;
                            default:
                                txt.Enabled = true;
                                break;
                        }
                    }
                    //将当前文本编辑框添加到父容器--可能存在一些界面切换文本编辑框造成的丢失重建引起的bug
                    if (!this.control.Controls.Contains(txt))
                    {
                        this.control.Controls.Add(txt);
                    }
                    // Draw receives the cell rectangle shifted up one pixel; the box itself
                    // handles its own placement from that rectangle.
                    txt.Draw(r);
                }
                else
                {
                    Rectangle r = new Rectangle((int)rctDrw.X, (int)rctDrw.Y + 4, (int)rctDrw.Width, (int)rctDrw.Height);
                    g.DrawString(entrust.AutoSellPrice.ToString(), FontCommon.CaptionTitleFont, global::UI.Style.Common.BrushCommon.LabelBrush2, r);

                    //进行缓存列表控件的删除
                    if (cmptAddTextboxDic.TryGetValue(entrust.EntrustId, out var txt3))
                    {
                        txt3.Visible = false;
                    }
                }
            }
            // Hides boxes for every data-source row at index maxNum or beyond. This runs on each
            // cell draw, so rows scrolled out of the usable height lose their boxes.
            for (int i = maxNum; i < this.tbCancelList.DataSource.Count(); i++)
            {
                var entrust2 = this.tbCancelList.DataSource.ToList()[i];
                if (cmptAddTextboxDic.TryGetValue(entrust2.EntrustId, out CmptAddTextbox txt))
                {
                    txt.Visible = false;
                }
            }
        }

        /// <summary>
        /// 每个单元格的背景色
        /// </summary>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <returns></returns>
        public Color GetCellColor(int row, int col, Entrust entrust)
        {
            // Only sell rows are coloured, and the box's ForeColor is updated as a side effect. A
            // non-zero box value that differs from AutoSellPrice marks a pending edit. A zero
            // value on a closed auto-sell gets the selected colour. Otherwise the colour follows
            // auto-sell and trigger status.
            Color color = Color.Empty;
            if (entrust.Side == (int)EntrustSide.sell)
            {
                //如果有输入的值那么进入编辑状态
                if (this.cmptAddTextboxDic.TryGetValue(entrust.EntrustId, out var txt) && decimal.TryParse(txt.Text.Trim(), out var curAmt))
                {
                    if (curAmt != decimal.Zero)
                    {
                        //如果文本框的值相同设置为相同正常颜色
                        if (entrust.AutoSellPrice == curAmt)
                        {
                            txt.ForeColor = FontColorCommon.CrTableContent;
                        }
                        else
                        {
                            txt.ForeColor = ColorCommon.CrTableSelected;
                            color = ColorCommon.CrTableSelected;
                            return color;
                        }
                    }
                    else
                    {
                        if (entrust.AutoSellStatus == AutoSellStatus.Close)
                        {
                            txt.ForeColor = FontColorCommon.CrTableContent;
                            color = ColorCommon.CrTableSelected;
                            return color;
                        }
                    }
                }
                switch (entrust.AutoSellStatus)
                {
                    //没有自动卖出时候颜色为灰色
                    case AutoSellStatus.Close:
                        color = ColorCommon.CrTableSelected;
                        break;
                    //监控状态
                    case AutoSellStatus.Reported:
                        // Triggered orders get a colour only while PART_FINISHED. Other triggered
                        // orders, cancelled auto-sells and buy rows return Color.Empty.
                        switch (entrust.TriggerStatus)
                        {
                            case TriggerStatus.NoTriggered:
                                color = ColorTranslator.FromHtml("#3FB776");
                                break;
                            case TriggerStatus.TriggerFail:
                                color = ColorTranslator.FromHtml("#FFF9AB22");
                                break;
                            case TriggerStatus.Triggered:
                                if (entrust.ordStatus == OrdStatus.PART_FINISHED)
                                {
                                    color = ColorTranslator.FromHtml("#3FB776");
                                }
                                break;
                        }
                        break;
                }
            }
            return color;
        }

        /// <summary>
        /// 隐藏所有的已触发列表
        /// </summary>
        public void HideTxtAutoSellPrice()
        {
            // The boxes stay cached and attached, so the next DrawTextBox can show them again.
            foreach (var item in this.cmptAddTextboxDic.Values)
            {
                item.Visible = false;
            }
        }

        /// <summary>
        /// 更新新的委托列表显示和缓存(触发源委托列表和自动买入的托管列表)
        /// </summary>
        public void UpdateEntrustAutoSell(List<Entrust> stockCancels, bool isFromEntrust = true)
        {
            // Invoke blocks the calling thread until the UI thread has applied the update; a
            // closed window has no handle to invoke on and takes no update.
            if (!this.control.InvokeRequired)
            {
                UpdateEntrustAutoSellToUi(stockCancels, isFromEntrust);
            }
            else if (this.control.IsHandleCreated)
            {
                this.control.Invoke(new Action(() =>
                {
                    UpdateEntrustAutoSellToUi(stockCancels, isFromEntrust);
                }));
            }
        }

        /// <summary>
        /// 更新自动卖到页面显示
        /// </summary>
        /// <param name="stockCancels"></param>
        /// <param name="isFromEntrust"></param>
        private void UpdateEntrustAutoSellToUi(List<Entrust> stockCancels, bool isFromEntrust)
        {
            // The stored list becomes the lookup source for record updates. Cache entries and box
            // attachments for orders no longer listed are dropped first. A null list removes every
            // box from the parent and applies no records.
            stockCancelList = stockCancels;
            //触发下单或者是通过委托列表进行数据不同步进行文本框缓存清理
            l2AutoSellCacheService.RemoveAutoSellDicByCancelList(stockCancels);
            RemoveCmptAddTextbox(stockCancels);
            if (stockCancels != null)
            {
                List<AutoSellRecord> autoSellRecords = CurrentInfo.Instance.autoSellRecords;
                // Without any auto-sell records in the shared state, nothing is applied to the
                // rows or boxes.
                if (autoSellRecords == null || autoSellRecords.Count == 0)
                {
                    return;
                }
                foreach (var item in autoSellRecords)
                {
                    this.UpdateEntrustAutoSellByAutoSellRecord(item, isFromEntrust);
                }
            }
        }

        /// <summary>
        /// 更新自动卖出记录
        /// </summary>
        public void UpdateEntrustAutoSellByAutoSellRecord(AutoSellRecord autoSellRecord, bool isFromEntrust)
        {
            //找到摸个单据
            //设置自动卖出订单价格
            if (!isFromEntrust)
            {
                // Only updates from outside the order list rewrite box text. A Reported record
                // forces the record price into the box when the text differs or is not a number.
                // Any other status clears non-empty text other than "0". Each text change runs the
                // box's TextChanged handler, which commits the new value.
                if (cmptAddTextboxDic.TryGetValue(autoSellRecord.fromSourceId, out var txt))
                {
                    if (autoSellRecord.status == (int)AutoSellStatus.Reported)
                    {
                        if (decimal.TryParse(txt.Text, out var curPrice))
                        {
                            if (curPrice != autoSellRecord.entrustPrice)
                            {
                                txt.Text = autoSellRecord.entrustPrice.ToString();
                                txt.Invalidate();
                            }
                        }
                        else
                        {
                            txt.Text = autoSellRecord.entrustPrice.ToString();
                            txt.Invalidate();
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(txt.Text.Trim()))
                        {
                            if (!txt.Text.Equals("0"))
                            {
                                txt.Text = "";
                            }
                        }
                    }
                }
            }
            //主列表显示逻辑
            var entrust = this.stockCancelList?.Where(a => a.EntrustId.Equals(autoSellRecord.fromSourceId)).FirstOrDefault();
            //数据已经变更
            if (entrust != null)
            {
                entrust.AutoSellPrice = autoSellRecord.entrustPrice;
                entrust.AutoSellStatus = (AutoSellStatus)autoSellRecord.status;
                TriggerStatus noTriggered = (TriggerStatus)autoSellRecord.triggerStatus;
                entrust.TriggerStatus = noTriggered;
                this.UpdateEntrustAutoSellShowStr(entrust, noTriggered);
            }
        }

        /// <summary>
        /// 清理掉别的界面已经触发自动卖出
        /// </summary>
        /// <param name="stockCancels"></param>
        private void RemoveCmptAddTextbox(List<Entrust> stockCancels)
        {
            // Boxes whose entrust ID is absent from the list are detached from the parent but stay
            // in cmptAddTextboxDic. If the row appears again, DrawTextBox re-attaches the same
            // box.
            foreach (var item in cmptAddTextboxDic.Keys)
            {
                if (cmptAddTextboxDic.TryGetValue(item, out var txt))
                {
                    if (stockCancels?.Where(a => a.EntrustId.Equals(item)).FirstOrDefault() == null)
                    {
                        control.Controls.Remove(txt);
                    }
                }
            }
        }

        /// <summary>
        /// 撤单的时候清理输入框--撤消状态的数据输入框展示当前已有的订单价格
        /// </summary>
        public void CancelWaitCommit()
        {
            // Restores the selected box to its saved AutoSellPrice unless the order is
            // ALL_CANCELING. The text change runs the TextChanged handler, so the restored price
            // is committed to the editing cache again.
            if (selectEntrust == null)
            {
                return;
            }
            if (selectEntrust.ordStatus == OrdStatus.ALL_CANCELING)
            {
                return;
            }
            if (cmptAddTextboxDic.TryGetValue(selectEntrust.EntrustId, out var txt))
            {
                txt.Text = selectEntrust.AutoSellPrice.ToString();
            }
        }

    }
}
