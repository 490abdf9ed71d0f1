/*
 * Shows an editable auto-sell price box over each visible row of an entrust table and turns edits
 * in those boxes into auto-sell orders. Boxes are created lazily by DrawTextBox, one per
 * EntrustId, and kept in cmptAddTextboxDic. Plus, minus, typing and clicks record a pending price
 * in the auto-sell cache's editing dictionary and make that entrust selectEntrust. The pending
 * price is sent through TradeMsg.PlaceAutoSellOrder only when CommitSelectEntrust runs: on
 * selecting another entrust, clicking outside every box, or a box click in another component.
 * AutoSellOrderReport writes each reply onto the matching CancelList entrust and rebinds the
 * table, while UpdateEntrustAutoSell resyncs all entrusts from auto-sell records on the UI thread.
 */
using GALMEZA.Common;
using GALMEZA.Service.DataExport;
using GALMEZA.Service.Market.StockMarket.MarketCache;
using GALMEZA.Service.Model;
using GALMEZA.Service.Storage;
using GALMEZA.Service.Storage.Model;
using GALMEZA.Service.TradeModel.Hs.Oms;
using GALMEZA.Service.UserInfo;
using GALMEZA.Service.VTrade;
using GALMEZA.Service.VTrade.Memory.Hs.Oms;
using GALMEZA.Service.VTrade.Memory.Hs.Oms.Data;
using GALMEZA.Service.VTrade.Memory.Hs.Oms.Data.AutoSell;
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Controls;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using UI.Style.Common;
using VTradePro.UI.Component;
using Padding = System.Windows.Forms.Padding;

namespace VTradePro.App_Code.UI.Component.OrderTextBox
{
    /// <summary>
    /// Holds at most one pending edit at a time, in selectEntrust. Moving the edit to another
    /// entrust commits the previous one first, so two entrusts never wait for a commit together.
    /// </summary>
    public class CmptAutoSellPriceTextBox
    {
        /// <summary>
        /// Host control: boxes are added to its Controls, and it is invalidated after commits and
        /// replies. Its handle decides whether cross-thread updates are marshalled or dropped.
        /// </summary>
        public Control control;
        /// <summary>
        /// Keyed by EntrustId text. RemoveCmptAddTextbox only detaches a box from control, so the
        /// entry stays here and DrawTextBox reattaches it if the entrust returns.
        /// </summary>
        public Dictionary<string, CmptAddTextbox> cmptAddTextboxDic = new Dictionary<string, CmptAddTextbox>();
        private ISymbolDataService symbolDataService;
        private readonly ITradeCacheService tradeCacheService;
        /// <summary>
        /// Filters the price tick bands used by the plus and minus buttons; nothing in the shown
        /// code changes it from stock.
        /// </summary>
        private CodeType codeType = CodeType.stock;
        /// <summary>
        /// 交易接口
        /// </summary>
        private ITradeMsg TradeMsg { get; set; }
        /// <summary>
        /// Entrust whose edited price is waiting to be committed. Commits do not reset it, so it
        /// keeps pointing at the last entrust edited.
        /// </summary>
        private Entrust selectEntrust;
        /// <summary>
        /// Together with isShowSell, chooses which side of CancelList BindTbCancelListDataSource
        /// binds; the constructor sets both to true.
        /// </summary>
        public bool isShowBuy { get; set; }
        public bool isShowSell { get; set; }
        private readonly IAutoSellCacheService autoSellCacheService;
        private readonly IUserInforService userInforService;
        private IMarketCacheServer marketCacheServer = MarketCacheServer.Instance;
        /// <summary>
        /// Set on every DrawTextBox call; BindTbCancelListDataSource needs it to be assigned before
        /// it is used.
        /// </summary>
        private DrwTable<Entrust> tbCancelList;
        /// <summary>
        /// Takes the auto-sell, trade cache and trade client singletons and subscribes to two
        /// static AppEvent events, so both handlers run for every raise of those events.
        /// </summary>
        public CmptAutoSellPriceTextBox(ISymbolDataService symbolDataService, Control control, IUserInforService userInforService)
        {
            this.control = control;
            this.TradeMsg = HsTradeClient.Instance;
            this.symbolDataService = symbolDataService;
            this.userInforService = userInforService;
            this.tradeCacheService = TradeCacheService.Instance;
            this.autoSellCacheService = AutoSellCacheService.Instance;
            AppEvent.tradeInfoTxtMouseEvent += AppEvent_TradeInfoTxtMouseEvent;
            AppEvent.CommitL2AutoSellEvent += AppEvent_CommitL2AutoSellEvent;
            isShowBuy = true;
            isShowSell = true;
        }

        /// <summary>
        /// A text-box click in any component raises this event with that component's class name
        /// (see the MouseClick handler in GetTxtAutoSellPrice). A click in another component
        /// commits this one's pending edit. A click from this class is ignored, because the click
        /// handler already commits when needed; that includes clicks from any other instance of
        /// this class.
        /// </summary>
        private void AppEvent_TradeInfoTxtMouseEvent(object sender, object obj)
        {
            if (obj != null)
            {
                string classTypeStr = obj.ToString();
                if (this.GetType().Name.Equals(classTypeStr))
                {
                    return;
                }
                this.CommitSelectEntrust();
            }
        }

        /// <summary>
        /// Runs after an L2 auto-sell commit for entrustNo, which must be integer text or int.Parse
        /// throws. It drops that entrust's editing entry (second argument false) and repaints.
        /// </summary>
        private void AppEvent_CommitL2AutoSellEvent(string entrustNo)
        {
            autoSellCacheService.RemoveAutoSellStockEditingDic(int.Parse(entrustNo), false);
            // InvokeRequired is false on the owning thread, and also when no handle exists yet;
            // either way, invalidating directly is enough.
            if (!control.InvokeRequired)
            { 
                control.Invalidate();
                return;
            }
            // 已关闭的窗口没有句柄可调用
            if (!control.IsHandleCreated)
            {
                return;
            }
            // Invoke blocks the raising thread until the repaint request runs on the UI thread.
            control.Invoke(new Action(() =>
            {
                control.Invalidate();
                return;
            }));
        }

        /// <summary>
        /// The host forwards its clicks here. A click that falls in no visible box's
        /// ClientRectangle counts as leaving the edit, so the pending price is committed.
        /// </summary>
        public void Control_MouseClick(object sender, MouseEventArgs e, DefTextBox focusDefTextBox = null)
        {
            bool isMouseInTxtComb = false;
            foreach (var item in cmptAddTextboxDic.Values)
            {
                if (item.Visible)
                {
                    if (item.ClientRectangle.Contains(e.Location))
                    {
                        isMouseInTxtComb = true;
                        break;
                    }
                }
            }
            if (!isMouseInTxtComb)
            {
                this.CommitSelectEntrust();
            }
        }
        /// <summary>
        /// Builds the box for one entrust and wires its plus, minus, text-change and click
        /// handlers, all of which funnel into CommitAutoSellPriceByEditTxtSellPrice or
        /// CommitSelectEntrust. The box starts from the cached initial auto-sell price and is
        /// attached to control at once.
        /// </summary>
        private CmptAddTextbox GetTxtAutoSellPrice(Entrust entrust)
        {
            CmptAddTextbox txtSellPrice = new CmptAddTextbox();
            txtSellPrice.ImgBgColor = ColorCommon.CrPanelBack;
            this.InitTextBox(txtSellPrice);
            txtSellPrice.bindDataObj = entrust;
            decimal initPrice = autoSellCacheService.GetInitTxtAutoSellPrice(entrust.EntrustId);
            txtSellPrice.Text = initPrice.ToString();
            txtSellPrice.PaddingEx = new Padding(15, 5, 15, 0);
            txtSellPrice.TabIndex = 2;
            txtSellPrice.TextAlign = HorizontalAlignment.Center;
            txtSellPrice.ShortcutsEnabled = true;
           
            // Plus button. InittxtSellPrice runs first: when this entrust is neither selected nor
            // reported, it replaces the text with the L1 sell price, so the step starts from the
            // market. The price then rises by the UnitPrice of the stock band where LowPrice <=
            // price < HightPrice. For example, 9.98 in a band [5, 10) with unit 0.01 becomes 9.99.
            txtSellPrice.AddMouseClick += (object s, MouseEventArgs e) =>
            {
                decimal curPrice;
                InittxtSellPrice(txtSellPrice);
                decimal.TryParse(txtSellPrice.Text, out curPrice);
                // Unparseable text leaves curPrice at 0 after TryParse, so it is also reset to the
                // minimum of 0.01.
                if ( curPrice == 0 )
                {
                    // Assigning Text runs the TextChanged handler synchronously, which commits the
                    // same value once more before the explicit commit below.
                    txtSellPrice.Text = "0.01";
                    CommitAutoSellPriceByEditTxtSellPrice(txtSellPrice, 0.01m);
                    return;
                }
                PriceUnitInfo pui = symbolDataService.PriceUnitInfos.Where(a =>
                {
                    return a.HightPrice > curPrice && a.LowPrice <= curPrice && a.codeType == this.codeType;
                }).FirstOrDefault();
                // A price outside every band, such as one at or above the top HightPrice, is
                // committed unchanged.
                if (pui == null)
                {
                    this.CommitAutoSellPriceByEditTxtSellPrice(txtSellPrice, curPrice);
                    return;
                }
                curPrice = curPrice + pui.UnitPrice;
                if (curPrice > 0)
                {
                    txtSellPrice.Text = curPrice.ToString();
                }
                this.CommitAutoSellPriceByEditTxtSellPrice(txtSellPrice, curPrice);
            };

            
            // Minus button. It uses the same band lookup as plus. 0 and 0.01 are floors that are
            // committed unchanged. A price in no band is reset to 0, which
            // CommitAutoSellPriceByEditTxtSellPrice treats as clearing. For example, 0.02 in a
            // band with unit 0.01 becomes 0.01.
            txtSellPrice.SubMouseClick += (object s, MouseEventArgs e) =>
            {
                decimal curPrice;
                InittxtSellPrice(txtSellPrice);
                decimal.TryParse(txtSellPrice.Text, out curPrice);
                if (curPrice == 0 || curPrice == 0.01m)
                {
                    CommitAutoSellPriceByEditTxtSellPrice(txtSellPrice, curPrice);
                    return;
                }
                PriceUnitInfo pui = symbolDataService.PriceUnitInfos.Where(a =>
                {
                    return a.HightPrice > curPrice && a.LowPrice <= curPrice && a.codeType == this.codeType;
                }).FirstOrDefault();
                if (pui == null)
                {
                    txtSellPrice.Text = "0";
                    CommitAutoSellPriceByEditTxtSellPrice(txtSellPrice, 0);
                    return;
                }
                curPrice = curPrice - pui.UnitPrice;
                // A step to zero or below leaves the old text on screen, but the non-positive
                // value is still committed.
                if (curPrice > 0)
                {
                    txtSellPrice.Text = curPrice.ToString();
                }
                this.CommitAutoSellPriceByEditTxtSellPrice(txtSellPrice, curPrice);
            };
            

            //文本改变
            txtSellPrice.TextChanged += (object s, EventArgs e) =>
            {
               // Changing Text inside this handler raises TextChanged again, so each correction
               // below re-enters it. A leading "-" is cleared, and the second pass commits 0 as
               // empty text. Text that passes CheckIsDigit is cut to 6 characters: "12.34567"
               // becomes "12.345", then the handler re-enters with the shorter text. Any other
               // text is cleared and committed as 0.
               this.InittxtSellPrice(txtSellPrice);
               if (string.IsNullOrEmpty(txtSellPrice.Text))
               {
                   this.CommitAutoSellPriceByEditTxtSellPrice(txtSellPrice, 0);
                    return;
               }
               if (txtSellPrice.Text.StartsWith("-"))
               {
                   txtSellPrice.Text = "";
                   return;
                   
               }
               if (CheckDigit.CheckIsDigit(txtSellPrice.Text))
               {
                   if (txtSellPrice.Text.Length > 6)
                   {
                       txtSellPrice.Text = txtSellPrice.Text.Substring(0, 6);
                   }
                   decimal curPrice =0;
                   decimal.TryParse(txtSellPrice.Text, out curPrice);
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
            // Clicking a box first tells other components to commit their own edits, then commits
            // this component's previous entrust if it differs. Only a positive price registers the
            // entrust as being edited.
            txtSellPrice.MouseClick += (object s, MouseEventArgs e) =>
            {
                AppEvent.OnTradeInfoTxtMouseEvent(s, this.GetType().Name);
                Entrust entrustItem = txtSellPrice.bindDataObj as Entrust;
                // The commit uses the old selectEntrust. Because that entrust still differs,
                // InittxtSellPrice below may refresh the text to the L1 price.
                if (selectEntrust != null)
                {
                    if (!selectEntrust.EntrustId.Equals(entrustItem.EntrustId))
                    {
                        this.CommitSelectEntrust();
                    }
                }
                this.InittxtSellPrice(txtSellPrice);

                string txt = txtSellPrice.Text;
                decimal curPrice;
                bool isDigit = decimal.TryParse(txt, out curPrice);
                if (isDigit && curPrice > 0)
                {
                    // autoSellStockReportedDic is looked up by EntrustId text, while the editing
                    // dictionary takes the parsed int. EntrustId must therefore be integer text.
                    if (!autoSellCacheService.autoSellStockReportedDic.ContainsKey(entrustItem.EntrustId))
                    {
                        autoSellCacheService.AddAutoSellStockEditingDic(int.Parse(entrustItem.EntrustId), curPrice);
                    }
                    this.selectEntrust = entrustItem;
                }
            };
            control.Controls.Add(txtSellPrice);
            return txtSellPrice;
        }

        /// <summary>
        /// Replaces the text with the L2 level-1 sell price unless this entrust is the selected one
        /// or already reported. A selected or reported entrust keeps what the user or report put
        /// there. Setting Text here also runs the TextChanged handler.
        /// </summary>
        private void InittxtSellPrice(CmptAddTextbox txtSellPrice)
        {
            Entrust entrustItem = txtSellPrice.bindDataObj as Entrust;
            if (selectEntrust == null || !selectEntrust.EntrustId.Equals(entrustItem.EntrustId))
            {
                if (!autoSellCacheService.autoSellStockReportedDic.ContainsKey(entrustItem.EntrustId))
                {
                    float l1SellPrice = marketCacheServer.GetL2SellLevel1(entrustItem.Symbol);
                    txtSellPrice.Text = l1SellPrice.ToString();
                }
            }
        }
        /// <summary>
        /// Decides whether an edit is a real pending change. With status Close or Failed, a price
        /// of 0 is no change. With status Reported, a price equal to the initial cached price is no
        /// change. In those cases the entrust is only selected, after committing a different
        /// previous one. Any other price or status records the price in the editing dictionary.
        /// CommitSelectEntrust later reads that dictionary to decide whether to send.
        /// </summary>
        private void CommitAutoSellPriceByEditTxtSellPrice(CmptAddTextbox txtSellPrice, decimal curPrice)
        {
            Entrust entrustItem = txtSellPrice.bindDataObj as Entrust;
            decimal initTxtAutoSellPrice = autoSellCacheService.GetInitTxtAutoSellPrice(entrustItem.EntrustId);
            AutoSellStatus autoSellStatus = autoSellCacheService.GetAutoSellStatus(entrustItem.EntrustId);
            switch (autoSellStatus)
            {
                case AutoSellStatus.Close:
                case AutoSellStatus.Failed:
                    if (curPrice == 0)
                    {
                        if (this.selectEntrust != null && !entrustItem.EntrustId.Equals(this.selectEntrust.EntrustId))
                            this.CommitSelectEntrust();
                        this.selectEntrust = entrustItem;
                        return;
                    }
                    break;
                case AutoSellStatus.Reported:
                    if (curPrice == initTxtAutoSellPrice)
                    {
                        if (this.selectEntrust != null && !entrustItem.EntrustId.Equals(this.selectEntrust.EntrustId))
                            this.CommitSelectEntrust();
                        this.selectEntrust = entrustItem;
                        return;
                    }
                    break;
            }
            autoSellCacheService.AddAutoSellStockEditingDic(int.Parse(entrustItem.EntrustId), curPrice);
            if (this.selectEntrust != null)
            {
                // Still editing the same entrust: the new price just overwrites the editing entry
                // and nothing is sent yet.
                if (entrustItem.EntrustId == this.selectEntrust.EntrustId)
                {
                    return;
                }
                else
                {
                    // Commit the old entrust before switching, because CommitSelectEntrust only
                    // acts on selectEntrust.
                    this.CommitSelectEntrust();
                    this.selectEntrust = entrustItem;
                }
            }
            else
            {
                this.selectEntrust = entrustItem;
            }
        }

        /// <summary>
        /// Applies the shared border, padding and colour styling; GetTxtAutoSellPrice sets its own
        /// padding afterwards.
        /// </summary>
        private void InitTextBox(DefTextBox txt)
        {
            txt.Visible = true;
            txt.PaddingEx = new Padding(5, 4, 5, 1);
            txt.BorderPositon = DefTextBox.BorderPos.All;
            txt.Location = new Point(100, 100);
            txt.BackColor = ColorCommon.CrPanelBack;
            txt.BorderColor = ColorCommon.CrComboBorder2;
        }

        /// <summary>
        /// A price is sent only while the entry is in the editing or reporting dictionary, and only
        /// for orders in PART_FINISHED, REPORTING or REPORTED. An empty or zero box cancels a Reported
        /// auto-sell by sending price 0 with status Start. A positive price is sent as Reported
        /// unless it already equals the reported AutoSellPrice. EntrustId must be integer text, or
        /// int.Parse throws FormatException.
        /// </summary>
        public void CommitSelectEntrust()
        {
            // Nothing is sent unless the selected entrust has an editing or reporting entry, so a
            // selection made without a real change is a no-op.
            if (this.selectEntrust != null)
            {
                if (!autoSellCacheService.autoSellStockEditingDic.ContainsKey(int.Parse(this.selectEntrust.EntrustId)) &&
                    !autoSellCacheService.autoSellStockReportingDic.ContainsKey(int.Parse(selectEntrust.EntrustId)))
                {
                    return;
                }
                CmptAddTextbox txtSellPrice;
                OrdStatus ordStatus = this.selectEntrust.ordStatus;
                switch (ordStatus)
                {
                    case OrdStatus.PART_FINISHED:
                    case OrdStatus.REPORTING:
                    case OrdStatus.REPORTED:
                        {
                            // Only entrusts that already have a box can be committed, since the
                            // price is read from the box text.
                            if (this.cmptAddTextboxDic.TryGetValue(selectEntrust.EntrustId, out txtSellPrice))
                            {
                                decimal curPrice;
                                bool isDigit = decimal.TryParse(txtSellPrice.Text.Trim(), out curPrice);
                                AutoSellStatus autoSellStatus = autoSellCacheService.GetAutoSellStatus(selectEntrust.EntrustId);
                                if (string.IsNullOrEmpty(txtSellPrice.Text.Trim()) || (isDigit && curPrice == 0))
                                {
                                    if (autoSellStatus != AutoSellStatus.Close)
                                    {
                                        // Clearing a Reported auto-sell sends price 0 with status
                                        // Close and drops the editing entry. Clearing one in any
                                        // status other than Close or Reported sends nothing and
                                        // leaves the entry.
                                        if (autoSellStatus == AutoSellStatus.Reported)
                                        {
                                            selectEntrust.AutoSellPrice = 0;
                                            // MarketType.HK is passed for every symbol.
                                            TradeMsg.PlaceAutoSellOrder(AutoSellOrderReport, MarketType.HK, selectEntrust.Symbol, selectEntrust.EntrustId, selectEntrust.AutoSellPrice, AutoSellStatus.Close, OrderFrmType.TradeInfo, TriggerStatus.NoTriggered);
                                            autoSellCacheService.RemoveAutoSellStockEditingDic(int.Parse(this.selectEntrust.EntrustId));
                                        }
                                    }
                                    else
                                    {
                                        // Both empty text and zero text reach this check, and both
                                        // drop the editing entry without sending, since the
                                        // auto-sell is already closed.
                                        if (isDigit || curPrice == 0)
                                        {
                                            autoSellCacheService.RemoveAutoSellStockEditingDic(int.Parse(this.selectEntrust.EntrustId));
                                        }
                                    }
                                }
                                else
                                {
                                    if (isDigit)
                                    {
                                        // An unchanged Reported price returns here, before the
                                        // editing entry is removed and before the repaint.
                                        if (selectEntrust.AutoSellPrice == curPrice && autoSellStatus == AutoSellStatus.Reported)
                                        {
                                            return;
                                        }
                                        // A new positive price is sent as Reported. The reply
                                        // comes back through AutoSellOrderReport, which sets the
                                        // entrust's actual AutoSellPrice and status.
                                        TradeMsg.PlaceAutoSellOrder(AutoSellOrderReport, MarketType.HK, selectEntrust.Symbol, selectEntrust.EntrustId, curPrice, AutoSellStatus.Reported, OrderFrmType.TradeInfo, TriggerStatus.NoTriggered);
                                        autoSellCacheService.RemoveAutoSellStockEditingDic(int.Parse(this.selectEntrust.EntrustId));
                                    }
                                }
                                control.Invalidate();
                            }
                            break;
                        }
                    default:
                        break;
                }
            }

        }

        /// <summary>
        /// Callback for PlaceAutoSellOrder. It finds the CancelList entrust whose EntrustId equals
        /// the reply's entrustNo text and copies the price, status and trigger status, casting the
        /// ints to their enums. It then resorts the table and refreshes CurrentInfo's auto-sell
        /// state. The host is invalidated even when no entrust matches.
        /// </summary>
        private void AutoSellOrderReport(object s, object arg2)
        {
            AutoSellOrder autoSellOrder = s as AutoSellOrder;
            if (autoSellOrder != null)
            {
                // A null CancelList or no match gives null, so the reply is dropped without error.
                Entrust curEntrust = CurrentInfo.Instance.CancelList?.Where(a => { return a.EntrustId.Equals(autoSellOrder.entrustNo.ToString()); })?.FirstOrDefault();
                if (curEntrust != null)
                {
                    curEntrust.AutoSellPrice = autoSellOrder.entrustPrice;
                    curEntrust.AutoSellStatus = (AutoSellStatus)autoSellOrder.status;
                    curEntrust.TriggerStatus = (TriggerStatus)autoSellOrder.triggerStatus;
                    UpdateEntrustAutoSellShowStr(curEntrust, TriggerStatus.NoTriggered);
                    BindTbCancelListDataSource();
                    CurrentInfo.Instance.RefreshAutoSell(false);
                }
            }
            control.Invalidate();
        }

        /// <summary>
        /// Rebinds the table according to the side flags. Buy only: buy entrusts, with reported
        /// auto-sells first and newest first after that. Sell only: sell entrusts in list order.
        /// Neither: no rows. Both: the whole list, sorted like buy. The first two cases need
        /// CancelList to be non-null.
        /// </summary>
        private void BindTbCancelListDataSource()
        {
            if (this.isShowBuy && !this.isShowSell)
            {
                CurrentInfo.Instance.CancelListBuy = CurrentInfo.Instance.CancelList.Where(a => { return a.Side == (int)EntrustSide.buy; })?.ToList();
                tbCancelList.DataSource = CurrentInfo.Instance.CancelListBuy?.OrderByDescending(a => { return a.isAutoSellReported; }).ThenByDescending(a => { return a.EntrustTime; }).ToList();
            }
            else if (!this.isShowBuy && this.isShowSell)
            {
                CurrentInfo.Instance.CancelListSell = CurrentInfo.Instance.CancelList.Where(a => { return a.Side == (int)EntrustSide.sell; })?.ToList();
                tbCancelList.DataSource = CurrentInfo.Instance.CancelListSell ;
            }else if(!this.isShowBuy && !this.isShowSell)
            {
                tbCancelList.DataSource = null;
            }
            else
            {
                tbCancelList.DataSource = CurrentInfo.Instance.CancelList?.OrderByDescending(a => { return a.isAutoSellReported; }).ThenByDescending(a => { return a.EntrustTime; }).ToList();
            }
            tbCancelList.Invalidate();
        }

        /// <summary>
        /// Sell entrusts are left as they are. For buy entrusts, isAutoSellReported becomes 1 or 0
        /// so the descending sort lists reported auto-sells first. The fixed label text is set only
        /// while the auto-sell feature is off for the user.
        /// </summary>
        private void UpdateEntrustAutoSellShowStr(Entrust entrust, TriggerStatus triggerStatus)
        {
            if (entrust.Side == (int)EntrustSide.sell)
            {
                return;
            }
            if(entrust.AutoSellStatus== AutoSellStatus.Reported)
            {
                entrust.isAutoSellReported = 1;
            }
            else
            {
                entrust.isAutoSellReported = 0;
            }
            if (userInforService.isAutoSellOpened == false)
            {
                entrust.AutoSellShowStr = "开启";
                return;
            }
        }

        /// <summary>
        /// Called while painting a row's cell. It derives the visible row window from the scroll
        /// state. With ScrollOffset 30, ScrolledHeight -95, Height 300 and RowHeight 30, first =
        /// Convert.ToInt32(3.17) = 3 and the count is 10, so rows 3 to 12 get a box.
        /// Convert.ToInt32 rounds to nearest, with halves to even, so 3.5 gives 4. ScrollOffset
        /// must be non-zero, or the float division gives infinity or NaN and Convert.ToInt32 throws
        /// OverflowException.
        /// </summary>
        public void DrawTextBox(DrwTable<Entrust> tbCancelList, int row, Entrust entrust, RectangleF rctDrw)
        {
            this.tbCancelList = tbCancelList;
            FunScrollY funScrollY = tbCancelList.ScrollY;
            int hEachIcon = funScrollY.ScrollOffset;
            float scrolledHeight = funScrollY.ScrolledHeight;
            int curRowCount = Convert.ToInt32(funScrollY.Height / tbCancelList.RowHeight);
            float yOverage = Math.Abs(scrolledHeight) % hEachIcon;
            int firstRowIndex = Convert.ToInt32(Math.Abs(scrolledHeight) / hEachIcon);
            int finalRowIndex = Convert.ToInt32(firstRowIndex + curRowCount);
            if (row >= firstRowIndex && row < finalRowIndex)
            {
                if (userInforService.isAutoSellOpened)
                {
                    CmptAddTextbox txtSellPrice;
                    // A box is created the first time its row is drawn while the feature is on,
                    // then reused on later paints.
                    if (!this.cmptAddTextboxDic.TryGetValue(entrust.EntrustId, out txtSellPrice))
                    {
                        txtSellPrice = GetTxtAutoSellPrice(entrust);
                        cmptAddTextboxDic.Add(entrust.EntrustId, txtSellPrice);
                    }
                    var rowHeight = tbCancelList.RowHeight;
                    // The box is drawn 8 pixels narrower than the cell.
                    Rectangle rect = new Rectangle((int)rctDrw.X, (int)rctDrw.Y, ((int)rctDrw.Width)-8, (int)rctDrw.Height);
                    txtSellPrice.Visible = true;
                    // Input is blocked while a commit is in flight and for orders that can no
                    // longer take an auto-sell.
                    if (autoSellCacheService.autoSellStockReportingDic.ContainsKey(int.Parse(entrust.EntrustId)))
                    {
                        txtSellPrice.Enabled = false;
                    }
                    else
                    {
                        switch (entrust.ordStatus)
                        {
                            case OrdStatus.ALL_FINISHED:
                            case OrdStatus.PART_CANCELED:
                            case OrdStatus.REJECTED:
                            case OrdStatus.DISABLED:
                            case OrdStatus.ALL_CANCELED:
                                txtSellPrice.Enabled = false;
                                break;
                            default:
                                txtSellPrice.Enabled = true;
                                break;
                        }
                    }
                    // Reattaches a box that RemoveCmptAddTextbox detached earlier.
                    if (!this.control.Controls.Contains(txtSellPrice))
                    {
                        this.control.Controls.Add(txtSellPrice);
                    }
                    txtSellPrice.Draw(rect);
                }
                else
                {
                    CmptAddTextbox txtSellPrice;
                    if (this.cmptAddTextboxDic.TryGetValue(entrust.EntrustId, out txtSellPrice))
                    {
                        txtSellPrice.Visible = false;
                    }
                }
            }
            // Rows above and below the window hide their boxes, so boxes do not stay over
            // scrolled-away rows. DataSource must be non-null here.
            for (int i = 0; i < firstRowIndex; i++)
            {
                Entrust entrustItem = tbCancelList.DataSource.ToList()[i];
                CmptAddTextbox txtSellPrice;
                if (this.cmptAddTextboxDic.TryGetValue(entrustItem.EntrustId, out txtSellPrice))
                { 
                    txtSellPrice.Visible = false;
                }
            }
            for (int i = finalRowIndex; i < tbCancelList.DataSource.Count(); i++)
            {
                Entrust entrustItem = tbCancelList.DataSource.ToList()[i];
                CmptAddTextbox txtSellPrice;
                if (this.cmptAddTextboxDic.TryGetValue(entrustItem.EntrustId, out txtSellPrice))
                { 
                    txtSellPrice.Visible = false;
                }
            }
        }


        /// <summary>
        /// Returns the text colour for the auto-sell cell of a buy entrust, or Color.Empty. A box
        /// holding a nonzero price that differs from AutoSellPrice is shown in the selected colour
        /// as an unsent edit. A zero box on a Close entrust also gets that colour. Otherwise the
        /// colour follows AutoSellStatus, and for Reported it follows TriggerStatus.
        /// </summary>
        public Color GetCellColor(int row, int col, Entrust entrust)
        {
            Color txtColor = Color.Empty;

            if (entrust.Side == (int)EntrustSide.buy)
            {
                CmptAddTextbox txtAutoSellPrice = null;
                decimal curPrice;
                if (this.cmptAddTextboxDic.TryGetValue(entrust.EntrustId, out txtAutoSellPrice)
                    && decimal.TryParse(txtAutoSellPrice.Text.Trim(), out curPrice))
                {
                    if (curPrice != 0)
                    {
                        if (entrust.AutoSellPrice == curPrice)
                        {
                            txtAutoSellPrice.ForeColor = FontColorCommon.CrTableContent;
                        }
                        else
                        {
                            txtAutoSellPrice.ForeColor = ColorCommon.CrTableSelected;
                            txtColor = ColorCommon.CrTableSelected;
                            return txtColor;
                        }
                    }
                    else
                    {
                        if (entrust.AutoSellStatus == AutoSellStatus.Close)
                        {
                            txtAutoSellPrice.ForeColor = FontColorCommon.CrTableContent;
                            txtColor = ColorCommon.CrTableSelected;
                            return txtColor;
                        }
                    }
                }
                switch (entrust.AutoSellStatus)
                {
                    case AutoSellStatus.Close:
                        {
                            txtColor = ColorCommon.CrTableSelected;
                            break;
                        }
                    case AutoSellStatus.Reported:
                        {
                            switch (entrust.TriggerStatus)
                            {
                                case TriggerStatus.NoTriggered:
                                    txtColor = ColorTranslator.FromHtml("#3FB776");
                                    break;
                                case TriggerStatus.TriggerFail:
                                    txtColor = ColorTranslator.FromHtml("#FFF9AB22");
                                    break;
                                case TriggerStatus.Triggered:
                                    // A triggered auto-sell keeps the no-trigger colour only while
                                    // the order is still REPORTED; otherwise no colour is set.
                                    if (entrust.ordStatus == OrdStatus.REPORTED)
                                    {
                                        txtColor = ColorTranslator.FromHtml("#3FB776");
                                    }
                                    break;
                                default:
                                    break;
                            }
                            break;
                        }
                    default:
                        break;
                }
            }

            return txtColor;
        }

        /// <summary>
        /// Hides every box created so far, visible row or not.
        /// </summary>
        public void HideTxtAutoSellPrice()
        {
            foreach (var txtAutoSellPrice in cmptAddTextboxDic.Values)
            {
                txtAutoSellPrice.Visible = false;
            }
        }

        /// <summary>
        /// Marshals the resync onto the UI thread. It is dropped when the host window's handle no
        /// longer exists.
        /// </summary>
        public void UpdateEntrustAutoSell(bool isFromEntrust= true)
        {
            if (!control.InvokeRequired)
            { 
                UpdateEntrustAutoSellToUi(isFromEntrust);
                return;
            }
            // 已关闭的窗口没有句柄可调用，不再更新
            if (!control.IsHandleCreated)
            {
                return;
            }
            control.Invoke(new Action(() =>
            {
                UpdateEntrustAutoSellToUi(isFromEntrust);
                return;
            }));
        }

        /// <summary>
        /// The order matters. Cache entries and boxes for entrusts no longer in CancelList are
        /// pruned first. Every buy entrust is then reset to Close, and each auto-sell record
        /// re-applies its own state. As a result, a buy entrust without a record ends up Close.
        /// </summary>
        private void UpdateEntrustAutoSellToUi(bool isFromEntrust)
        {
            autoSellCacheService.RemoveAutoSellDicByCancelList(CurrentInfo.Instance.CancelList);
            RemoveCmptAddTextbox();
            if (CurrentInfo.Instance.CancelList != null)
            {
                foreach (var entrust in CurrentInfo.Instance.CancelList)
                {
                    if (entrust.Side == (int)EntrustSide.buy)
                    {
                        if (userInforService.isAutoSellOpened)
                        {
                            entrust.AutoSellStatus = AutoSellStatus.Close;
                            entrust.AutoSellShowStr = "";
                        }
                        else
                        {
                            entrust.AutoSellStatus = AutoSellStatus.Close;
                            entrust.AutoSellShowStr = "开启";
                        }
                    }
                }
                List<AutoSellRecord> autoSellRecords = CurrentInfo.Instance.autoSellRecords;
                if (autoSellRecords != null && autoSellRecords.Count != 0)
                {
                    foreach (var autoSellRecord in autoSellRecords)
                    {
                        UpdateEntrustAutoSellByAutoSellRecord(autoSellRecord, isFromEntrust);
                    }
                }
            }
        }

        /// <summary>
        /// Detaches the boxes of entrusts missing from CancelList; a null CancelList detaches every
        /// box.
        /// </summary>
        private void RemoveCmptAddTextbox()
        {
            foreach (var fromSourceId in cmptAddTextboxDic.Keys)
            {
                CmptAddTextbox txtAutoSellPrice;
                if (cmptAddTextboxDic.TryGetValue(fromSourceId, out txtAutoSellPrice))
                {
                    Entrust entrust = CurrentInfo.Instance.CancelList?.Where(a => a.EntrustId.Equals(fromSourceId))?.FirstOrDefault();
                    if (entrust == null)
                    {
                        control.Controls.Remove(txtAutoSellPrice);
                    }
                }
            }
        }

        /// <summary>
        /// When isFromEntrust is false, the box text is synced too. A Reported record shows its
        /// price, unless the box already parses to that value. Any other status clears a non-empty
        /// box that is not "0". Setting Text runs the TextChanged handler, which passes the value
        /// through CommitAutoSellPriceByEditTxtSellPrice. The matching entrust then takes the
        /// record's price, status and trigger status.
        /// </summary>
        public void UpdateEntrustAutoSellByAutoSellRecord(AutoSellRecord autoSellRecord, bool isFromEntrust)
        {
            if (!isFromEntrust)
            {
                CmptAddTextbox txtAutoSellPrice;
                if (cmptAddTextboxDic.TryGetValue(autoSellRecord.fromSourceId, out txtAutoSellPrice))
                {
                    if (autoSellRecord.status == (int)AutoSellStatus.Reported)
                    {
                        decimal oldAutoSellPrice;
                        if (decimal.TryParse(txtAutoSellPrice.Text, out oldAutoSellPrice))
                        {
                            if (oldAutoSellPrice != autoSellRecord.entrustPrice)
                            {
                                txtAutoSellPrice.Text = autoSellRecord.entrustPrice.ToString();
                                txtAutoSellPrice.Invalidate();
                            }
                        }
                        else
                        {
                            txtAutoSellPrice.Text = autoSellRecord.entrustPrice.ToString();
                            txtAutoSellPrice.Invalidate();
                        }
                    }
                    else if (!string.IsNullOrEmpty(txtAutoSellPrice.Text.Trim()) && !txtAutoSellPrice.Text.Equals("0"))
                    {
                        txtAutoSellPrice.Text = "";
                    }
                }
            }
            Entrust entrust = CurrentInfo.Instance.CancelList?.Where(a => a.EntrustId.Equals(autoSellRecord.fromSourceId))?.FirstOrDefault();
            if (entrust != null)
            {
                entrust.AutoSellPrice = autoSellRecord.entrustPrice;
                entrust.AutoSellStatus = (AutoSellStatus)autoSellRecord.status;
                TriggerStatus triggerStatus = (TriggerStatus)autoSellRecord.triggerStatus;
                entrust.TriggerStatus = triggerStatus;
                UpdateEntrustAutoSellShowStr(entrust, triggerStatus);
            }
        }

        /// <summary>
        /// Discards the pending edit by putting the entrust's AutoSellPrice back into its box. This
        /// is skipped while the order is being changed (CHANGEORDING). selectEntrust itself is left
        /// unchanged.
        /// </summary>
        public void CancelWaitCommit()
        {
            if (this.selectEntrust == null)
            {
                return;
            }
            if (this.selectEntrust.ordStatus == OrdStatus.CHANGEORDING)
            {
                return;
            }
            CmptAddTextbox txtAutoSellPrice = null;
            if (this.cmptAddTextboxDic.TryGetValue(selectEntrust.EntrustId, out txtAutoSellPrice))
            {
                txtAutoSellPrice.Text = selectEntrust.AutoSellPrice.ToString();
            }
        }
    }
}
