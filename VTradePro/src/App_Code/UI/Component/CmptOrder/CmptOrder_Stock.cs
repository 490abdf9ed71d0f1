/*
 * Builds and paints an order-entry panel for Hong Kong stocks. It has a symbol search box, three
 * order-type radios, four direction radios, price and volume boxes with step buttons, and a submit
 * button. Choosing a symbol fetches basic data (lot size, price step) and a starting price from
 * the market service. Clicking an order type toggles the price box and the form height that makes
 * room for the auction notes. Submitting validates the inputs, optionally asks for confirmation,
 * then sends the order through the trade service when the login has stock permission. Symbols with
 * a type code of 11000 or more, whether from a search or from app-wide events, are handed to
 * another form through the injected switch function.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using GALMEZA.Common;
using GALMEZA.Common.Extends;
using GALMEZA.Service.Market;
using GALMEZA.Service.Market.StockMarket;
using GALMEZA.Service.Model;
using GALMEZA.Service.Storage;
using GALMEZA.Service.Storage.Model;
using GALMEZA.Service.VTrade;
using GALMEZA.StockLibrary;
using GALMEZA.UI.Core.Controls;
using GALMEZA.UI.Core.Controls.Extend;
using GALMEZA.UI.Core.Forms;
using Style = GALMEZA.UI.Core.Style;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;


using OrderType = GALMEZA.Service.Model.OrderType;

using VTradePro.Global;
using GALMEZA.Service;
using VTradePro.UI.Component;
using AModule = GALMEZA.UI.Core.AModule;
using VTradePro.FrmCommon;
using VTradePro.FrmAbstract;
using GALMEZA.Common.Logs;
using global::UI.Style.Common;

namespace VTradePro.App_Code.UI.Component.CmptOrder
{
    /// <summary>
    /// Child controls keep no layout of their own: Draw places every one at fixed coordinates on
    /// each paint, so any position set elsewhere is overwritten.
    /// </summary>
    public class CmptOrder_Stock : AModule
    {
        #region 字段

        private CmptSearchTextBox txtSymbol;
        private CmptAddTextbox txtVolume;
        private CmptAddTextbox txtPrice;

        private DrwRadio cbxBuy;
        private DrwRadio cbxSell;
        private DrwRadio cbxBuyPut;
        private DrwRadio cbxSellPut;
        private DrwButton btnCommit;
        /// <summary>
        /// Shares per lot, taken from the symbol's basic data. It stays 0 until that data arrives,
        /// so until then the volume step buttons leave the value as it is.
        /// </summary>
        private int lotSize;

        private CmptMenu cmptCombobox;

        /// <summary>
        /// Current price step used by the price buttons. It is set from basic data when a symbol
        /// loads and replaced by the matching price-unit tier on each button click.
        /// </summary>
        private decimal spreadLevel = 0.0M;

        /// <summary>
        /// Order-type radios. Several places call Single(m =&gt; m.Checked), which throws unless
        /// exactly one is checked, so btnOrderTypes_Click clears all of them before checking the
        /// clicked one.
        /// </summary>
        private DrwRadio[] btnOrderTypes;

        private IMarketMsg market;
        private ITradeMsg tradeMsg;
        /// <summary>
        /// Set while handing over to another form, so the Enter key handler does not submit.
        /// OnSearch and the position handler clear it.
        /// </summary>
        private bool isFormSwitch;
        /// <summary>
        /// Set by the Lv2 selection event before it searches, so the next trade-tick callback keeps
        /// the Lv2 price. That callback clears it either way.
        /// </summary>
        private bool isSelectLv2;
        /// <summary>
        /// Scratch value shared by the price step buttons and UpDataUnitPrice, which rounds it in
        /// place.
        /// </summary>
        private decimal curPrice;
        private bool isFromAppEvent;
        private Color rightBorderColor = ColorCommon.CrComboBorder2;

        /// <summary>
        /// These hide the base members; Draw and the confirmation drawer paint text with these
        /// values, which Init sets.
        /// </summary>
        public new Font Font { get; set; }
        public new Color ForeColor { get; set; }

        #endregion
        bool _IsExtendHeight = false;
        /// <summary>
        /// Switches the host client size between the normal and the extended trade-form height. The
        /// two auction order types choose the extended height, because Draw paints their notes
        /// below the submit button. Setting the same value again does nothing.
        /// </summary>
        bool IsExtendHeight
        {
            get
            {
                return this._IsExtendHeight;
            }
            set
            {
                if (this._IsExtendHeight == value)
                    return;
                this._IsExtendHeight = value;
                if (value)
                    this.Control.ClientSize = new Size(FrmTrade.DefaultWidth, FrmTrade.ExentedHeight);
                else
                    this.Control.ClientSize = new Size(FrmTrade.DefaultWidth, FrmTrade.DefaultHeight);
            }
        }

        private ISymbolDataService symbolDataService;

        /// <summary>
        /// Its HKStockPermission flag decides both whether tradeMsg is assigned and whether an
        /// order is sent, so tradeMsg is only used under that flag.
        /// </summary>
        private VTradeLogin vTradeLogin = VTradeLogin.GetInstance();
        readonly IClock clock;


        private CodeType codeType { get; set; }
        /// <summary>
        /// Given a symbol, returns the form that handles non-stock symbols; callers cast the result
        /// to FrmTradeFutures when they forward an event to it.
        /// </summary>
        private Func<string, Task<SwitchableFrom>> switchAction;

        /// <summary>
        /// 构造
        /// </summary>
        public CmptOrder_Stock(Control control, ISymbolDataService symbolDataService, IClock clock, Func<string, Task<SwitchableFrom>> switchAction) : base(control)
        {
            this.symbolDataService = symbolDataService;
            this.clock = clock;
            this.switchAction = switchAction;
            // Without stock permission tradeMsg stays null; BtnCommit_Click checks the same flag
            // before using it.
            if (vTradeLogin.HKStockPermission)
            {
                tradeMsg = HsTradeClient.Instance;
            }
            market = HsMarket.Instance;
            // Mouse entry reapplies the price-box colours and refreshes the auction price (see
            // Control_MouseEnter).
            control.MouseEnter += Control_MouseEnter;
            Init();
        }

        ///初始化界面
        private void Init()
        {
            //初始化界面
            BackColor = ColorCommon.CrFormBack;
            ForeColor = FontColorCommon.CrLableText2;
            Font = FontCommon.TextFont;

            // Limited starts checked, so exactly one order type is selected from the start.
            btnOrderTypes = new[]
            {
                CreateRadio(OrderType.Limited, true),
                CreateRadio(OrderType.Bidding, false),
                CreateRadio(OrderType.BiddingAndLimited, false)
            };
            foreach (var btn in btnOrderTypes)
                btn.Click += btnOrderTypes_Click;

            //改为多开和多平 空开和空平的形式
            cbxBuy = CreateRadio("多开", true);
            cbxBuy.Click += CbxBuy_Click;
            cbxSell = CreateRadio("多平", false);
            cbxSell.Click += CbxSell_Click;

            cbxBuyPut = CreateRadio("空开", false);
            cbxBuyPut.Click += CbxBuyPut_Click;
            cbxSellPut = CreateRadio("空平", false);
            cbxSellPut.Click += CbxSellPut_Click;

            // The search box is fed all known symbols, and its Search event drives symbol loading
            // in txtSymbol_SearchAsync.
            txtSymbol = new CmptSearchTextBox(Control)
            {
                TabIndex = 0,
                DataSource = this.symbolDataService.SymbolInfos
            };
            txtSymbol.Search += txtSymbol_SearchAsync;
            this.InitTextBox(txtSymbol);
            txtSymbol.PaddingEx = new Padding(5, 4, 5, 1);
            //输入框
            txtPrice = new VTradePro.UI.Component.CmptAddTextbox
            {
                BorderPositon = GALMEZA.UI.Core.Controls.DefTextBox.BorderPos.Bottom | GALMEZA.UI.Core.Controls.DefTextBox.BorderPos.Left | GALMEZA.UI.Core.Controls.DefTextBox.BorderPos.Right,
                PaddingEx = new Padding(28, 5, 28, 0),
                ImgBgColor = ColorCommon.CrPanelBack,
                TabIndex = 1,
                TextAlign = HorizontalAlignment.Center
            };
            // Parses the box (unparsable text gives 0) and finds the tier with LowPrice <= price <
            // HightPrice for the current code type. It rounds up to that tier's step and adds one
            // step. Example with step 0.01: 1.234 rounds to 1.24 and becomes 1.25. With no
            // matching tier, the previous spreadLevel is added without rounding; a result of 0 or
            // less is not written.
            txtPrice.AddMouseClick += (s,e) =>
            {
                decimal.TryParse(txtPrice.Text, out curPrice);
                var model = symbolDataService.PriceUnitInfos.Where(a => a.HightPrice > curPrice && a.LowPrice <= curPrice && a.codeType == codeType).FirstOrDefault();
                UpDataUnitPrice(model);
                curPrice += spreadLevel;
                if (curPrice > 0)
                {
                    txtPrice.Text = curPrice.ToString();
                }
            };
            //扣减
            txtPrice.SubMouseClick += (s, e) =>
            {
                // Decreasing uses the tier with LowPrice < price <= HightPrice, so at a tier
                // boundary the lower tier's step applies, while increasing from the same price
                // uses the upper tier. Example with step 0.01: 1.234 rounds up to 1.24, then
                // becomes 1.23.
                decimal.TryParse(txtPrice.Text, out curPrice);
                var model = symbolDataService.PriceUnitInfos.Where(a => a.HightPrice >= curPrice && a.LowPrice < curPrice && a.codeType == codeType).FirstOrDefault();
                UpDataUnitPrice(model);
                curPrice -= spreadLevel;
                if (curPrice > 0)
                {
                    txtPrice.Text = curPrice.ToString();
                }
            };

            this.InitTextBox(txtPrice);

            //输入框
            txtVolume = new VTradePro.UI.Component.CmptAddTextbox
            {
                TabIndex = 2,
                TextAlign = HorizontalAlignment.Center,
                PaddingEx = new Padding(28, 5, 28,0),
                ImgBgColor = ColorCommon.CrPanelBack
            };
            // Adds one lot to the parsed volume. Empty or unparsable text counts as 0, so the
            // first click gives one lot once lotSize is known.
            txtVolume.AddMouseClick += (s, e) =>
            {
                int.TryParse(txtVolume.Text, out var vol);
                vol += lotSize;
                if (vol > 0)
                {
                    txtVolume.Text = vol.ToString();
                }
            };
            //扣减
            txtVolume.SubMouseClick += (s, e) =>
            {
                // Removes one lot but never writes 0 or less: with a 500-share lot, 500 stays 500.
                int.TryParse(txtVolume.Text, out var vol);
                vol -= lotSize;
                if (vol > 0)
                {
                    txtVolume.Text = vol.ToString();
                }
            };
            this.InitTextBox(txtVolume);

            // Disabled until the search finds a stock symbol.
            btnCommit = new DrwButton(Control)
            {
                Text = "下单",
                IsEnabled = false
            };

            btnCommit.Click += BtnCommit_Click;
            Control.Controls.Add(txtSymbol);
            Control.Controls.Add(txtVolume);
            Control.Controls.Add(txtPrice);

            cmptCombobox = new CmptMenu()
            {
                Visible = false
            };
            Control.Controls.Add(cmptCombobox);
            cmptCombobox.BringToFront();

            // Enter anywhere on the form submits the order, except while the symbol box has focus
            // or a form switch is under way.
            Control.FindForm().KeyPress += (s, e) =>
            {
                //检测按键事件。
                if (e.KeyChar == '\r'
                    && !txtSymbol.Focused
                    && !isFormSwitch)//按了回车键。
                {
                    btnCommit.OnClick(new EventArgs());
                    e.Handled = true;
                }
            };

            AppEvent.StockChange += AppEvent_StockChange;
            AppEvent.Lv2StockSelected += AppEvent_Lv2StockSelected;//lv2更新
            AppEvent.PositionSelected += AppEvent_PositionSelected;//持仓更新
            // Detaches the app-wide handlers when the host control is disposed, so later events do
            // not reach a disposed panel.
            Control.Disposed += (s, e) =>
            {
                AppEvent.StockChange -= AppEvent_StockChange;
                AppEvent.Lv2StockSelected -= AppEvent_Lv2StockSelected;
                AppEvent.PositionSelected -= AppEvent_PositionSelected;
            };
        }

        /// <summary>
        /// 统研表格输入框样式
        /// </summary>
        /// <param name="txt"></param>
        private void InitTextBox(DefTextBox txt)
        {
            txt.Visible = true;
            txt.BorderPositon = DefTextBox.BorderPos.Bottom | DefTextBox.BorderPos.Left | DefTextBox.BorderPos.Right;
            // Placeholder location; Draw positions each box on paint.
            txt.Location = new Point(100, 100);
            txt.BackColor = ColorCommon.CrPanelBack;
            txt.BorderColor = rightBorderColor;
        }

        /// <summary>
        /// Takes the tier's step and rounds curPrice up to a multiple of it, e.g. 2.003 with step
        /// 0.005 becomes 2.005. A null tier leaves both spreadLevel and curPrice unchanged.
        /// </summary>
        private void UpDataUnitPrice(PriceUnitInfo priceUnitInfo)
        {
            if (priceUnitInfo != null)
            {
                spreadLevel = priceUnitInfo.UnitPrice;
                curPrice = Math.Ceiling(curPrice / spreadLevel) * spreadLevel;
            }
        }

        /// <summary>
        /// 获取股票信息-第二个接口
        /// </summary>
        /// <param name="arg1"></param>
        /// <param name="arg2"></param>
        private void GetStockBasic(object arg1, object arg2)
        {

            // Runs as the basic-data callback, or directly when the cache already holds the
            // symbol. Both arguments are ignored; the data is read from the cache by the box's
            // current text. Unlike GetStockBasicF it sets no limit price, because the trade-tick
            // request in txtSymbol_SearchAsync supplies it.
            if (market.basicDataCachDic.TryGetValue(txtSymbol.Text, out var stockInfo)
                && stockInfo != null)
            {
                lotSize = stockInfo.LotSize;
                spreadLevel = stockInfo.SpreadLevel;
                // Volume resets to one lot whenever a symbol loads.
                txtVolume.Text(stockInfo.LotSize.ToString());
                var orderType = (OrderType)btnOrderTypes.Single(m=>m.Checked).Value;
                if (orderType == OrderType.Bidding)
                {
                    GetBiddingPrice(txtSymbol.Text);
                }
            }
        }
        #region 名称

        /// <summary>
        /// Handles only the checked order type. Bidding greys the price box and refetches the
        /// auction ask price when a symbol is present; BiddingAndLimited restores the panel colour.
        /// </summary>
        private void Control_MouseEnter(object sender, EventArgs e)
        {
            foreach (var rdo in btnOrderTypes)
            {
                if (rdo.Checked)
                {
                    var orderType = (OrderType)rdo.Value;
                    if (orderType == OrderType.Bidding)
                    {
                        txtPrice.DisabledColor = txtPrice.ImgBgColor = ColorCommon.CrComboBorder2;
                        //设置txtprice的背景色
                        txtPrice.BackColor = ColorCommon.CrComboBorder2;
                        if (!string.IsNullOrWhiteSpace(txtSymbol.Text))
                            this.GetBiddingPrice(txtSymbol.Text);
                    }
                    else if (orderType == OrderType.BiddingAndLimited || orderType == OrderType.CancelOrder)
                    {
                        //价格输入框
                        txtPrice.DisabledColor = txtPrice.ImgBgColor = ColorCommon.CrPanelBack;
                        txtPrice.BackColor = ColorCommon.CrPanelBack;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// 根据时间段禁用竞价的买入卖出
        /// </summary>
        private void _DisableRedioInBidding()
        {
            // Early trading leaves only long-open enabled and checked; any other time, only
            // long-close. The short radios are left as they are.
            if (clock.IsEarlyTrading())
            {
                cbxBuy.Enabled = cbxBuy.Checked = true;
                cbxBuy.ForeColor = FontColorCommon.CrLableText3;
                cbxSell.Enabled = cbxSell.Checked = false;
                cbxSell.ForeColor = FontColorCommon.CrLableText2;
            }
            else
            {
                cbxSell.Enabled = cbxSell.Checked = true;
                cbxSell.ForeColor = FontColorCommon.CrLableText3;
                cbxBuy.Enabled = cbxBuy.Checked = false;
                cbxBuy.ForeColor = FontColorCommon.CrLableText2;
            }
        }

        private void btnOrderTypes_Click(object sender, EventArgs e)
        {
            // Clears every order-type radio first, so exactly one ends up checked, as the Single
            // calls elsewhere require.
            foreach (var btn in btnOrderTypes) { btn.Checked = false; btn.ForeColor = FontColorCommon.CrLableText2; }
            var btn1 = sender as DrwRadio;
            btn1.Checked = true;
            btn1.ForeColor = FontColorCommon.CrLableText3;

            var type = (OrderType)btn1.Value;
            switch (type)
            {
                // Bidding disables the price box, forces long-open if a short side was chosen, and
                // disables both short radios. Limited and BiddingAndLimited enable the short
                // radios again.
                case OrderType.Bidding://竞价
                    //价格输入框
                    txtPrice.Enabled = false;
                    txtPrice.DisabledColor = txtPrice.ImgBgColor = ColorCommon.CrComboBorder2;
                    txtPrice.BackColor = ColorCommon.CrComboBorder2;
                    //竞价只支持多开和多平
                    if (cbxBuyPut.Checked || cbxSellPut.Checked)
                    {
                        cbxBuyPut.Checked = false;
                        cbxSellPut.Checked = false;
                        cbxBuy.Checked = true;
                    }
                    cbxBuyPut.Enabled = false;
                    cbxSellPut.Enabled = false;
                    if (!string.IsNullOrWhiteSpace(txtSymbol.Text))
                        this.GetBiddingPrice(txtSymbol.Text);
                    // The extended height leaves room for the auction notes that Draw paints under
                    // the submit button.
                    IsExtendHeight = true;
                    break;
                case OrderType.BiddingAndLimited://竞价限价
                    //价格输入框
                    txtPrice.DisabledColor = txtPrice.ImgBgColor = ColorCommon.CrPanelBack;
                    txtPrice.BackColor = ColorCommon.CrPanelBack;
                    txtPrice.Enabled = true;
                    IsExtendHeight = true;
                    cbxBuyPut.Enabled = true;
                    cbxSellPut.Enabled = true;
                    break;
                case OrderType.Limited://限价
                    //价格输入框
                    txtPrice.DisabledColor = txtPrice.ImgBgColor = ColorCommon.CrPanelBack;
                    txtPrice.BackColor = ColorCommon.CrPanelBack;
                    // Only Limited re-enables the two long radios here; a failed search does the
                    // same.
                    txtPrice.Enabled = true;
                    cbxBuy.Enabled = cbxSell.Enabled = true;
                    this.IsExtendHeight = false;
                    cbxBuyPut.Enabled = true;
                    cbxSellPut.Enabled = true;
                    break;
            }
        }
        private void GetBiddingPrice(string symbol)
        {
            // Callback for the Lv2 request. A false result repeats the same request, and a true
            // result does nothing. A list of Lv2 levels writes the first entry's ask price into
            // the price box through Invoke, so the write runs on the box's UI thread.
            void OnBiddingPrice(object obj, object boj2)
            {
                if (obj is bool t)
                {
                    if (!t)
                        market.GetMsg(OnBiddingPrice, MarketType.HK, symbol, MsgType.L2);
                }
                else if (obj is List<L2> l2)
                    txtPrice.Invoke(new EventHandler((sender, e) =>
                    {
                        txtPrice.Text = l2[0].AskPrice.ToString();
                    }));
            }
            market.GetMsg(OnBiddingPrice, MarketType.HK, symbol, MsgType.L2);
        }

        private void CbxBuy_Click(object sender, EventArgs e)
        {
            UpdateOrderSideCbx(cbxBuy, cbxSell, cbxBuyPut, cbxSellPut);
        }

        private void CbxSell_Click(object sender, EventArgs e)
        {
            UpdateOrderSideCbx(cbxSell, cbxBuy, cbxBuyPut, cbxSellPut);
        }

        private void CbxBuyPut_Click(object sender, EventArgs e)
        {
            UpdateOrderSideCbx(cbxBuyPut, cbxBuy, cbxSell, cbxSellPut);
        }

        private void CbxSellPut_Click(object sender, EventArgs e)
        {
            UpdateOrderSideCbx(cbxSellPut, cbxBuy, cbxSell, cbxBuyPut);
        }

        /// <summary>
        /// Checks and highlights the first radio and clears the other three, which gives the four
        /// direction radios single-choice behaviour.
        /// </summary>
        private void UpdateOrderSideCbx(DrwRadio cbxSelect, DrwRadio cbxNoSelect1, DrwRadio cbxNoSelect2, DrwRadio cbxNoSelect3)
        {
            cbxSelect.Checked = true;
            cbxSelect.ForeColor = FontColorCommon.CrLableText3;
            cbxNoSelect1.Checked = false;
            cbxNoSelect1.ForeColor = FontColorCommon.CrLableText2;
            cbxNoSelect2.Checked = false;
            cbxNoSelect2.ForeColor = FontColorCommon.CrLableText2;
            cbxNoSelect3.Checked = false;
            cbxNoSelect3.ForeColor = FontColorCommon.CrLableText2;
        }


        private void BtnCommit_Click(object sender, EventArgs e)
        {
            try
            {
                // An empty field stops submission by focusing the first empty one, in the order
                // symbol, price, volume. Parse errors in the later steps fall to the catch and are
                // only logged.
                if (string.IsNullOrEmpty(txtSymbol.Text))
                    txtSymbol.Focus();
                else if (string.IsNullOrEmpty(txtPrice.Text))
                    txtPrice.Focus();
                else if (string.IsNullOrEmpty(txtVolume.Text))
                    txtVolume.Focus();
                else
                {
                    var symbol = txtSymbol.Text;
                    var price = decimal.Parse(txtPrice.Text);
                    var vol = int.Parse(txtVolume.Text);
                    // The side defaults to buy and becomes sell when long-close is checked; either
                    // short radio overrides both. The side's integer value, as a string, is what
                    // the trade service and the error reports receive.
                    var sm = EntrustSide.buy;
                    if (cbxSell.Checked)
                        sm = EntrustSide.sell;

                    if (cbxBuyPut.Checked)
                        sm = EntrustSide.putBuy;
                    else if (cbxSellPut.Checked)
                        sm = EntrustSide.putSell;

                    var PloticeType = ((int)sm).ToString();

                    var isBidding = btnOrderTypes.Single(m => (OrderType)m.Value == OrderType.Bidding).Checked;

                    // The dialog is shown only when the ShowTradeMsg setting is on; otherwise the
                    // order counts as confirmed. In the dialog, only a Yes result confirms.
                    bool showTradeMsg(Action<Graphics, Rectangle> target) => CfgWholeSet.Current.Trade.ShowTradeMsg ? showTrueFalse(Control.FindForm(), target) : trueFunc();
                    bool trueFunc() => true ;
                    bool showTrueFalse(Form form, Action<Graphics, Rectangle> drawer) => DialogResult.Yes == FrmMsg.ShowDialog(drawer, new Size(260, 153),"下单确认","");

                    if (showTradeMsg((g,rect) =>
                    {
                        var left = rect.Left + 16;
                        var rowTop = 60;
                        var theLbBrush = BrushCommon.LabelBrush2;
                        var theValueBrush = BrushCommon.LabelValueBrush;
                        g.DrawString($"合约 ", Font,theLbBrush, left, rowTop, StringFormats.MiddleLeft);
                        g.DrawString($"{symbol}", Font,theValueBrush, left + 38, rowTop-1, StringFormats.MiddleLeft);

                        g.DrawString($"方向 ", Font,theLbBrush, left+144, rowTop,StringFormats.MiddleLeft);
                        // Red when long-open is checked, green for every other side.
                        g.DrawString($"{sm.GetDescription()}", Font,cbxBuy.Checked?Brushes.Red:Brushes.Green, left + 182, rowTop, StringFormats.MiddleLeft);

                        g.DrawString("类型 ", Font,theLbBrush, left, rowTop + 30, StringFormats.MiddleLeft);
                        g.DrawString($"{btnOrderTypes.Single(m => m.Checked).Text}", Font,theValueBrush, left + 38, rowTop + 29, StringFormats.MiddleLeft);

                        // Auction orders show no price row.
                        if (!isBidding)
                        {
                            g.DrawString($"报价 ", Font, theLbBrush, left + 144, rowTop + 30, StringFormats.MiddleLeft);
                            g.DrawString($"{price:0.###}", Font, theValueBrush, left + 182, rowTop + 29, StringFormats.MiddleLeft);
                        }

                        //合计
                        g.DrawString($"股数 ", Font, theLbBrush, left, rowTop + 60, StringFormats.MiddleLeft);
                        g.DrawString($"{vol}", Font, theValueBrush, left + 38, rowTop + 59, StringFormats.MiddleLeft);
                        g.DrawString($"预计总资金 ", Font, theLbBrush, left, rowTop + 90, StringFormats.MiddleLeft);

                        // Auction orders add 30 percent to the estimate: 1000 shares at 10 show
                        // 13000 instead of 10000.
                        decimal totalPrice = isBidding ? vol * price * 1.3M : vol * price;

                        g.DrawString($"{totalPrice:0.###}", Font, theValueBrush, left + 80 , rowTop + 90, StringFormats.MiddleLeft);
                    }))
                    {
                        var orderType = (OrderType)btnOrderTypes.Single(m => m.Checked).Value;
                        if (vol.ToString().Contains("E"))
                            vol = int.Parse(vol.ToString(), System.Globalization.NumberStyles.Integer);
                        // Without stock permission, no order is sent and a permission error is
                        // shown. With permission, a stop-order state on the trade service rejects
                        // every type except CancelOrder.
                        if (vTradeLogin.HKStockPermission)
                        {
                            //在不是全部止损的情况下  只能撤单
                            if (!orderType.Equals(OrderType.CancelOrder) && ((ITradeServiceState)tradeMsg).isStopOrder)
                            {
                                TradeErrorSerice.AddStopOrderErrorMsg(TradeType.Stock, symbol, PloticeType);
                                return;
                            }
                            // Arguments go in a fixed order: symbol, price, volume, side code,
                            // order type. OrderResoult receives the reply.
                            tradeMsg.GetMsg(OrderResoult, MarketType.HK, MsgType.Order, false, new object[] {
                                symbol,
                                price,
                                vol,
                                PloticeType,//买入卖出标记
                            orderType});
                        }
                        else
                        {
                            TradeErrorSerice.ShowPermissionError(TradeType.Stock, symbol, PloticeType);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.Singleton.Error("下单异常！", ex);
            }
        }
        #endregion

        #region 自定义方法
        private void OrderResoult(object obj, object obj2)
        {
            var isTrue = (bool)obj2;
        }
        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="symbol"></param>
        public void OnSearch(string symbol)
        {
            // Clears isFormSwitch so Enter submits again, then hands the symbol to the search box.
            this.isFormSwitch = false;
            txtSymbol.OnSearch(symbol);
        }

        public bool OnMouseDown(MouseEventArgs e)
        {
            // Returns false when the point lies in the client rectangle of the long-open,
            // long-close or submit control, and true otherwise. The short radios and order types
            // are not tested.
            bool result = true;
            if (cbxBuy.ClientRectangle.Contains(e.Location)
                || cbxSell.ClientRectangle.Contains(e.Location)
                || btnCommit.ClientRectangle.Contains(e.Location))
            {
                result = false;
            }
            return result;
        }
        #endregion

        private async void txtSymbol_SearchAsync(object sender, SearchEventArgs args)
        {
            if (args.IsFind)
            {
                // Type codes below 11000 are handled here as stocks; higher codes go to another
                // form through switchAction.
                if (args.Detail.SymbolType.Code < 11000)
                {
                    btnCommit.IsEnabled = true;
                    // codeType selects the price-unit tiers used by the price step buttons.
                    this.codeType = (CodeType)args.Detail.SymbolType.Code;
                    // Appends .HK unless it is already present: 1234 becomes 1234.HK. The suffixed
                    // text is the key for the cache and for requests.
                    txtSymbol.Text = string.Format("{0}{1}", args.Symbol, args.Symbol.EndsWith(".HK") ? "" : ".HK");
                    if (!market.basicDataCachDic.ContainsKey(txtSymbol.Text))
                    {
                        market.GetMsg(GetStockBasic, MarketType.HK, txtSymbol.Text, MsgType.BasicData);//获取行情
                    }
                    else
                    {
                        GetStockBasic(null, null);
                    }
                    // Trade-tick request. It fills the price with the last tick's price, or with
                    // the previous close when there are no ticks, unless an Lv2 selection has just
                    // set the price.
                    market.GetMsg((hqTradeData, stockBasic) =>
                    {
                        var data = hqTradeData as HqTradeData;
                        var lst = data.tos;
                        if (!isSelectLv2)
                        {
                            if (lst.Count > 0)
                                txtPrice.Text(lst[lst.Count - 1].Price.ToString());
                            else
                                txtPrice.Text(data.PreClosePrice.ToString());
                        }
                        isSelectLv2 = false;
                    }, MarketType.HK, txtSymbol.Text, MsgType.TOS);
                }
                else
                {

                    // Resizes to the futures form size and blocks Enter submission. It then awaits
                    // the other form before disposing this panel's control and closing its form;
                    // frm is taken before the disposal.
                    this.Control.ClientSize = new Size(FrmTradeFutures.DefaultWidth, FrmTradeFutures.DefaultHeight);
                    this.isFormSwitch = true;
                    DefForm frm = (Control as DefForm);
                    var form = (await this.switchAction(args.Symbol));
                    this.Control.Dispose();
                    frm.Close();
                }
            }
            else
            {
                // Not found: submit is disabled, and the price box and long radios are enabled
                // again.
                btnCommit.IsEnabled = false;
                txtPrice.Enabled = true;
                cbxBuy.Enabled = cbxSell.Enabled = true;
            }
            // Repaints the submit button so its enabled state shows.
            btnCommit.Invalidate();
        }

        /// <summary>
        /// Order-type radio: Value carries the OrderType that handlers cast back, and the checked
        /// one gets the highlight colour.
        /// </summary>
        private DrwRadio CreateRadio(OrderType type, bool selected)
        {
            return new DrwRadio(Control)
            {
                Value = type,
                BoxColor = ColorCommon.CrComboBorder1,
                CheckedColor = ColorCommon.CrComboBorder1,
                Text = type.GetDescription(),
                Checked = selected,
                ForeColor = selected ? FontColorCommon.CrLableText3 : FontColorCommon.CrLableText2
            };
        }

        /// <summary>
        /// Direction radio with text only. Its Value stays unset, so the direction is read from the
        /// Checked flags.
        /// </summary>
        private DrwRadio CreateRadio(string text, bool selected)
        {
            return new DrwRadio(Control)
            {
                BoxColor = ColorCommon.CrComboBorder1,
                CheckedColor = ColorCommon.CrComboBorder1,
                Text = text,
                Checked = selected,
                ForeColor = selected ? FontColorCommon.CrLableText3 : FontColorCommon.CrLableText2
            };
        }

        public async void AppEvent_Lv2StockSelected(object sender, StockTradeEventArgs e)
        {
            // Ignored while the form is hidden or the symbol is unknown. isSelectLv2 is set before
            // the search, so the trade-tick callback keeps the Lv2 price written afterwards.
            if (Control?.FindForm()?.Visible != true )
                return;
            if (this.symbolDataService.SymbolInfos.FirstOrDefault(m => m.Symbol == e.Symbol) == null )
                return;
            isSelectLv2 = true;
            txtSymbol.OnSearch(e.Symbol);
            txtPrice.Text = e.Price.ToString();
        }

        public async void AppEvent_PositionSelected(object sender, PositionEventArgs e)
        {
            if (Control?.FindForm()?.Visible != true )
                return;
            // A stock position loads the symbol, its volume and the long-close side. Any other
            // position opens the other form, forwards the event to it if it is a futures trade
            // form, and closes this form.
            SymbolInfo symbolInfo =symbolDataService.SymbolInfos.FirstOrDefault(m => m.Symbol == e.Symbol);
            if ( symbolInfo== null )
                return ;

            if (symbolInfo.SymbolType.Code < 11000)
            {
                txtSymbol.OnSearch(e.Symbol);
                txtVolume.Text = e.Volume.ToString();
                this.CbxSell_Click(null, null);
            }
            else
            {
                this.isFormSwitch = true;
                DefForm frm = (Control as DefForm);
                var form = (await switchAction(e.Symbol)) as FrmTradeFutures;
                if (form != null)
                    form.AppEvent_PositionSelected(sender, e);
                this.isFormSwitch = false ;
                frm.Close();
            }
        }

        public async void AppEvent_StockChange(object sender, StringEventArgs e)
        {
            // Looks the symbol up in the search box's source; unknown symbols are ignored.
            SymbolInfo symbolInfo = txtSymbol.DataSource.FirstOrDefault(m => m.Symbol == e.String);
            if (symbolInfo == null)
            {
                return;
            }

            if (symbolInfo.SymbolType.Code < 11000)
            {
                var code = e.String;
                // Sets the box text directly and reloads basic data through GetStockBasicF only
                // when the symbol differs from the previous text.
                var isChange = this.txtSymbol.Text != code;

                this.txtSymbol.Text = code;

                if (isChange)//由外部状态引起的状态变更
                {
                    if (!market.basicDataCachDic.ContainsKey(txtSymbol.Text))
                    {
                        market.GetMsg(GetStockBasicF, MarketType.HK, txtSymbol.Text, MsgType.BasicData);
                    }
                    else
                    {
                        GetStockBasicF(null, null);
                    }
                }
            }
            else
            {
                // Other types forward the event to the futures form and hide this one rather than
                // close it; isFormSwitch stays set.
                this.isFormSwitch = true;
                DefForm frm = (Control as DefForm);
                ((FrmTradeFutures)await this.switchAction(e.String)).AppEvent_StockChange(sender, e);
                frm.Hide();
            }
        }

        /// <summary>
        /// 切换产品时调用，更新最小申报数量
        /// </summary>
        /// <param name="arg1"></param>
        /// <param name="arg2"></param>
        private void GetStockBasicF(object arg1, object arg2)
        {

            // Fills the volume with one lot and the price with the newest price, or with the
            // auction ask price for auction orders. lotSize and spreadLevel follow the new symbol.
            if (market.basicDataCachDic.TryGetValue(txtSymbol.Text, out var stockInfo)
                && stockInfo != null)
            {
                lotSize = stockInfo.LotSize;
                spreadLevel = stockInfo.SpreadLevel;
                txtVolume.Text(stockInfo.LotSize.ToString());
                var orderType = (OrderType)btnOrderTypes.Single(m => m.Checked).Value;
                if (orderType == OrderType.Bidding)
                {
                    this.GetBiddingPrice(txtSymbol.Text);
                }
                else
                {
                    txtPrice.Text(stockInfo.NewestPrice.ToString());
                }
            }
        }
        public override void Draw(Graphics g, Rectangle rect)
        {
            // Stores the given bounds, then paints a fixed 290 by 202 panel and places every child
            // at absolute coordinates.
            ClientRectangle = rect;
            rect = new Rectangle(2, 35, 290, 202);
            g.FillRectangle(new SolidBrush(Style.CmptBack), rect);
            int rowHeight = 111; ;
            using (SolidBrush b = new SolidBrush(Style.CmptHeaderFore))
            {
                g.DrawString("合约", Font, b, new RectangleF(10, 47, 60, 20), StringFormats.MiddleLeft);
                g.DrawString("类型", Font, b, new RectangleF(10, 79, 60, 20), StringFormats.MiddleLeft);
                g.DrawString("方向", Font, b, new RectangleF(10, 111, 60, 20), StringFormats.MiddleLeft);
                g.DrawString("价格", Font, b, new RectangleF(10, 175, 60, 20), StringFormats.MiddleLeft);
                g.DrawString("股数", Font, b, new RectangleF(10, 207, 60, 20), StringFormats.MiddleLeft);
            }
            txtSymbol.Draw(new Rectangle(68, (37 + 6), 218, 26));

            if (btnOrderTypes.Length > 0)
                btnOrderTypes[0].Draw(g, new Rectangle(68, 36 + 43, 65, 16));
            if (btnOrderTypes.Length > 1)
                btnOrderTypes[1].Draw(g, new Rectangle(136, 36 + 43, 65, 16));
            if (btnOrderTypes.Length > 2)
                btnOrderTypes[2].Draw(g, new Rectangle(204, 36 + 43, 85, 16));

            // Rows run as follows: long radios at y 111, short radios at 143, price box at 171,
            // volume at 203, submit button at 245.
            cbxBuy.Draw(g, new Rectangle(68, rowHeight, 65, 16));
            cbxSell.Draw(g, new Rectangle(136, rowHeight, 65, 16));

            rowHeight = 111;
            rowHeight = rowHeight + 32;
            cbxBuyPut.Draw(g, new Rectangle(68, rowHeight, 65, 16));
            cbxSellPut.Draw(g, new Rectangle(136, rowHeight, 65, 16));

            //price
            rowHeight = rowHeight + 28;
            txtPrice.Draw(new Rectangle(68, rowHeight, 218, 26));

            //vol
            rowHeight = rowHeight + 32;
            txtVolume.Draw(new Rectangle(68, rowHeight, 218, 26));

            //btncomit
            rowHeight = rowHeight + 42;
            btnCommit.Draw(g, new Rectangle(8, rowHeight, 278, 26));
            var type = (OrderType)btnOrderTypes.Single(m => m.Checked).Value;
            if (type != OrderType.CancelOrder)
            {
                var textTop = rowHeight + 34;
                using (var textBrush = new SolidBrush(FontColorCommon.CrLableText1))
                {
                    switch (type)
                    {
                        case OrderType.Bidding:
                            g.DrawString($"早盘竞价交易需在交易日9:00至9:20下单，9:15后将", Font, textBrush, 8, textTop);
                            g.DrawString($"不得撤销；收市竞价交易需在16:01至16:10下单，", Font, textBrush, 8, textTop + 20);
                            g.DrawString($"16:06后将不得撤销。", Font, textBrush, 8, textTop + 40);
                            break;
                        case OrderType.BiddingAndLimited:
                            g.DrawString($"早盘竞价限价交易可在交易日9:00至9:15下单，9:15", Font, textBrush, 8, textTop);
                            g.DrawString($"后将不得撤销。收市竞价限价交易需在16:01至16:10", Font, textBrush, 8, textTop + 20);
                            g.DrawString($"下单，16:06后将不得撤销。", Font, textBrush, 8, textTop + 40);
                            break;
                    }
                }
            }
        }
    }
}
