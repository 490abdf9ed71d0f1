/*
 * A manual futures order panel painted onto a host control. A symbol search loads the contract's
 * tick size, margin and multiplier, the last trade and the rank-1 book, then subscribes to trade
 * and book pushes. These feed TradeBuyPrice and TradeSellPrice under the limit, over-price or
 * latest-price mode. Each price change recomputes the stop-loss and take-profit prices, which are
 * rounded to the tick. Position pushes set the close or reverse text on the buttons and the
 * amounts that decide whether stops apply. On order, stop rows are saved to SQLite under one
 * ConditionId before the order is sent, and the order response later writes the entrust id onto
 * those rows.
 */
using GALMEZA.Common;
using GALMEZA.Common.Extends;
using GALMEZA.Common.Logs;
using GALMEZA.FutureMarket.Protubuf;
using GALMEZA.Service;
using GALMEZA.Service.DataExport;
using GALMEZA.Service.Market;
using GALMEZA.Service.Market.FuturesMarket;
using GALMEZA.Service.Model;
using GALMEZA.Service.Storage;
using GALMEZA.Service.Storage.Model;
using GALMEZA.Service.VTrade;
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Controls;
using GALMEZA.UI.Core.Forms;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using UI.Style.Common;
using VTradePro.FrmAbstract;
using VTradePro.FrmCommon;
using VTradePro.Global;
using VTradePro.UI.Component;

namespace VTradePro.App_Code.UI.Component.CmptOrder
{
    /// <summary>
    /// 期货手动下单区
    /// </summary>
    public class CmptOrder_Futures : AModule
    {
        /// <summary>
        /// Holds the Graphics of the latest Draw call. Draw reuses it to measure the margin label
        /// in the expanded layout.
        /// </summary>
        private Graphics graphics = null;

        /// <summary>
        /// Supplies SymbolInfos as the search box's data source. AppEvent_PositionSelected also
        /// looks up symbol types in that list.
        /// </summary>
        private ISymbolDataService symbolDataService;
        private readonly IFuturesMarketService futuresMarketService;
        /// <summary>
        /// Called with a symbol whose type code is below 11000. It is awaited before this form
        /// closes, and its result may be an FrmTrade that receives a forwarded position selection.
        /// </summary>
        private Func<string, Task<SwitchableFrom>> switchAction;
        private ITradeMsg tradeMsg;

        //交易合约输入框
        private CmptSearchTextBox txtSymbol;
        //交易数量输入框
        private CmptAddTextbox txtVolume;
        //交易价格输入框
        private CmptAddTextbox txtPrice;
        //超价输入框
        private CmptAddTextbox txtOverPrice;

        //交易类型下拉框
        private UnEditDrwComboBoxByTable<string> comboBoxTradeType;
        //高级下单复选框
        private DrwCheckBox ckBoxHighGradeTrade;
        //止损类型下拉框
        private UnEditDrwComboBoxByTable<string> comboBoxStopLossType;
        //止损mode下拉框
        private UnEditDrwComboBoxByTable<string> comboBoxStopLossMode;
        //止损kongjian
        private DefTextBox txtStopLossModeValue;
        //止损清空
        private DrwLabel lbStopLossClear;
        //止盈mode下拉框
        private UnEditDrwComboBoxByTable<string> comboBoxStopProfitMode;
        //止盈控件
        private DefTextBox txtStopProfitModeValue;
        //止盈清空
        private DrwLabel lbStopProfitClear;
        //买入下单按键
        private Cmpt_Futures_TradeBtn cmpt_Futures_TradeBtn_Buy;
        //卖出下单按键
        private Cmpt_Futures_TradeBtn cmpt_Futures_TradeBtn_Sell;

        /// <summary>
        /// Height of the background panel that Draw fills: 139 while collapsed and 302 while the
        /// high-grade area is open. The click handler switches between the two.
        /// </summary>
        private int panelRectHight = 139;

        public bool isVisble { get; set; }

        public System.Drawing.Font Font { get; set; }

        public System.Drawing.Color ForeColor { get; set; }
        /// <summary>
        /// 是否点击持仓选择Lv2行情
        /// </summary>
        private bool isSelectLv2 = false;

        /// <summary>
        /// Border colour given to the field that fails a check.
        /// </summary>
        private Color errorBorderColor = FontColorCommon.CrLableError;
        /// <summary>
        /// Normal border colour. InitTextBox and InitBorderColor restore fields to it.
        /// </summary>
        private Color rightBorderColor = ColorCommon.CrComboBorder2;
        /// <summary>
        /// Tick size of the loaded contract, or 1 when no contract info is returned. The price plus
        /// and minus buttons, over-price ticks and stop rounding all use it, and at 0 the rounding
        /// is skipped.
        /// </summary>
        private decimal spreadLevel = 0;//逐价差
        /// <summary>
        /// Initial margin for one lot, or 0 without contract info. It multiplies the volume for the
        /// frozen-margin label, is the base of the 百分比 stop mode, and at 0 turns off the 金额
        /// stop-loss and the range checks.
        /// </summary>
        private decimal cashDepositUnit = 0;//单手保证金
        /// <summary>
        /// Contract size, or 1 without contract info. Price-point stops divide money amounts by it.
        /// </summary>
        private decimal ContractMulti = 0;//每张合约大小

        private int spreadDigitLen = 0;
        private string[] tradeTypeArray;

        private DrwLabel lbCashDeposit;
        /// <summary>
        /// Measured width of the margin label, recomputed on each Draw so the label stays centred.
        /// </summary>
        private int lbMortgageFundWidth = 0;
        private Rectangle ErrorRectangle;

        /// <summary>
        /// Shared client that sends orders through GetMsg and exposes isStopOrder, which the
        /// buttons read before sending a non-limit order.
        /// </summary>
        private HsTradeFuturesClient hsTradePBFutures = HsTradeFuturesClient.Instance;

        /// <summary>
        /// Handle of the current level-2 subscription. Each new subscription receives the old
        /// handle and replaces it with the returned one, and Unsubscribe releases it.
        /// </summary>
        private ISubscribeCert l2SubscribeCert;
        private ISubscribeCert TosSubscribeCert;
        /// <summary>
        /// Latest trade price. It comes from the last trade on search, from each trade push, or
        /// from a Lv2 click in limit mode, and it drives the 最新价 mode and the reset to 限价.
        /// </summary>
        private decimal lastPrice = 0;


        /// <summary>
        /// The control is both the parent of the child text boxes and the surface the combo boxes,
        /// labels and buttons are drawn on.
        /// </summary>
        public CmptOrder_Futures(Control control, ISymbolDataService symbolDataService, IFuturesMarketService futuresMarketService, Func<string, Task<SwitchableFrom>> switchAction)
            : base(control)
        {
            this.Control = control;
            this.symbolDataService = symbolDataService;
            this.futuresMarketService = futuresMarketService;
            this.switchAction = switchAction;

            // Order matters. InitTrade hooks a position handler that uses txtVolume, the trade
            // buttons and the stop mode boxes, and those are created by the Init calls after it.
            InitCommonEvent();
            InitTrade();
            InitCommonControl();
            InitStopLossControl();
            InitStopProfitControl();
        }

        private void InitCommonEvent()
        {
            // These handlers come from the shared AppEvent bus. Each one first returns when the
            // form is hidden.
            AppEvent.Lv2FuturesSelected += AppEvent_Lv2FuturesSelected;

            AppEvent.PositionSelected += AppEvent_PositionSelected;

            AppEvent.StockChange += AppEvent_StockChange;

            // The static AppEvent events and the FuturesCurrentInfo singleton would otherwise keep
            // calling into this module after its control is gone, so every subscription made in
            // construction is removed here.
            Control.Disposed += (s, e) =>
            {
                AppEvent.Lv2FuturesSelected -= AppEvent_Lv2FuturesSelected;
                AppEvent.PositionSelected -= AppEvent_PositionSelected;
                AppEvent.StockChange -= AppEvent_StockChange;
                FuturesCurrentInfo.Instance.FPostionDataChange -= FuturesCurrentInfo_FPostionDataChange;
            };
        }

        private void InitTrade()
        {
            // A failure here is only logged. Construction goes on, and the panel then has no
            // position data until a later refresh succeeds.
            try
            {
                FuturesCurrentInfo.Instance.FPostionDataChange += FuturesCurrentInfo_FPostionDataChange;

                // This requests positions so the handler above fills StockPositionList.
                FuturesCurrentInfo.Instance.RefreshFuturesPosition();
            }
            catch (Exception ex)
            {
                Logger.Singleton.Info("期货下单版关联交易异常：" + ex.Message);
            }
        }
        /// <summary>
        /// The sender is the full position list from FuturesCurrentInfo. The event argument is not
        /// read.
        /// </summary>
        private void FuturesCurrentInfo_FPostionDataChange(object s, object e)
        {
            var p = s as List<Position>;
            // Only positions in the current trade symbol are kept. Before any search
            // tradeSymbol is null, so the list is empty.
            StockPositionList = p.Where(p => p.Symbol.Equals(tradeSymbol)).ToList();
            // A new list can flip the button texts between plain buy or sell and close or reverse,
            // and changes the stop amounts.
            UpDataAmount();
            return;
        }
        /// <summary>
        /// Positions of the current trade symbol only. It is null until the first push, and
        /// UpDataAmount treats null the same as an empty list.
        /// </summary>
        private List<Position> StockPositionList;
        /// <summary>
        /// Trade-format symbol from SymbolConvert. It filters positions, and it is written into
        /// orders and stop rows. CheckTradeData requires the search box to match it with spaces
        /// removed.
        /// </summary>
        private string tradeSymbol;

        /// <summary>
        /// 更新委托数量
        /// 1、没有持仓方向：委托数量对应买入和卖出的委托数量
        /// 2、有持仓方向，有买入或者卖出的委托数量,直接对应在btn上
        /// 3、有持仓方向，但是没有买入或者卖出的委托数量-显示最大委托数量
        /// 4、有持仓方向，有买入或者卖出的委托数量，并且有反手委托数量
        /// </summary>
        private void UpDataAmount()
        {
            // These working counts feed StopBuyAmount and StopSellAmount. Those two decide whether
            // stops are computed, shown and saved for a side.
            int buyOrderAmount = 0;//买入委托数
            int sellOrderAmount = 0;//卖出委托数
            // An unparsable volume counts as 0.
            int.TryParse(txtVolume.Text, out int vol);
            int reclMaxAmount;//反路下单的时候数据
            // Null and empty lists lead to the same result. Both sides show plain 买入 and 卖出, and
            // both stop amounts equal the whole volume.
            if (StockPositionList != null)
            {
                if (StockPositionList.Count > 0)
                {
                    // Only the first position in the symbol is read. Side 1 puts the close/reverse
                    // text on the sell button and limits sell-side stops to the volume beyond the
                    // holding.
                    if (StockPositionList[0].Side == 1)
                    {
                        //持仓方向是卖出时
                        buyOrderAmount = vol - StockPositionList[0].Volume;
                        cmpt_Futures_TradeBtn_Buy.LowerText = "买入";
                        StopBuyAmount = vol;

                        // Holding 3 with volume 5 gives "平3反2" on sell, StopSellAmount 2 and
                        // StopBuyAmount 5. Volume 2 gives "平2" and StopSellAmount 0, which turns
                        // off sell-side stops.
                        if (buyOrderAmount > 0)
                        {
                            cmpt_Futures_TradeBtn_Sell.LowerText = "平" + StockPositionList[0].Volume.ToString() + "反" + buyOrderAmount.ToString();

                            StopSellAmount = buyOrderAmount;
                        }
                        else
                        {
                            // The raw box text is shown, not the parsed volume. An empty box
                            // therefore shows just "平".
                            cmpt_Futures_TradeBtn_Sell.LowerText = "平" + txtVolume.Text;
                            StopSellAmount = 0;
                        }

                    }
                    else
                    {
                        //持仓方向是买入时
                        sellOrderAmount = vol - StockPositionList[0].Volume;
                        cmpt_Futures_TradeBtn_Sell.LowerText = "卖出";
                        StopSellAmount = vol;
                        if (sellOrderAmount > 0)
                        {
                            cmpt_Futures_TradeBtn_Buy.LowerText = "平" + StockPositionList[0].Volume.ToString() + "反" + sellOrderAmount.ToString();
                            StopBuyAmount = sellOrderAmount;
                        }
                        else
                        {
                            cmpt_Futures_TradeBtn_Buy.LowerText = "平" + txtVolume.Text;
                            StopBuyAmount = 0;
                        }


                    }
                }
                else
                {
                    //没有持仓时
                    cmpt_Futures_TradeBtn_Buy.LowerText = "买入";
                    cmpt_Futures_TradeBtn_Sell.LowerText = "卖出";

                    // With no holding, each side opens the full volume. Volume 3 sets both stop
                    // amounts to 3.
                    reclMaxAmount = vol;

                    StopSellAmount = reclMaxAmount;
                    StopBuyAmount = reclMaxAmount;

                }
            }
            else
            {
                //没有持仓时
                cmpt_Futures_TradeBtn_Buy.LowerText = "买入";
                cmpt_Futures_TradeBtn_Sell.LowerText = "卖出";
                reclMaxAmount = vol;

                StopSellAmount = reclMaxAmount;
                StopBuyAmount = reclMaxAmount;
            }

            // 金额 mode divides by these amounts, so the stop prices are recomputed after the
            // amounts change.
            StopLossPriceChange();
            StopProfitPriceChange();

            // The buttons are redrawn because their lower text may have changed.
            cmpt_Futures_TradeBtn_Buy.Invalidate();
            cmpt_Futures_TradeBtn_Sell.Invalidate();

        }

        /// <summary>
        /// Creates the inputs, the trade-type box, the high-grade checkbox, both trade buttons and
        /// the two labels. Handlers attached here use fields that are filled later in construction.
        /// </summary>
        private void InitCommonControl()
        {
            panelRectHight = 139;
            ForeColor = FontColorCommon.CrLableText2;
            Font = FontCommon.TextFont;
            //合约
            txtSymbol = new CmptSearchTextBox(Control);
            InitTextBox(txtSymbol);
            txtSymbol.TabIndex = 0;
            // The search box matches typed text against this list and raises Search with the
            // result.
            txtSymbol.DataSource = symbolDataService.SymbolInfos;
            txtSymbol.PlaceHolder = "HSI";
            txtSymbol.Search += txtSymbol_SearchAsync;

            //数量
            txtVolume = new CmptAddTextbox();
            txtVolume.ImgBgColor = ColorCommon.CrPanelBack;
            txtVolume.TextAlign = HorizontalAlignment.Center;
            InitTextBox(txtVolume);
            txtVolume.PaddingEx = new Padding(28, 5, 28, 0);
            txtVolume.TabIndex = 1;
            txtVolume.AddMouseClick += (s, e) =>
            {
                // This runs before the text changes, so it still sees the old volume. The position
                // refresh below triggers it again with fresh holdings.
                UpDataAmount();
                int.TryParse(txtVolume.Text, out int vol);
                // lotSize is 1, so 5 becomes 6. An unparsable box starts from 0 and becomes 1.
                vol += lotSize;
                if (vol > 0)
                {
                    txtVolume.Text = vol.ToString();
                    // Frozen margin is volume times one-lot margin: 3 lots at 100000 gives 300000.
                    CashDeposit = vol * cashDepositUnit;
                    // The refresh makes FuturesCurrentInfo push positions again. Its handler then
                    // recomputes the button texts and stop amounts against the new volume.
                    FuturesCurrentInfo.Instance.RefreshFuturesPosition();
                }

            };
            txtVolume.SubMouseClick += (s, e) =>
            {
                UpDataAmount();
                int.TryParse(txtVolume.Text, out int vol);
                vol -= lotSize;
                // The minus button stops at 1. A step that would reach 0 is ignored.
                if (vol > 0)
                {
                    txtVolume.Text = vol.ToString();
                    CashDeposit = vol * cashDepositUnit;
                    FuturesCurrentInfo.Instance.RefreshFuturesPosition();
                }

            };

            // Typing also recalculates the margin and requests positions, so the close or reverse
            // split follows every edit.
            txtVolume.TextChanged += (s, e) =>
            {
                UpDataAmount();
                int.TryParse(txtVolume.Text, out int vol);

                // An unparsable volume parses as 0 and shows a margin of 0. Negative input leaves
                // the margin unchanged.
                if (vol >= 0)
                {
                    CashDeposit = vol * cashDepositUnit;
                    FuturesCurrentInfo.Instance.RefreshFuturesPosition();
                }
            };

            //交易类型
            comboBoxTradeType = new UnEditDrwComboBoxByTable<string>(Control);
            InitComboBoxStyle(comboBoxTradeType);
            // The three pricing modes. The switch statements and Draw compare against these exact
            // strings.
            tradeTypeArray = new string[3] { "限价", "超价", "最新价" };
            CboxNum<string>[] tradeTypeCbs = tradeTypeArray.Select(m => new CboxNum<string>() { Number = m }).ToArray();
            comboBoxTradeType.DataSources = tradeTypeCbs;
            // 限价 is the start mode. The price handlers rely on it being set before the
            // value-changed handler is attached.
            comboBoxTradeType.SelectedText = "限价";
            // The handler is attached after the default is set. It uses txtPrice and the trade
            // buttons, which are created further down.
            comboBoxTradeType.SelectedValueChanged += comboBoxTradeType_ValueChanged;


            //交易价格
            txtPrice = new CmptAddTextbox();
            txtPrice.ImgBgColor = ColorCommon.CrPanelBack;
            InitTextBox(txtPrice);
            txtPrice.PaddingEx = new Padding(28, 5, 28, 0);
            txtPrice.TabIndex = 2;
            txtPrice.TextAlign = HorizontalAlignment.Center;
            // An empty or unparsable box counts as 0, so the first plus click gives one tick.
            txtPrice.AddMouseClick += (s, e) =>
            {
                decimal.TryParse(txtPrice.Text, out decimal price);
                // The price steps by one tick. A step that would reach 0 or below is ignored.
                price += spreadLevel;

                if (price > 0)
                {
                    // Price 20000 with tick 5 becomes 20005, for both buy and sell.
                    TradeBuyPrice = TradeSellPrice = price;
                    txtPrice.Text = price.ToString();
                }
            };
            txtPrice.SubMouseClick += (s, e) =>
            {
                decimal.TryParse(txtPrice.Text, out decimal price);
                price -= spreadLevel;

                if (price > 0)
                {
                    TradeBuyPrice = TradeSellPrice = price;
                    txtPrice.Text = price.ToString();
                }
            };
            // Typed text drives both sides. An unparsable non-empty text parses to 0.
            txtPrice.TextChanged += (s, e) =>
            {
                // This is skipped while isSelectLv2 is set. The Lv2 handler sets both prices
                // itself, and the symbol search clears the flag.
                if (!isSelectLv2)
                {
                    if (string.IsNullOrEmpty(txtPrice.Text))
                    {
                        // An empty limit box falls back to the rank-1 STBuy price for buy and the
                        // rank-1 STSell price for sell.
                        TradeBuyPrice = buyOnePrice;
                        // Until a book arrives both quotes are 0, so an empty box then gives
                        // prices of 0.
                        TradeSellPrice = sellOnePrice;
                    }
                    else
                    {
                        decimal.TryParse(txtPrice.Text, out decimal price);
                        TradeBuyPrice = TradeSellPrice = price;
                    }
                }
            };

            //超价
            txtOverPrice = new CmptAddTextbox();
            InitTextBox(txtOverPrice);
            txtOverPrice.PaddingEx = new Padding(5, 5, 28, 0);
            // Only the right-hand buttons of this box are used, as the Right* handlers below.
            txtOverPrice.isOnlyRightPaddingEx = true;
            txtOverPrice.TabIndex = 1;
            txtOverPrice.TextAlign = HorizontalAlignment.Center;
            txtOverPrice.RightAddMouseClick += (s, e) =>
            {
                // overCount is reloaded from the box first, so the button steps from whatever was
                // typed. An unparsable box counts as 0.
                int.TryParse(txtOverPrice.Text, out overCount);
                OverCount++;
                UpDataOverTradePrice();
            };
            txtOverPrice.RightSubMouseClick += (s, e) =>
            {
                int.TryParse(txtOverPrice.Text, out overCount);
                OverCount--;
                UpDataOverTradePrice();
            };
            // Typing a count also moves the over-price prices. UpDataOverTradePrice changes them
            // only in 超价 mode, or in 限价 mode while the price box is empty.
            txtOverPrice.TextChanged += (s, e) =>
            {
                int.TryParse(txtOverPrice.Text, out overCount);
                UpDataOverTradePrice();
            };

            //高级
            ckBoxHighGradeTrade = new DrwCheckBox(Control)
            {
                Text = "高级",
                ForeColor = Color.FromArgb(186, 186, 186),
                BoxColor = ColorTranslator.FromHtml("#FFFFFF"),
                MouseEnterColor = ColorTranslator.FromHtml("#FFFFFF"),
                CheckedBoxColor = ColorTranslator.FromHtml("#FFFFFF"),
                Font = FontCommon.TextFont,
                TickColor = Color.FromArgb(34, 162, 250),
                BoxSize = 16,
            };
            ckBoxHighGradeTrade.Click += ckBoxHighGradeTrade_Click;
            // The checkbox is drawn from two images, one per state.
            ckBoxHighGradeTrade.CustomDrwBox = (g, rect) => { g.DrawImage(VTradePro.App_Code.Resources.ProRes.ckb_nochecked, rect); };
            ckBoxHighGradeTrade.CustomDrwCheckedBox = (g, rect) => { g.DrawImage(VTradePro.App_Code.Resources.ProRes.ckb_checked, rect); };

            // Only the four text boxes are child controls. The combo boxes, checkbox, labels and
            // buttons live only as drawn shapes painted by Draw.
            Control.Controls.Add(txtSymbol);
            Control.Controls.Add(txtVolume);
            Control.Controls.Add(txtPrice);
            Control.Controls.Add(txtOverPrice);

            cmpt_Futures_TradeBtn_Buy = new Cmpt_Futures_TradeBtn(Control);
            cmpt_Futures_TradeBtn_Buy.BackColor = GALMEZA.UI.Core.Style.ColorRedZhang;
            cmpt_Futures_TradeBtn_Buy.MouseEnteredBgColor = ColorTranslator.FromHtml("#F85D5D");
            cmpt_Futures_TradeBtn_Buy.UpperText = "00225";
            cmpt_Futures_TradeBtn_Buy.LowerText = "买入";
            // Both buttons start disabled and are enabled only after a search finds a futures
            // symbol.
            cmpt_Futures_TradeBtn_Buy.IsEnabled = false;
            cmpt_Futures_TradeBtn_Buy.Click += cmpt_Futures_TradeBtn_Buy_Click;

            cmpt_Futures_TradeBtn_Sell = new Cmpt_Futures_TradeBtn(Control);
            cmpt_Futures_TradeBtn_Sell.UpperText = "00225";
            cmpt_Futures_TradeBtn_Sell.LowerText = "卖出";
            cmpt_Futures_TradeBtn_Sell.IsEnabled = false;
            cmpt_Futures_TradeBtn_Sell.Click += cmpt_Futures_TradeBtn_Sell_Click;

            // Draw copies ErrorText into this label on each paint.
            lbError = new DrwLabel(Control);
            lbError.Text = "";
            lbError.ForeColor = FontColorCommon.CrLableError;

            lbCashDeposit = new DrwLabel(Control);
            // Starts at 0 to match cashDeposit. The CashDeposit setter rewrites the label only
            // when the value changes.
            lbCashDeposit.Text = "预冻结：0 HKD";

        }

        /// <summary>
        /// 高级显示
        /// </summary>
        private void ckBoxHighGradeTrade_Click(object sender, EventArgs e)
        {
            // The check state is toggled by hand on click.
            ckBoxHighGradeTrade.Checked = !ckBoxHighGradeTrade.Checked;
            // The extra height for the error line is kept when the panel grows or shrinks.
            int errorTxtHeight = string.IsNullOrEmpty(ErrorText) ? 0 : ErrorTxtHeight;
            if (ckBoxHighGradeTrade.Checked)
            {
                // The error line height is added on top, so an open error message does not push
                // the buttons off the form.
                Control.ClientSize = new Size(FrmTradeFutures.DefaultWidth, FrmTradeFutures.ExtendHeight + errorTxtHeight);
                txtStopLossModeValue.Visible = true;
                txtStopProfitModeValue.Visible = true;
                // 302 matches the height of the stop-loss and take-profit rows drawn in the
                // expanded layout.
                panelRectHight = 302;
                // The stop value boxes are in Control.Controls only while the high-grade area is
                // open.
                this.Control.Controls.Add(this.txtStopProfitModeValue);
                this.Control.Controls.Add(this.txtStopLossModeValue);
            }
            else
            {
                Control.ClientSize = new Size(FrmTradeFutures.DefaultWidth, FrmTradeFutures.DefaultHeight + errorTxtHeight);
                txtStopLossModeValue.Visible = false;
                txtStopProfitModeValue.Visible = false;
                panelRectHight = 139;
                // The hidden stop boxes are also taken out of Control.Controls, so they cannot
                // take focus while collapsed.
                this.Control.Controls.Remove(this.txtStopProfitModeValue);
                this.Control.Controls.Remove(this.txtStopLossModeValue);
            }
            Invalidate();
        }



        /// <summary>
        /// 交易方式事件
        /// </summary>
        private void comboBoxTradeType_ValueChanged(object sender, EventArgs e)
        {
            // Only the three mode strings are handled. Any other text changes nothing.
            switch (comboBoxTradeType.SelectedText)
            {
                case "限价":
                    {
                        // Switching back to 限价 fills the box with the last trade price.
                        txtPrice.Text = lastPrice.ToString();
                        // The box is enabled again, because 最新价 disables it.
                        txtPrice.Enabled = true;
                        TradeBuyPrice = TradeSellPrice = lastPrice;
                        cmpt_Futures_TradeBtn_Buy.Invalidate();
                        cmpt_Futures_TradeBtn_Sell.Invalidate();
                    }
                    break;
                case "最新价":
                    {
                        // Clearing the box may briefly route the prices to the book through the
                        // box's TextChanged handler. The call below then sets both prices to
                        // lastPrice.
                        txtPrice.Text = "";
                        // 最新价 disables the box, and both prices follow lastPrice from tick pushes.
                        txtPrice.Enabled = false;
                        UpDataMaketTradePrice();
                    }
                    break;
                case "超价":
                    {
                        // Re-entering 超价 starts from zero ticks.
                        overCount = 0;
                        // With 0 ticks, buy takes the rank-1 STSell price and sell the rank-1
                        // STBuy price.
                        UpDataOverTradePrice();
                    }
                    break;
            }
        }

        /// <summary>
        /// 根据交易方式修改价格
        /// </summary>
        private void UpDataMaketTradePrice()
        {
            // A no-op outside 最新价, so trade pushes only move the order price in that mode.
            if (comboBoxTradeType.SelectedText == "最新价")
            {
                TradeBuyPrice = TradeSellPrice = lastPrice;
                cmpt_Futures_TradeBtn_Buy.Invalidate();
                cmpt_Futures_TradeBtn_Sell.Invalidate();
            }
        }

        /// <summary>
        /// 超价价格变动时相应变化交易价格
        /// </summary>
        private void UpDataOverTradePrice()
        {

            switch (comboBoxTradeType.SelectedText)
            {
                // A typed limit price wins. An empty box falls back to the opposite side's rank-1
                // quote.
                case "限价":
                    if (string.IsNullOrEmpty(txtPrice.Text.Trim()))
                    {
                        // Here buy takes the rank-1 STSell price and sell takes the rank-1 STBuy
                        // price, and only when the price box is empty.
                        TradeBuyPrice = sellOnePrice;
                        TradeSellPrice = buyOnePrice;
                    }
                    break;
                case "超价":
                    // Over-price moves each side past the opposite best quote by overCount ticks.
                    // Ask 20001, bid 20000, tick 1 and overCount 2 give buy 20003 and sell 19998.
                    TradeBuyPrice = sellOnePrice + overCount * spreadLevel;
                    TradeSellPrice = buyOnePrice - overCount * spreadLevel;
                    break;
                // 最新价 is left to UpDataMaketTradePrice.
                default:

                    break;
            }


        }
        /// <summary>
        /// 买入btn
        /// </summary>
        private void cmpt_Futures_TradeBtn_Buy_Click(object sender, EventArgs e)
        {
            // "1" marks buy here and in ShowConfirm, and the sell handler uses "2".
            var tradeSide = "1";
            // Without futures permission the bar's futures login is offered first.
            if (!VTradeFuturesLogin.FuturesPermission && !Application.OpenForms.OfType<FrmBarv4>().First().LoginFuturesAccount())
            {
                TradeErrorSerice.ShowPermissionError(TradeType.Futures,tradeSymbol, tradeSide);
                return;
            }

            // While hsTradePBFutures.isStopOrder is set, only limit orders get through.
            if (!comboBoxTradeType.SelectedText.Equals("限价") && hsTradePBFutures.isStopOrder)
            {
                TradeErrorSerice.AddStopOrderErrorMsg(TradeType.Futures, tradeSymbol, tradeSide);
                return;
            }
            // The volume is parsed before validation. CheckTradeData rejects anything that is not
            // a positive integer before it is used.
            int.TryParse(txtVolume.Text, out int vol);
            //数据校验
            if (CheckTradeData() && CheckBuyStopData())
            {
                //买入时弹框
                if (!CfgWholeSet.Current.Trade.ShowTradeMsg || ShowConfirm(tradeSide, tradeBuyPrice, vol.ToString()) == DialogResult.Yes)
                {
                    bool useHightGradeTrade = false;
                    // One ConditionId is shared by the stop-loss row, the stop-profit row and the
                    // order, so the order response can be tied back to both rows.
                    string ConditionId = Guid.NewGuid().ToString();
                    // Stop rows are saved only when this side opens or reverses volume. A pure
                    // close leaves stopBuyAmount at 0 and sends a plain order.
                    if (ckBoxHighGradeTrade.Checked && stopBuyAmount > 0)
                    {
                        //增加止损数据
                        if (gapStopLoss > 0)
                        {
                            OpenedStopOrder openedStopOrder = new OpenedStopOrder();
                            openedStopOrder.ConditionId = ConditionId;
                            openedStopOrder.Symbol = tradeSymbol;
                            // EntrustAmount is the whole order volume. StopAmount is only the part
                            // that opens or reverses, as computed by UpDataAmount.
                            openedStopOrder.EntrustAmount = vol;
                            openedStopOrder.EntrustPrice = tradeBuyPrice;
                            openedStopOrder.StopAmount = stopBuyAmount;
                            // The rounded stop from the property is saved, the same value the
                            // label shows.
                            openedStopOrder.StopPrice = BuyStopLossPrice;
                            openedStopOrder.EntrustSide = "Buy";
                            openedStopOrder.CreateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                            openedStopOrder.StopType = StopOrderType.Loss.ToString();

                            // The row is stored before the order is sent, so it already exists
                            // when OrderResoult updates it with the entrust id.
                            SqliteStorage.Instance.SaveOpenedStopOrder(openedStopOrder);
                            useHightGradeTrade = true;
                        }
                        //增加止盈数据
                        if (gapStopProfit > 0)
                        {
                            OpenedStopOrder openedStopOrder = new OpenedStopOrder();
                            openedStopOrder.ConditionId = ConditionId;
                            openedStopOrder.Symbol = tradeSymbol;
                            openedStopOrder.EntrustAmount = vol;
                            openedStopOrder.EntrustPrice = tradeBuyPrice;
                            openedStopOrder.StopAmount = stopBuyAmount;
                            openedStopOrder.StopPrice = BuyStopProfitPrice;
                            openedStopOrder.EntrustSide = "Buy";
                            openedStopOrder.CreateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                            openedStopOrder.StopType = StopOrderType.Profit.ToString();

                            SqliteStorage.Instance.SaveOpenedStopOrder(openedStopOrder);
                            useHightGradeTrade = true;
                        }
                    }
                    // The ConditionId goes out with the order only when at least one stop row was
                    // saved. A stop value of 0 saves nothing.
                    if (useHightGradeTrade)
                    {
                        // OrderResoult receives the response. The trailing ConditionId is what
                        // OrderResoult later reads from the response's RequestId.
                        hsTradePBFutures.GetMsg(OrderResoult, MarketType.Futures, MsgType.Order, false, tradeSymbol, tradeBuyPrice, vol, tradeSide, 2, ConditionId);
                    }
                    else
                    {
                        hsTradePBFutures.GetMsg(OrderResoult, MarketType.Futures, MsgType.Order, false, tradeSymbol, tradeBuyPrice, vol, tradeSide, 2);
                    }

                }
            }
        }

        /// <summary>
        /// 买入校验止损止盈数据
        /// </summary>
        /// <returns></returns>
        private bool CheckBuyStopData()
        {
            // The range checks apply only when the high-grade box is ticked and this side opens
            // new volume.
            if (ckBoxHighGradeTrade.Checked && stopBuyAmount > 0)
            {
                //止损值须在限制范围内
                if (!string.IsNullOrEmpty(txtStopLossModeValue.Text)
                    && cashDepositUnit > 0 && ((tradeBuyPrice - buyStopLossPrice) * ContractMulti / cashDepositUnit) > 1)
                {
                    ErrorText = "止损不在限制范围内";
                    ChangeErrorColor(txtStopLossModeValue);
                    return false;
                }
                //止盈值须在限制范围内
                if (!string.IsNullOrEmpty(txtStopProfitModeValue.Text)
                    && cashDepositUnit > 0 && ((buyStopProfitPrice - tradeBuyPrice) * ContractMulti / cashDepositUnit) > 10)
                {
                    ErrorText = "止盈不在限制范围内";
                    ChangeErrorColor(txtStopProfitModeValue);
                    return false;
                }
            }

            // Passing clears any earlier message, and the form shrinks back through ErrorText.
            ErrorText = "";


            return true;
        }
        /// <summary>
        /// 卖出校验止损止盈数据
        /// </summary>
        /// <returns></returns>
        private bool CheckSellStopData()
        {
            // The sell side mirrors the buy checks. A stop-loss sits above the sell price and a
            // take-profit below it, so the subtractions are reversed.
            if (ckBoxHighGradeTrade.Checked && stopSellAmount > 0)
            {
                //止损值须在限制范围内
                if (!string.IsNullOrEmpty(txtStopLossModeValue.Text)
                    && cashDepositUnit > 0 && ((sellStopLossPrice - tradeSellPrice) * ContractMulti / cashDepositUnit) > 1)
                {
                    ErrorText = "止损不在限制范围内";
                    ChangeErrorColor(txtStopLossModeValue);
                    return false;
                }
                //止盈值须在限制范围内
                if (!string.IsNullOrEmpty(txtStopProfitModeValue.Text)
                    && cashDepositUnit > 0 && ((tradeSellPrice - sellStopProfitPrice) * ContractMulti / cashDepositUnit) > 10)
                {
                    ErrorText = "止盈不在限制范围内";
                    ChangeErrorColor(txtStopProfitModeValue);
                    return false;
                }
            }

            ErrorText = "";


            return true;
        }


        /// <summary>
        /// 卖出btn
        /// </summary>
        private void cmpt_Futures_TradeBtn_Sell_Click(object sender, EventArgs e)
        {
            var tradeSide = "2";
            // Without futures permission the bar's futures login is offered first.
            if (!VTradeFuturesLogin.FuturesPermission && !Application.OpenForms.OfType<FrmBarv4>().First().LoginFuturesAccount())
            {
                TradeErrorSerice.ShowPermissionError(TradeType.Futures, tradeSymbol, tradeSide);
                return;
            }

            if (!comboBoxTradeType.SelectedText.Equals("限价") && hsTradePBFutures.isStopOrder)
            {
                TradeErrorSerice.AddStopOrderErrorMsg(TradeType.Futures, tradeSymbol, tradeSide);
                return;
            }

            //数据校验
            if (CheckTradeData() && CheckSellStopData())
            {
                int.TryParse(txtVolume.Text, out int vol);
                //卖出时弹框
                if (!CfgWholeSet.Current.Trade.ShowTradeMsg || DialogResult.Yes == ShowConfirm(tradeSide, tradeSellPrice, vol.ToString()))
                {
                    bool useHightGradeTrade = false;
                    string ConditionId = Guid.NewGuid().ToString();
                    // stopSellAmount is 0 when a sell only closes a long holding, so no stop rows
                    // are saved then.
                    if (ckBoxHighGradeTrade.Checked && stopSellAmount > 0)
                    {

                        //增加止损数据
                        if (gapStopLoss > 0)
                        {
                            OpenedStopOrder openedStopOrder = new OpenedStopOrder();
                            openedStopOrder.ConditionId = ConditionId;
                            openedStopOrder.Symbol = tradeSymbol;
                            openedStopOrder.EntrustAmount = vol;
                            openedStopOrder.EntrustPrice = tradeSellPrice;
                            // The stop covers only the volume beyond the holding. A holding of 3
                            // with volume 5 saves a StopAmount of 2.
                            openedStopOrder.StopAmount = stopSellAmount;
                            openedStopOrder.StopPrice = SellStopLossPrice;
                            openedStopOrder.EntrustSide = "Sell";
                            openedStopOrder.CreateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                            openedStopOrder.StopType = StopOrderType.Loss.ToString();

                            SqliteStorage.Instance.SaveOpenedStopOrder(openedStopOrder);
                            useHightGradeTrade = true;
                        }
                        //增加止盈数据
                        if (gapStopProfit > 0)
                        {
                            OpenedStopOrder openedStopOrder = new OpenedStopOrder();
                            openedStopOrder.ConditionId = ConditionId;
                            openedStopOrder.Symbol = tradeSymbol;
                            openedStopOrder.EntrustAmount = vol;
                            openedStopOrder.EntrustPrice = tradeSellPrice;
                            openedStopOrder.StopAmount = stopSellAmount;
                            openedStopOrder.StopPrice = SellStopProfitPrice;
                            openedStopOrder.EntrustSide = "Sell";
                            openedStopOrder.CreateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                            openedStopOrder.StopType = StopOrderType.Profit.ToString();

                            SqliteStorage.Instance.SaveOpenedStopOrder(openedStopOrder);
                            useHightGradeTrade = true;
                        }
                    }
                    if (useHightGradeTrade)
                    {
                        // Same call as the buy path, with the sell price and side "2".
                        hsTradePBFutures.GetMsg(OrderResoult, MarketType.Futures, MsgType.Order, false, tradeSymbol, tradeSellPrice, vol, tradeSide, 2, ConditionId);
                    }
                    else
                    {
                        hsTradePBFutures.GetMsg(OrderResoult, MarketType.Futures, MsgType.Order, false, tradeSymbol, tradeSellPrice, vol, tradeSide, 2);
                    }

                }
            }
        }
        /// <summary>
        /// 购买确认框
        /// </summary>
        private DialogResult ShowConfirm(string bs, decimal tradeSellPrice, string vol)
        {
            string symbol = txtSymbol.Text.Trim();
            return FrmMsg.ShowDialog(
            (g, rect) =>
            {
                int startLeft = rect.Left + 28;
                // posTop, 24, moves the first row below the dialog's title area, and each further
                // row sits 30 pixels lower.
                int startTop = rect.Top + posTop;
                Brush brush = BrushCommon.LabelBrush2;
                Brush brushValue = BrushCommon.LabelValueBrush;
                //绘制合约
                g.DrawString($"合约 ", Font, brush, startLeft, startTop, global::UI.Style.Common.StringFormats.MiddleLeft);
                g.DrawString(symbol, Font, brushValue, startLeft + 38, startTop, global::UI.Style.Common.StringFormats.MiddleLeft);

                //绘制买卖方向
                g.DrawString($"方向 ", Font, brush, startLeft + 110, startTop, global::UI.Style.Common.StringFormats.MiddleLeft);
                // Direction shows the button's lower text, so a close or reverse reads as "平3反2"
                // rather than plain buy/sell.
                g.DrawString(bs.Equals("1") ? cmpt_Futures_TradeBtn_Buy.LowerText : cmpt_Futures_TradeBtn_Sell.LowerText, Font
                    , bs.Equals("1") ? Brushes.Red : Brushes.Green
                    , startLeft + 148, startTop, StringFormats.MiddleLeft);

                //绘制交易类型
                g.DrawString($"类型 ", Font, brush, startLeft, startTop + 30, global::UI.Style.Common.StringFormats.MiddleLeft);
                g.DrawString(comboBoxTradeType.SelectedText.ToString(), Font, brushValue, startLeft + 38, startTop + 30, global::UI.Style.Common.StringFormats.MiddleLeft);

                //绘制交易价格
                g.DrawString($"报价 ", Font, brush, startLeft + 110, startTop + 30, global::UI.Style.Common.StringFormats.MiddleLeft);
                // "0.###" keeps up to three decimals and drops trailing zeros, so 20000.50 shows
                // as 20000.5.
                g.DrawString(tradeSellPrice.ToString("0.###"), Font, brushValue, startLeft + 148, startTop + 30, StringFormats.MiddleLeft);

                //绘制交易数量
                g.DrawString($"股数 ", Font, brush, startLeft, startTop + 60, global::UI.Style.Common.StringFormats.MiddleLeft);
                g.DrawString(vol.ToString(), Font, brushValue, startLeft + 38, startTop + 60, global::UI.Style.Common.StringFormats.MiddleLeft);

                //绘制预计冻结资金
                g.DrawString($"预计总资金 ", Font, brush, startLeft, startTop + 90, global::UI.Style.Common.StringFormats.MiddleLeft);
                // The confirm box shows the current CashDeposit, which follows the volume box.
                decimal cashDeposit = Convert.ToDecimal(this.cashDeposit);
                g.DrawString(cashDeposit.ToString("0.###"), Font, brushValue, startLeft + 80, startTop + 90, global::UI.Style.Common.StringFormats.MiddleLeft);
            },
            new Size(276, 156), "下单确认", "");
        }

        /// <summary>
        /// 下单成功后回报开仓通知服务端改变状态
        /// </summary>
        private void OrderResoult(object obj1, object obj2)
        {
            // obj2 is the success flag and obj1 the OrderResponse. Nothing is written when the
            // flag is false.
            bool hasResult = (bool)obj2;
            if (hasResult)
            {
                OrderResponse orderResponse = obj1 as OrderResponse;
                //要求RequestId|ConditionId格式|GUID
                var ids = orderResponse.RequestId.Split('|');
                // The ConditionId is taken from the fourth '|' segment of RequestId. A response
                // with three or fewer segments leaves the stored stop orders untouched.
                if (ids.Length > 3)
                {
                    //通知持久层，设置有效条件单
                    OpenedStopOrder openedStopOrder = new OpenedStopOrder();
                    // Only EntrustId and ConditionId are filled. The update type EntrustIdUpdate
                    // writes just the entrust id.
                    openedStopOrder.EntrustId = orderResponse.EntrustId;
                    openedStopOrder.ConditionId = ids[3];
                    Logger.Singleton.Info("期货手动下单版回报：委托编号" + openedStopOrder.EntrustId + "条件单编号" + openedStopOrder.ConditionId);
                    // Writes the entrust id onto the stored stop rows that carry this ConditionId.
                    SqliteStorage.Instance.UpdateOpenedStopOrder(openedStopOrder, OpenedStopOrderType.EntrustIdUpdate);
                }
            }
        }

        /// <summary>
        /// 下单时数据校验
        /// </summary>
        /// <returns></returns>
        private bool CheckTradeData()
        {
            // Borders are reset first, so only the field that fails this run turns red.
            InitBorderColor();
            bool blnRel = true;
            if (string.IsNullOrEmpty(tradeSymbol))
            {
                ErrorText = ("合约不存在");
                ChangeErrorColor(txtSymbol);
                return false;
            }
            // The box must match tradeSymbol with its spaces removed.
            if (!txtSymbol.Text.Trim().Equals(tradeSymbol.Replace(" ", "")))
            {
                ErrorText = ("合约不存在");
                ChangeErrorColor(txtSymbol);
                return false;
            }

            // The pattern accepts an optional minus, digits, and an optional dot with more digits.
            // "12", "12." and "-3" match, while ".5" and "1e3" do not.
            string numPattern = @"^-?\d+\.?\d*$";
            //交易数量
            if (string.IsNullOrEmpty(txtVolume.Text))
            {
                ErrorText = ("数量不能为空");
                ChangeErrorColor(txtVolume);
                return false;
            }
            //交易价格
            if (comboBoxTradeType.SelectedText.Equals("限价"))
            {
                if (string.IsNullOrEmpty(txtPrice.Text))
                {
                    ErrorText = ("价格不能为空");
                    ChangeErrorColor(txtPrice);
                    return false;
                }
                else
                {
                    if (!Regex.IsMatch(txtPrice.Text, numPattern))
                    {
                        ErrorText = ("价格必须为数字");
                        ChangeErrorColor(txtPrice);
                        return false;
                    }
                }
            }

            if (!Regex.IsMatch(txtVolume.Text, numPattern))
            {
                ErrorText = ("数量必须为数字");
                ChangeErrorColor(txtVolume);
                return false;
            }
            // "1.5" passes the pattern but fails here.
            if (!int.TryParse(txtVolume.Text, out int vol))
            {
                ErrorText = ("数量必须为整数");
                ChangeErrorColor(txtVolume);
                return false;
            }
            if (vol <= 0)
            {
                ErrorText = ("数量必须大于0");
                ChangeErrorColor(txtVolume);
                return false;
            }
            // An empty over-price box is accepted, and overCount then keeps its value from the
            // last button or typing.
            if (comboBoxTradeType.SelectedText.Equals("超价") && !string.IsNullOrEmpty(txtOverPrice.Text))
            {
                if (!Regex.IsMatch(txtOverPrice.Text, numPattern))
                {
                    ErrorText = ("超价值必须为整数");
                    ChangeErrorColor(txtOverPrice);
                    return false;
                }
                else
                {
                    // This also writes the parsed value into overCount.
                    if (!int.TryParse(txtOverPrice.Text, out overCount))
                    {
                        ErrorText = ("超价值必须为整数");
                        ChangeErrorColor(txtOverPrice);
                        return false;
                    }
                }
                if (overCount < 0)
                {
                    ErrorText = ("超价值不能小于0");
                    ChangeErrorColor(txtOverPrice);
                    return false;
                }
            }

            // Stop values are checked only while the high-grade box is ticked. An empty box passes
            // and means no stop for that kind.
            if (ckBoxHighGradeTrade.Checked)
            {
                if (!string.IsNullOrEmpty(txtStopLossModeValue.Text))
                {
                    if (!Regex.IsMatch(txtStopLossModeValue.Text, numPattern))
                    {
                        ErrorText = ("止损值必须为数字");
                        ChangeErrorColor(txtStopLossModeValue);
                        return false;
                    }
                    else
                    {
                        // Parse is reached only after the pattern matched. The pattern allows a
                        // leading minus, so negatives are caught here.
                        if (decimal.Parse(txtStopLossModeValue.Text) < 0)
                        {
                            ErrorText = ("止损值不能小于0");
                            ChangeErrorColor(txtStopLossModeValue);
                            return false;
                        }
                    }
                }
                if (!string.IsNullOrEmpty(txtStopProfitModeValue.Text))
                {
                    if (!Regex.IsMatch(txtStopProfitModeValue.Text, numPattern))
                    {
                        ErrorText = ("止盈值必须为数字");
                        ChangeErrorColor(txtStopProfitModeValue);
                        return false;
                    }
                    else
                    {
                        if (decimal.Parse(txtStopProfitModeValue.Text) < 0)
                        {
                            ErrorText = ("止盈值不能小于0");
                            ChangeErrorColor(txtStopProfitModeValue);
                            return false;
                        }
                    }
                }
            }
            if (blnRel)
            {
                ErrorText = "";
            }

            return blnRel;
        }



        /// <summary>
        /// 改变输入框
        /// </summary>
        /// <param name="txt"></param>
        private void ChangeErrorColor(DefTextBox txt)
        {
            // The focus border is set too, so the field stays red while it has focus.
            txt.BorderColor = txt.FocusBorderColor = errorBorderColor;
        }
        /// <summary>
        /// 初始化输入框
        /// </summary>
        private void InitBorderColor()
        {
            txtVolume.BorderColor = txtVolume.FocusBorderColor = rightBorderColor;
            txtPrice.BorderColor = txtPrice.FocusBorderColor = rightBorderColor;
            txtOverPrice.BorderColor = txtOverPrice.FocusBorderColor = rightBorderColor;
            txtStopLossModeValue.BorderColor = txtStopLossModeValue.FocusBorderColor = rightBorderColor;
            txtStopProfitModeValue.BorderColor = txtStopProfitModeValue.FocusBorderColor = rightBorderColor;
        }




        #region 止损控件

        /// <summary>
        /// 止损控件
        /// </summary>
        private void InitStopLossControl()
        {
            //限价止损
            comboBoxStopLossType = new UnEditDrwComboBoxByTable<string>(Control);
            InitComboBoxStyle(comboBoxStopLossType);
            CboxNum<string>[] stopLossTypeCbs = new string[1] { "限价止损" }.Select(m => new CboxNum<string>() { Number = m }).ToArray();
            comboBoxStopLossType.DataSources = stopLossTypeCbs;
            comboBoxStopLossType.SelectedText = "限价止损";
            //止损模式
            comboBoxStopLossMode = CreateComboBoxMode();
            InitComboBoxStyle(comboBoxStopLossMode);
            // preComboBoxStopLossModeText starts at 价差, so re-selecting 价差 is not treated as a
            // change.
            comboBoxStopLossMode.SelectedValueChanged += comboBoxStopLossMode_ValueChanged;
            preComboBoxStopLossModeText = comboBoxStopLossMode.SelectedText;
            //止损值
            txtStopLossModeValue = new DefTextBox();
            txtStopLossModeValue.TextAlign = HorizontalAlignment.Center;
            InitTextBox(txtStopLossModeValue);
            txtStopLossModeValue.Font = FontCommon.DefTextBoxFont;
            // Typing a stop value recomputes the stop prices straight away.
            txtStopLossModeValue.TextChanged += TxtStopLossModeValue_TextChanged;
            //止损清空
            lbStopLossClear = new DrwLabel(Control);
            lbStopLossClear.Click += lbStopLossClear_Click;
            InitLbClear(lbStopLossClear);

            // Both labels start as the bare prefix until a stop price is set for that side.
            lbBuyStopLoss = CreateLableStopLossOrProfit();
            lbBuyStopLoss.Text = "预计止损：";
            lbSellStopLoss = CreateLableStopLossOrProfit();
            lbSellStopLoss.Text = "预计止损：";
        }

        /// <summary>
        /// Shared look for the four drop-down boxes. It overrides the border colour set by
        /// CreateComboBoxMode.
        /// </summary>
        private void InitComboBoxStyle(UnEditDrwComboBoxByTable<string> comboBox)
        {
            comboBox.BorderColor = ColorCommon.CrComboBorder2;
            comboBox.lbTextBoxEx.ForeColor = FontColorCommon.CrTableContent;
            comboBox.drwTable.ForeColor = FontColorCommon.CrTableContent;
            comboBox.drwTable.SelectedColor = ColorCommon.CrComboSelectedBack;
        }

        private DrwLabel CreateLableStopLossOrProfit()
        {
            DrwLabel lable = new DrwLabel(Control);
            lable.Font = FontCommon.TextFont;
            lable.ForeColor = FontColorCommon.CrLableText3;
            return lable;
        }

        /// <summary>
        /// CheckTxtType also writes ErrorText. A valid value clears the current message and an
        /// invalid one shows 请输入数字.
        /// </summary>
        private void TxtStopLossModeValue_TextChanged(object sender, EventArgs e)
        {
            if (CheckTxtType(txtStopLossModeValue.Text))
            {
                if (!string.IsNullOrEmpty(txtStopLossModeValue.Text))
                {
                    // Only valid text reaches the gap. Invalid text leaves the previous gap and
                    // marks the border red.
                    decimal.TryParse(txtStopLossModeValue.Text, out gapStopLoss);
                }
                else
                {
                    // An empty box means no stop, and the button handlers save a stop-loss row
                    // only when the gap is above 0.
                    gapStopLoss = 0;
                }
                StopLossPriceChange();
            }
            else
            {
                ChangeErrorColor(txtStopLossModeValue);
            }

        }
        /// <summary>
        /// 改变止损价格
        /// </summary>
        private void StopLossPriceChange()
        {
            // The gap's meaning depends on the mode: price points for 价差, money over the whole
            // stop volume for 金额, and percent of one-lot margin for 百分比. A side is skipped while
            // its stop amount is 0.
            switch (comboBoxStopLossMode.SelectedText)
            {
                case "价差":
                    if (stopBuyAmount > 0)
                    {
                        // 价差 uses the gap directly as price points. A buy stop sits below the buy
                        // price and a sell stop above the sell price.
                        buyStopLossPrice = tradeBuyPrice - gapStopLoss;
                    }
                    if (stopSellAmount > 0)
                    {
                        // Buy at 20000 with gap 30 gives a stop of 19970, and sell at 20000 gives
                        // 20030.
                        sellStopLossPrice = tradeSellPrice + gapStopLoss;
                    }
                    break;
                case "金额":
                    // Without a known margin, 金额 leaves both stop prices as they were, though they
                    // are still rounded below.
                    if (cashDepositUnit > 0)
                    {
                        if (stopBuyAmount > 0)
                        {
                            // 金额 spreads a money amount over the whole volume. 5000 over 2 lots
                            // with multiplier 50 is 5000 / 2 / 50 = 50 price points, so a buy at
                            // 20000 stops at 19950.
                            buyStopLossPrice = tradeBuyPrice - (gapStopLoss / stopBuyAmount / ContractMulti);
                        }
                        if (stopSellAmount > 0)
                        {
                            sellStopLossPrice = tradeSellPrice + (gapStopLoss / stopSellAmount / ContractMulti);
                        }
                    }
                    break;
                case "百分比":
                    if (ContractMulti > 0)
                    {
                        // 百分比 turns a percentage of one-lot margin into price points, independent
                        // of volume. Margin 100000 at 5% with multiplier 50 gives 100000 × 5 / 100
                        // / 50 = 100 points.
                        decimal percent = cashDepositUnit * gapStopLoss / 100 / ContractMulti;
                        if (stopBuyAmount > 0)
                        {
                            buyStopLossPrice = tradeBuyPrice - percent;
                        }
                        if (stopSellAmount > 0)
                        {
                            sellStopLossPrice = tradeSellPrice + percent;
                        }
                    }
                    break;
            }
            // Rounding to the tick runs after every mode, including when no case matched.
            UnitLossConverter();
        }

        /// <summary>
        /// The rounded values pass through the setters. A side whose stop amount is 0 keeps its old
        /// value and its bare label.
        /// </summary>
        private void UnitLossConverter()
        {
            // Without a tick size the stop setters are not called, so the labels keep their
            // previous values.
            if (spreadLevel > 0)
            {


                // This rounds onto the tick grid toward the entry price. With tick 5, a raw buy
                // stop of 19948 becomes 19950 and a raw sell stop of 20052 becomes 20050.
                BuyStopLossPrice = Math.Ceiling(buyStopLossPrice / spreadLevel) * spreadLevel;
                SellStopLossPrice = Math.Floor(sellStopLossPrice / spreadLevel) * spreadLevel;
            }
        }

        /// <summary>
        /// With tick 5, a raw buy take-profit of 20052 becomes 20055 and a raw sell take-profit of
        /// 19948 becomes 19945.
        /// </summary>
        private void UnitProfitConverter()
        {
            if (spreadLevel > 0)
            {
                // Buy take-profit rounds up and sell take-profit rounds down, both away from the
                // entry price.
                BuyStopProfitPrice = Math.Ceiling(buyStopProfitPrice / spreadLevel) * spreadLevel;
                SellStopProfitPrice = Math.Floor(sellStopProfitPrice / spreadLevel) * spreadLevel;
            }
        }

        /// <summary>
        /// The last mode seen, so the handler can tell a real change from a repeat selection.
        /// </summary>
        private string preComboBoxStopLossModeText;
        private void comboBoxStopLossMode_ValueChanged(object sender, EventArgs e)
        {
            // Only a real change clears the value and resets both stop prices to the entry prices.
            if (!comboBoxStopLossMode.SelectedText.Equals(preComboBoxStopLossModeText))
            {
                txtStopLossModeValue.Text = null;
                gapStopLoss = 0;
                // The stop prices restart at the entry prices. The setters apply them only for
                // sides that have a stop amount.
                BuyStopLossPrice = TradeBuyPrice;
                SellStopLossPrice = TradeSellPrice;
            }

            preComboBoxStopLossModeText = comboBoxStopLossMode.SelectedText;
        }

        /// <summary>
        /// Clearing the box gives a gap of 0 through its TextChanged handler, so no stop row is
        /// saved for this kind.
        /// </summary>
        private void lbStopLossClear_Click(object sender, EventArgs e)
        {
            txtStopLossModeValue.Text = null;
        }

        #endregion


        #region 止盈控件

        /// <summary>
        /// 止盈控件
        /// </summary>
        private void InitStopProfitControl()
        {
            //止盈模式
            comboBoxStopProfitMode = CreateComboBoxMode();
            InitComboBoxStyle(comboBoxStopProfitMode);
            comboBoxStopProfitMode.SelectedValueChanged += comboBoxStopProfitMode_ValueChanged;
            preComboBoxStopProfitModeText = comboBoxStopProfitMode.SelectedText;

            //止盈值
            txtStopProfitModeValue = new DefTextBox();
            txtStopProfitModeValue.TextAlign = HorizontalAlignment.Center;
            InitTextBox(txtStopProfitModeValue);
            txtStopProfitModeValue.Font = FontCommon.DefTextBoxFont;
            txtStopProfitModeValue.TextChanged += TxtStopProfitModeValue_TextChanged;
            //止盈清空
            lbStopProfitClear = new DrwLabel(Control);
            lbStopProfitClear.Click += lbStopProfitClear_Click;
            InitLbClear(lbStopProfitClear);

            lbBuyStopProfit = CreateLableStopLossOrProfit();
            // The labels start as the bare take-profit prefix.
            lbBuyStopProfit.Text = preStopProfitStr;
            lbSellStopProfit = CreateLableStopLossOrProfit();
            lbSellStopProfit.Text = preStopProfitStr;
        }

        /// <summary>
        /// Styles a clickable 清空 label on the panel background.
        /// </summary>
        private void InitLbClear(DrwLabel lbStopClear)
        {
            lbStopClear.Font = FontCommon.TextFont;
            lbStopClear.ForeColor = FontColorCommon.SelectedTabbarColor;
            lbStopClear.BackColor = ColorCommon.CrPanelBack;
            lbStopClear.Text = "清空";
        }

        /// <summary>
        /// Same flow as the stop-loss box. Invalid text keeps the previous gapStopProfit and marks
        /// the border.
        /// </summary>
        private void TxtStopProfitModeValue_TextChanged(object sender, EventArgs e)
        {
            if (CheckTxtType(txtStopProfitModeValue.Text))
            {
                if (!string.IsNullOrEmpty(txtStopProfitModeValue.Text))
                {
                    decimal.TryParse(txtStopProfitModeValue.Text, out gapStopProfit);
                }
                else
                {
                    gapStopProfit = 0;
                }
                StopProfitPriceChange();
            }
            else
            {
                ChangeErrorColor(txtStopProfitModeValue);
            }

        }
        /// <summary>
        /// 改变止盈价格
        /// </summary>
        private void StopProfitPriceChange()
        {
            // Take-profit moves away from the entry price: above it for buy and below it for sell.
            switch (comboBoxStopProfitMode.SelectedText)
            {
                case "价差":
                    if (stopBuyAmount > 0)
                    {
                        // Buy at 20000 with gap 100 targets 20100, and sell at 20000 targets
                        // 19900.
                        buyStopProfitPrice = tradeBuyPrice + gapStopProfit;
                    }
                    if (stopSellAmount > 0)
                    {
                        sellStopProfitPrice = tradeSellPrice - gapStopProfit;
                    }
                    break;
                case "金额":
                    // Without a multiplier the take-profit falls back to the entry price.
                    if (ContractMulti > 0)
                    {
                        if (stopBuyAmount > 0)
                        {
                            // 5000 over 2 lots with multiplier 50 is 50 points, so a buy at 20000
                            // targets 20050.
                            buyStopProfitPrice = tradeBuyPrice + (gapStopProfit / stopBuyAmount / ContractMulti);
                        }
                        if (stopSellAmount > 0)
                        {
                            sellStopProfitPrice = tradeSellPrice - (gapStopProfit / stopSellAmount / ContractMulti);
                        }
                    }
                    else
                    {
                        if (stopBuyAmount > 0)
                        {
                            buyStopProfitPrice = tradeBuyPrice;
                        }
                        if (stopSellAmount > 0)
                        {
                            sellStopProfitPrice = tradeSellPrice;
                        }
                    }
                    break;
                case "百分比":
                    if (ContractMulti > 0)
                    {
                        // This uses the same percentage-of-margin formula as the stop-loss.
                        decimal percent = cashDepositUnit * gapStopProfit / 100 / ContractMulti;
                        if (stopBuyAmount > 0)
                        {
                            buyStopProfitPrice = tradeBuyPrice + percent;
                        }
                        if (stopSellAmount > 0)
                        {
                            sellStopProfitPrice = tradeSellPrice - percent;
                        }
                    }
                    break;
            }
            UnitProfitConverter();
        }


        /// <summary>
        /// Uses the same pattern as CheckTradeData. Here only a non-match is reported, and a match
        /// clears any current error text.
        /// </summary>
        private bool CheckTxtType(string text)
        {
            // Spaces are stripped before matching, and an empty box counts as valid.
            string str = text.Replace(" ", "").Trim();
            if (string.IsNullOrEmpty(str))
            {
                return true;
            }
            // "12", "12." and "-3" match, while ".5" and "1e3" do not.
            string pattern = @"^-?\d+\.?\d*$";
            var isMatch = Regex.IsMatch(str, pattern);
            if (!isMatch)
            {
                ErrorText = ("请输入数字");
                return isMatch;
            }
            ErrorText = "";
            return isMatch;
        }

        private string preComboBoxStopProfitModeText;
        private void comboBoxStopProfitMode_ValueChanged(object sender, EventArgs e)
        {
            if (!comboBoxStopProfitMode.SelectedText.Equals(preComboBoxStopProfitModeText))
            {
                txtStopProfitModeValue.Text = null;
                gapStopProfit = 0;
                SellStopProfitPrice = TradeSellPrice;
                BuyStopProfitPrice = TradeBuyPrice;
            }

            preComboBoxStopProfitModeText = comboBoxStopProfitMode.SelectedText;
        }

        private void lbStopProfitClear_Click(object sender, EventArgs e)
        {
            txtStopProfitModeValue.Text = null;
        }

        #endregion

        /// <summary>
        /// 止损止盈模式控件
        /// </summary>
        /// <returns></returns>
        private UnEditDrwComboBoxByTable<string> CreateComboBoxMode()
        {
            // Both stop mode boxes are built here with the same three entries. 价差 is selected
            // first, which matches the handlers' stored previous texts.
            UnEditDrwComboBoxByTable<string> comboBoxStopModeValue = new UnEditDrwComboBoxByTable<string>(Control);
            comboBoxStopModeValue.BorderColor = ColorTranslator.FromHtml("#CECECE");
            CboxNum<string>[] modeArr = new string[3] { "价差", "金额", "百分比" }.Select(m => new CboxNum<string>() { Number = m }).ToArray();
            comboBoxStopModeValue.DataSources = modeArr;
            comboBoxStopModeValue.SelectedText = "价差";
            return comboBoxStopModeValue;

        }

        /// <summary>
        /// 初始化输入框
        /// </summary>
        /// <param name="txt"></param>
        private void InitTextBox(DefTextBox txt)
        {
            txt.Visible = true;
            txt.PaddingEx = new Padding(5, 4, 5, 1);
            txt.BorderPositon = DefTextBox.BorderPos.Top | DefTextBox.BorderPos.Left | DefTextBox.BorderPos.Right | DefTextBox.BorderPos.Bottom;
            txt.Location = new Point(100, 100);
            txt.BackColor = ColorCommon.CrPanelBack;
            txt.BorderColor = rightBorderColor;
        }

        /// <summary>
        /// 接口中根据搜索条件触发的搜索方法
        /// </summary>
        /// <param name="symbol"></param>
        public void OnSearch(string symbol)
        {
            txtSymbol.OnSearch(symbol);
        }

        /// <summary>
        /// 股票行情查询时触发 查询行情前先重置数量
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private async void txtSymbol_SearchAsync(object sender, SearchEventArgs args)
        {

            if (args.IsFind)
            {
                FutureInfo fi = null;
                try
                {
                    // Codes from 11000 up are handled here as futures. Lower codes go to
                    // switchAction and this form closes.
                    if (args.Detail.SymbolType.Code >= 11000)
                    {
                        cmpt_Futures_TradeBtn_Buy.IsEnabled = true;
                        cmpt_Futures_TradeBtn_Sell.IsEnabled = true;

                        // Each futures search starts from one lot and recomputes the amounts
                        // before the new symbol is set.
                        txtVolume.Text = "1";
                        UpDataAmount();
                        // The high-grade area is reset only when the symbol changes, so stop
                        // settings survive a repeat search of the same symbol.
                        if (!args.Symbol.Equals(PreSymbol))
                        {
                            HideHighGradeControl();
                        }
                        txtSymbol.Text = args.Symbol;
                        // Later position pushes filter on this new tradeSymbol. The refresh near
                        // the end requests them.
                        tradeSymbol = SymbolConvert.ConvertToTradeSymbol(args.Symbol);

                        //交易数据缓存填充期货页面
                        if (FtTradesData.TryGetTradeInfo(args.Symbol, out FtTradeInfo trade) && trade != null)
                        {
                            switch (trade.LossType)
                            {
                                case FtPriceType.Spread:
                                    comboBoxStopLossMode.SelectedText = "价差"; break;
                                case FtPriceType.Amount:
                                    comboBoxStopLossMode.SelectedText = "金额"; break;
                                case FtPriceType.AmountPercent:
                                    comboBoxStopLossMode.SelectedText = "百分比"; break;
                            }
                            switch (trade.ProfitType)
                            {
                                case FtPriceType.Spread:
                                    comboBoxStopProfitMode.SelectedText = "价差"; break;
                                case FtPriceType.Amount:
                                    comboBoxStopProfitMode.SelectedText = "金额"; break;
                                case FtPriceType.AmountPercent:
                                    comboBoxStopProfitMode.SelectedText = "百分比"; break;
                            }
                            // Values are written after the modes because a mode change clears the
                            // value box and its gap.
                            gapStopLoss = (decimal)trade.CutLoss;
                            txtStopLossModeValue.Text = gapStopLoss.ToString();
                            gapStopProfit = (decimal)trade.TarProfit;
                            txtStopProfitModeValue.Text = gapStopProfit.ToString();
                        }

                        // Old subscriptions are dropped before the new symbol's data is requested.
                        Unsubscribe();
                        fi = await futuresMarketService.RequestFutureInfoAsync(args.Symbol);

                        // Without contract info the tick falls back to 1, the multiplier to 1 and
                        // the margin to 0.
                        spreadLevel = fi == null ? 1 : (decimal)fi.CommodityTickSize;
                        var strLevel = spreadLevel.ToString();
                        // This counts the decimal places of the tick: "0.25" gives 2 and "1" gives
                        // 0.
                        spreadDigitLen = strLevel.IndexOf('.') > 0 ? strLevel.Length - strLevel.IndexOf('.') - 1 : 0;
                        cashDepositUnit = fi == null ? 0 : (decimal)fi.InitialMargin;
                        // With the volume reset to 1, the margin shown equals one lot's margin.
                        if (int.TryParse(txtVolume.Text, out int vol))
                        {
                            CashDeposit = vol * cashDepositUnit;
                        }
                        ContractMulti = fi == null ? 1 : (decimal)fi.ContractSize;
                        var listTos = await futuresMarketService.RequestTosAsync(args.Symbol);

                        // The price falls back from the latest trade to the previous close, then
                        // to 0.
                        var price = listTos.FirstOrDefault()?.Price.ToString() ?? fi?.PreClosePrice.ToString() ?? "0";
                        // This becomes the limit price and both order prices unless a Lv2 click
                        // supplied one.
                        lastPrice = decimal.Parse(price);
                        // A price from a Lv2 click is kept instead of the last trade.
                        if (!isSelectLv2 && comboBoxTradeType.SelectedText.Equals("限价"))
                        {
                            txtPrice.Text = lastPrice.ToString();
                        }
                        UpDataMaketTradePrice();

                        // The old handle goes into the new subscription object, and the returned
                        // handle replaces it.
                        TosSubscribe tosCallBack = new TosSubscribe(OnTosPushed, TosSubscribeCert, args.Symbol);
                        TosSubscribeCert = await futuresMarketService.SubscribeTosAsync(tosCallBack);

                        if (!isSelectLv2)
                        {
                            TradeBuyPrice = TradeSellPrice = lastPrice;
                        }
                        // The Lv2 flag is consumed by this one search.
                        isSelectLv2 = false;

                        // A book snapshot fills the rank-1 quotes before pushes start, so
                        // over-price and empty-limit prices have values at once.
                        var listLevel2 = await futuresMarketService.RequestLevel2Async(args.Symbol);
                        GetLevel2OnePrice(listLevel2);

                        Level2Subscribe level2Callback = new Level2Subscribe(OnLevel2Pushed, l2SubscribeCert, args.Symbol);
                        l2SubscribeCert = await futuresMarketService.SubscribeLevel2Async(level2Callback);

                        FuturesCurrentInfo.Instance.RefreshFuturesPosition();
                        // PreSymbol is set only on this success path, and the next search compares
                        // against it to decide whether to reset the stop area.
                        PreSymbol = args.Symbol;
                        // Stops are recomputed at the end because tick, margin and multiplier have
                        // just changed.
                        StopLossPriceChange();
                        StopProfitPriceChange();
                        Invalidate();

                        fi = null;
                    }
                    else
                    {
                        // Subscriptions are dropped before the hand-off, so no pushes reach the
                        // closing form.
                        Unsubscribe();
                        // switchAction is awaited before this form is disposed and closed.
                        var dialog = Control as DefForm;
                        await switchAction(args.Symbol);
                        Control.Dispose();
                        dialog.Close();
                    }

                }
                catch (Exception ex)
                {
                    Logger.Singleton.Info($"期货下单版查询行情异常:" + ex);
                }
            }
            else
            {
                // An unknown symbol disables both buttons.
                cmpt_Futures_TradeBtn_Buy.IsEnabled = false;
                cmpt_Futures_TradeBtn_Sell.IsEnabled = false;

                HideHighGradeControl();
            }

        }
        /// <summary>
        /// 隐藏高级下单区域
        /// </summary>
        private void HideHighGradeControl()
        {
            // The error state is read before resizing so the error line keeps its space.
            bool hasError = !string.IsNullOrEmpty(ErrorText);
            ckBoxHighGradeTrade.Checked = false;
            Control.ClientSize = new Size(FrmTradeFutures.DefaultWidth, hasError ? FrmTradeFutures.DefaultHeight + ErrorTxtHeight : FrmTradeFutures.DefaultHeight);
            txtStopLossModeValue.Visible = false;
            txtStopProfitModeValue.Visible = false;
            txtStopLossModeValue.Text = "";
            txtStopProfitModeValue.Text = "";
            // Changing a mode clears that stop box and its gap through the mode handlers.
            comboBoxStopLossMode.SelectedText = "价差";
            comboBoxStopProfitMode.SelectedText = "价差";
        }

        /// <summary>
        /// 点击要显示的子模块的时候将错误信息的高度添加进来保持显示高度一致
        /// </summary>
        private void ResetSize()
        {
            int errorTxtHeight = string.IsNullOrEmpty(ErrorText) ? 0 : ErrorTxtHeight;
            if (ckBoxHighGradeTrade.Checked)
            {
                Control.ClientSize = new Size(FrmTradeFutures.DefaultWidth, FrmTradeFutures.ExtendHeight + errorTxtHeight);
            }
            else
            {
                Control.ClientSize = new Size(FrmTradeFutures.DefaultWidth, FrmTradeFutures.DefaultHeight + errorTxtHeight);
            }
        }

        /// <summary>
        /// 获取lv2一档的价格
        /// </summary>
        private void GetLevel2OnePrice(IEnumerable<GALMEZA.FutureMarket.Protubuf.Level2> responseLevel2)
        {
            // Only rank-1 rows are used. A side missing from the push keeps its previous price.
            List<GALMEZA.FutureMarket.Protubuf.Level2> listLv2 = responseLevel2.Where(a => a.Rank == 1).ToList();
            foreach (var item in listLv2)
            {
                switch (item.Side)
                {
                    case SideType.Buy:
                        // The price passes through its string form into a decimal.
                        buyOnePrice = decimal.Parse(item.Price.ToString());
                        break;
                    case SideType.Sell:
                        sellOnePrice = decimal.Parse(item.Price.ToString());
                        break;
                }
            }
            // Over-price prices follow every book update.
            UpDataOverTradePrice();
        }

        /// <summary>
        /// 退订行情
        /// </summary>
        public async void Unsubscribe()
        {
            try
            {
                // As async void this cannot be awaited, so the caller carries on while the
                // unsubscriptions run.
                await futuresMarketService.UnsubscribeAsync(l2SubscribeCert);
                await futuresMarketService.UnsubscribeAsync(TosSubscribeCert);
            }
            catch (Exception ex)
            {
                Logger.Singleton.Info("期货下单版取消订阅行情异常：" + ex.Message);
            }
        }
        /// <summary>
        /// 表格鼠标按下触发的方法用来模态窗体
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public bool OnMouseDown(MouseEventArgs e)
        {
            return true;
        }

        /// <summary>
        /// Lv2被选中时 修改买入价格和卖出价格
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void AppEvent_Lv2FuturesSelected(object sender, StockTradeEventArgs e)
        {
            // Events from the shared AppEvent bus are ignored while this form is hidden.
            if (Control?.FindForm() is { Visible: false })
            {
                return;
            }
            // The flag is set before the search so the search and the price box keep the clicked
            // price.
            isSelectLv2 = true;
            txtSymbol.OnSearch(e.Symbol);

            // In other modes the clicked price is ignored, but the symbol still changes.
            if (comboBoxTradeType.SelectedText.Equals("限价"))
            {
                lastPrice = e.Price;
                txtPrice.Text = e.Price.ToString();
                TradeBuyPrice = TradeSellPrice = lastPrice;
            }
        }

        /// <summary>
        /// Selecting a position either loads it here or passes it to the other order form, picked
        /// by the symbol's type code. Symbols missing from the search list are ignored.
        /// </summary>
        public async void AppEvent_PositionSelected(object sender, PositionEventArgs e)
        {
            if (Control?.FindForm() is { Visible: false })
            {
                return;
            }

            if (txtSymbol.DataSource.FirstOrDefault(m => m.Symbol == e.Symbol) is { } symbolInfo)
            {
                if (symbolInfo.SymbolType.Code < 11000)
                {
                    // Non-futures positions are forwarded to the form returned by switchAction,
                    // and then this form closes.
                    if (await switchAction(e.Symbol) is FrmTrade dialog)
                    {
                        // The dialog gets the same event, so it applies the position itself.
                        dialog?.AppEvent_PositionSelected(sender, e);
                    }
                    (Control as DefForm)?.Close();
                }
                else
                {
                    txtSymbol.OnSearch(e.Symbol);
                    // The volume is preset to the whole position.
                    txtVolume.Text = e.Volume.ToString();
                    CashDeposit = e.Volume * cashDepositUnit;
                }
            }
        }

        public void SetByPosition(PositionEventArgs e)
        {
        }

        public void AppEvent_StockChange(object sender, StringEventArgs e)
        {
            var detail = txtSymbol.DataSource.FirstOrDefault(m => m.Symbol == e.String);
        }


        /// <summary>
        /// Fixed pixel layout. Rows above y 139 are shared, and below it the collapsed layout shows
        /// the buttons and margin, while the expanded one adds the stop rows, the four estimate
        /// labels, the buttons and the margin.
        /// </summary>
        public override void Draw(Graphics g, Rectangle rect)
        {
            this.graphics = g;

            Rectangle panelRect = new Rectangle(rect.Left, rect.Top, rect.Width, panelRectHight);
            g.FillRectangle(global::UI.Style.Common.BrushCommon.PanelBackBrush, panelRect);
            // Text boxes are real child controls, so they take only a rectangle and no Graphics.
            txtSymbol.Draw(new Rectangle(98, 41, 180, 26));
            txtVolume.Draw(new Rectangle(98, 73, 180, 26));


            // In 超价 mode the price box is drawn into an empty rectangle and the over-price box
            // takes its place.
            if (comboBoxTradeType.SelectedText.Equals("超价"))
            {
                txtPrice.Draw(new Rectangle());
                txtOverPrice.Draw(new Rectangle(98, 105, 180, 26));
            }
            else
            {
                txtPrice.Draw(new Rectangle(98, 105, 180, 26));
                txtOverPrice.Draw(new Rectangle());
            }



            //绘制 合约 数量
            g.DrawString("合约", FontCommon.TextFont, BrushCommon.LabelBrush2, new RectangleF(16, 45, 60, 20), StringFormats.MiddleLeft);
            g.DrawString("数量", FontCommon.TextFont, BrushCommon.LabelBrush2, new RectangleF(16, 77, 60, 20), StringFormats.MiddleLeft);

            //绘制交易类型下拉框
            comboBoxTradeType.Draw(g, new Rectangle(16, 105, 72, 26));
            using (Pen lineFrmBuy = new Pen(GALMEZA.UI.Core.Style.FrmBack))
            {
                // This line at y 139 marks the bottom of the collapsed panel height.
                g.DrawLine(lineFrmBuy, 8, 139, 285, 139);
            }

            //高级 错误提示
            ckBoxHighGradeTrade.Draw(g, new Rectangle(16, 150, 62, 16));

            // Every row below the error line moves down by ErrorTxtHeight while a message is
            // shown.
            int errorTxtHeight = string.IsNullOrEmpty(ErrorText) ? 0 : ErrorTxtHeight;

            if (!ckBoxHighGradeTrade.Checked)
            {
                var errorWidth = (int)g.MeasureString(ErrorText, FontCommon.TextFont).Width;
                // The message is centred: with width 300 and text width 100 it starts at 300/2 −
                // 100/2 − 6 = 94.
                ErrorRectangle = new Rectangle(rect.Width / 2 - errorWidth / 2 - 6, 180, errorWidth + 10, 16);
                lbError.Text = ErrorText;
                lbError.Draw(g, ErrorRectangle);
                cmpt_Futures_TradeBtn_Buy.Draw(g, new Rectangle(8, 188 + errorTxtHeight, 134, 26));
                cmpt_Futures_TradeBtn_Sell.Draw(g, new Rectangle(152, 188 + errorTxtHeight, 134, 26));
                using (Pen lineFrmBuy = new Pen(ColorCommon.CrLine))
                {
                    lineFrmBuy.DashStyle = DashStyle.Solid;
                    g.DrawLine(lineFrmBuy, 8, 222 + errorTxtHeight, 285, 222 + errorTxtHeight);
                }

                lbMortgageFundWidth = (int)g.MeasureString(lbCashDeposit.Text, FontCommon.TextFont).Width;
                lbCashDeposit.Draw(g, new Rectangle(rect.Width / 2 - lbMortgageFundWidth / 2 - 6, 231 + errorTxtHeight, lbMortgageFundWidth, 16));

                // Drawn without a rectangle while collapsed.
                comboBoxStopLossType.Draw(g);
                comboBoxStopLossMode.Draw(g);
                comboBoxStopProfitMode.Draw(g);
            }
            else
            {
                g.DrawString("止损", Font, BrushCommon.LabelBrush2, new RectangleF(16, 187, 60, 20), StringFormats.MiddleLeft);
                comboBoxStopLossType.Draw(g, new Rectangle(194, 182, 84, 26));
                Pen lineFrmStopOrder = new Pen(ColorCommon.CrLine, 1);
                lineFrmStopOrder.DashStyle = DashStyle.Solid;
                using (Pen lineFrmBuy = lineFrmStopOrder)
                {
                    g.DrawLine(lineFrmBuy, 16, 213, 285, 213);
                }

                comboBoxStopLossMode.Draw(g, new Rectangle(16, 224, 72, 26));
                txtStopLossModeValue.Draw(new Rectangle(98, 224, 146, 26));
                lbStopLossClear.Draw(g, new Rectangle(252, 229, 24, 16));

                g.DrawString("止盈", Font, BrushCommon.LabelBrush2, new RectangleF(16, 266, 60, 20), StringFormats.MiddleLeft);
                lineFrmStopOrder = new Pen(ColorCommon.CrLine, 1);
                lineFrmStopOrder.DashStyle = DashStyle.Solid;
                using (Pen lineFrmBuy = lineFrmStopOrder)
                {
                    g.DrawLine(lineFrmBuy, 16, 292, 285, 292);
                }
                comboBoxStopProfitMode.Draw(g, new Rectangle(16, 303, 72, 26));
                txtStopProfitModeValue.Draw(new Rectangle(98, 303, 146, 26));
                lbStopProfitClear.Draw(g, new Rectangle(252, 308, 24, 16));

                var errorWidth = (int)g.MeasureString(ErrorText, FontCommon.TextFont).Width;
                ErrorRectangle = new Rectangle(rect.Width / 2 - errorWidth / 2 - 6, 344, errorWidth + 10, 16);
                lbError.Text = ErrorText;
                lbError.Draw(g, ErrorRectangle);
                cmpt_Futures_TradeBtn_Buy.Draw(g, new Rectangle(8, 353 + errorTxtHeight, 134, 26));
                cmpt_Futures_TradeBtn_Sell.Draw(g, new Rectangle(152, 353 + errorTxtHeight, 134, 26));

                // Buy estimates sit in the left column and sell estimates in the right, under
                // their buttons.
                lbBuyStopLoss.Draw(g, new Rectangle(38, 387 + errorTxtHeight, 134, 14));
                lbBuyStopProfit.Draw(g, new Rectangle(38, 407 + errorTxtHeight, 134, 14));
                lbSellStopLoss.Draw(g, new Rectangle(182, 387 + errorTxtHeight, 134, 14));
                lbSellStopProfit.Draw(g, new Rectangle(182, 407 + errorTxtHeight, 134, 14));

                Pen lineFrm = new Pen(ColorCommon.CrLine);
                lineFrm.DashStyle = DashStyle.Solid;
                using (Pen lineFrmBuy = lineFrm)
                {
                    g.DrawLine(lineFrmBuy, 8, 429 + errorTxtHeight, 285, 429 + errorTxtHeight);
                }

                // graphics is the Graphics of this Draw call, stored at the top.
                lbMortgageFundWidth = (int)graphics.MeasureString(lbCashDeposit.Text, FontCommon.TextFont).Width;
                lbCashDeposit.Draw(g, new Rectangle(rect.Width / 2 - lbMortgageFundWidth / 2 - 6, 438 + errorTxtHeight, lbMortgageFundWidth, 16));
            }
        }
        /// <summary>
        /// Extra pixels added to the form height and to each row below the error line while a
        /// message is shown.
        /// </summary>
        private static int ErrorTxtHeight = 20;

        private void OnTosPushed(string tosOrderSymbol, GALMEZA.FutureMarket.Protubuf.Tos tosResponse)
        {
            // Only 最新价 mode moves the order price with each trade. Limit and over-price modes keep
            // their own values.
            lastPrice = decimal.Parse(tosResponse.Price.ToString());
            UpDataMaketTradePrice();
        }
        /// <summary>
        /// Each book push refreshes the rank-1 quotes, and with them the over-price prices.
        /// </summary>
        private void OnLevel2Pushed(string symbol, PushLevel2 response)
        {
            GetLevel2OnePrice(response.Items);
        }

        #region 买入

        private decimal tradeBuyPrice = 0;
        /// <summary>
        /// Setting a new buy price updates the button text and recomputes both stop kinds. The stop
        /// setters then update the labels.
        /// </summary>
        private decimal TradeBuyPrice
        {
            get => tradeBuyPrice;
            set
            {
                // Stop prices are recomputed only when the price actually changes.
                if (value != tradeBuyPrice)
                {
                    tradeBuyPrice = value;

                    // The button's upper line shows the price, for example 20005 after a plus
                    // click from 20000 with tick 5.
                    cmpt_Futures_TradeBtn_Buy.UpperText = tradeBuyPrice.ToString();
                    cmpt_Futures_TradeBtn_Buy.Invalidate();

                    StopLossPriceChange();
                    StopProfitPriceChange();
                }
            }
        }

        //预计止损预计止盈标签
        private DrwLabel lbBuyStopLoss;
        private DrwLabel lbBuyStopProfit;
        private DrwLabel lbSellStopLoss;
        private DrwLabel lbSellStopProfit;

        private string preStopLossStr = "预计止损：";
        private string preStopProfitStr = "预计止盈：";

        /// <summary>
        /// Rounded stop prices of the buy side. The setters below refresh the labels, and the
        /// button handler saves them.
        /// </summary>
        private decimal buyStopLossPrice = 0, buyStopProfitPrice = 0;
        private decimal BuyStopLossPrice
        {
            get => buyStopLossPrice;
            set
            {
                // The value is dropped while this side opens no new volume, so the label keeps the
                // bare prefix set by StopBuyAmount.
                if (stopBuyAmount > 0)
                {
                    buyStopLossPrice = value;
                    string buyStopLossStr = buyStopLossPrice.ToString();
                    // Trailing zeros are trimmed only after a decimal point. "19950.00" shows as
                    // "19950", while "100" stays intact.
                    string subBuyStopLossStr = buyStopLossStr.Contains(".") ? buyStopLossStr.TrimEnd('0').TrimEnd('.') : buyStopLossStr;
                    lbBuyStopLoss.Text = preStopLossStr + subBuyStopLossStr;

                    Invalidate();
                }
            }
        }
        private decimal BuyStopProfitPrice
        {
            get => buyStopProfitPrice;
            set
            {
                if (stopBuyAmount > 0)
                {
                    buyStopProfitPrice = value;
                    string buyStopProfitStr = buyStopProfitPrice.ToString();
                    string subBuyStopProfitStr = buyStopProfitStr.Contains(".") ? buyStopProfitStr.TrimEnd('0').TrimEnd('.') : buyStopProfitStr;
                    lbBuyStopProfit.Text = preStopProfitStr + subBuyStopProfitStr;

                    Invalidate();
                }
            }
        }


        //买入买出委托数量
        private int stopBuyAmount = 0;
        private int stopSellAmount = 0;
        /// <summary>
        /// Volume that the buy side opens or reverses, set by UpDataAmount. At 0 the buy stops are
        /// neither computed, shown nor saved.
        /// </summary>
        private int StopBuyAmount
        {
            get => stopBuyAmount;
            set
            {
                stopBuyAmount = value;
                //委托数量为0，则相应止损位清零
                if (stopBuyAmount <= 0)
                {
                    // Only the labels are reset. The stored stop prices keep their last values.
                    lbBuyStopLoss.Text = preStopLossStr;
                    lbBuyStopProfit.Text = preStopProfitStr;
                    lbBuyStopLoss.Invalidate();
                    lbBuyStopProfit.Invalidate();
                }

            }
        }
        #endregion

        #region 卖出
        private decimal tradeSellPrice = 0;

        /// <summary>
        /// Mirror of TradeBuyPrice for the sell button.
        /// </summary>
        private decimal TradeSellPrice
        {
            get => tradeSellPrice;
            set
            {
                if (value != tradeSellPrice)
                {
                    tradeSellPrice = value;

                    cmpt_Futures_TradeBtn_Sell.UpperText = tradeSellPrice.ToString();
                    cmpt_Futures_TradeBtn_Sell.Invalidate();

                    StopLossPriceChange();
                    StopProfitPriceChange();
                }
            }
        }

        /// <summary>
        /// Rounded stop prices of the sell side.
        /// </summary>
        private decimal sellStopLossPrice = 0, sellStopProfitPrice = 0;
        private decimal SellStopLossPrice
        {
            get => sellStopLossPrice;
            set
            {
                if (stopSellAmount > 0)
                {
                    sellStopLossPrice = value;
                    string sellStopLossStr = sellStopLossPrice.ToString();
                    string subSaleStopLossStr = sellStopLossStr.Contains(".") ? sellStopLossStr.TrimEnd('0').TrimEnd('.') : sellStopLossStr;
                    lbSellStopLoss.Text = preStopLossStr + subSaleStopLossStr;

                    Invalidate();
                }
            }
        }
        private decimal SellStopProfitPrice
        {
            get => sellStopProfitPrice;
            set
            {
                if (stopSellAmount > 0)
                {
                    sellStopProfitPrice = value;
                    string sellStopProfitStr = sellStopProfitPrice.ToString();
                    string subSaleStopProfitStr = sellStopProfitStr.Contains(".") ? sellStopProfitStr.TrimEnd('0').TrimEnd('.') : sellStopProfitStr;
                    lbSellStopProfit.Text = preStopProfitStr + subSaleStopProfitStr;

                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Sell-side counterpart of StopBuyAmount. Closing a long holding sets it to 0.
        /// </summary>
        private int StopSellAmount
        {
            get => stopSellAmount;
            set
            {
                stopSellAmount = value;
                //委托数量为0，则相应止损位清零
                if (stopSellAmount <= 0)
                {
                    lbSellStopLoss.Text = preStopLossStr;
                    lbSellStopProfit.Text = preStopProfitStr;
                    lbSellStopLoss.Invalidate();
                    lbSellStopProfit.Invalidate();
                }

            }
        }
        #endregion

        /// <summary>
        /// Rank-1 Buy and Sell quotes from the book, both 0 until the first snapshot or push.
        /// </summary>
        private decimal buyOnePrice = 0, sellOnePrice = 0;
        /// <summary>
        /// Raw stop values as typed, in the units of the selected mode.
        /// </summary>
        private decimal gapStopLoss = 0, gapStopProfit = 0;
        /// <summary>
        /// Number of ticks that 超价 adds past the opposite quote.
        /// </summary>
        private int overCount = 0;
        /// <summary>
        /// 期货现金价值
        /// </summary>
        private decimal cashDeposit;
        /// <summary>
        /// Frozen margin shown under the buttons and in the confirm box. It equals volume times
        /// one-lot margin: 2 lots at 100000 give 200000.
        /// </summary>
        private decimal CashDeposit
        {
            get => cashDeposit;
            set
            {
                if (value != cashDeposit)
                {
                    cashDeposit = value;
                    // The amount is shown as is, for example "预冻结：200000 HKD".
                    lbCashDeposit.Text = $"预冻结：{cashDeposit} HKD";
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Step of the volume plus and minus buttons.
        /// </summary>
        private int lotSize = 1;

        /// <summary>
        /// Every validation path writes its message here. Setting "" while a message shows also
        /// resizes, so the form shrinks back.
        /// </summary>
        private string ErrorText
        {
            get => errorText;
            set
            {
                // Null and unchanged texts are ignored. Any change resizes the form to make room
                // for a non-empty message.
                if (value != null && value != errorText)
                {
                    errorText = value;
                    ResetSize();
                    Invalidate();
                }
            }
        }

        /// <summary>
        ///超价数量
        /// </summary>
        private int OverCount
        {
            get => overCount;
            set
            {
                if (value != overCount)
                {
                    overCount = value;
                    txtOverPrice.Text = OverCount.ToString();
                }
            }
        }

        /// <summary>
        /// Symbol of the last successful futures search, compared to decide whether the stop area
        /// resets.
        /// </summary>
        private string PreSymbol;

        DrwLabel lbError;
        private string errorText;

        /// <summary>
        /// Top offset of the first row in the confirm dialog.
        /// </summary>
        private int posTop = 24;

        private Brush fontBrush = BrushCommon.LabelBrush3;
    }
}
