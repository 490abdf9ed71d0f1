/*
 * Builds a two-tab order panel that the host control draws: a standard tab that sends immediate HK
 * stock orders through the trade client, and a conditional tab that saves take-profit, stop-loss
 * or condition orders to SQLite storage and passes them to CodTrade. Real text-box controls are
 * added to the host once in Init and then placed or hidden on every Draw call, while radios,
 * buttons and the group box are painted directly with GDI+. Symbols arrive from the search box,
 * from the StockChange and Lv2StockSelected app events, or through OnSearch. Each path loads basic
 * data such as lot size and spread from the market service, and loads the L2 ask price in bidding
 * mode. Symbols whose type code is not below 11000 go to switchAction and this form is hidden.
 * Position updates from CurrentInfo prefill the share counts that the conditional tab checks
 * against.
 */
using GALMEZA.Common;
using GALMEZA.Common.Extends;
using GALMEZA.Service.Market;
using GALMEZA.Service.Market.StockMarket;
using GALMEZA.Service.Model;
using GALMEZA.Service.VTrade;
using GALMEZA.StockLibrary;
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Controls;
using GALMEZA.UI.Core.Controls.Extend;
using GALMEZA.UI.Core.Forms;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using UI.Style.Common;
using VTradePro.App_Code.UI.Component;
using VTradePro.FrmAbstract;
using VTradePro.FrmCommon;
using VTradePro.Global;
using GALMEZA.Common.Logs;
using GALMEZA.Service.Storage;
using GALMEZA.Service.Market.Abstract;
using GALMEZA.Service.DataExport;

namespace VTradePro.UI.Component
{
    /// <summary>
    /// Module painted inside the host control passed to the base. It owns every child widget and
    /// registers the text boxes on that control in Init. The host must already sit on a form when
    /// this is constructed, because Init subscribes to Control.FindForm().KeyPress.
    /// </summary>
    internal class CmptOrder : AModule
    {
        private DrwTabControl drwTbCtrl;

        private DrwButton btnOrder;
        private DrwButton btnCondOrder;

        private CmptSearchTextBox txtSymbol;
        private CmptAddTextbox txtVolume, txtPrice;
        private DrwRadio cbxBuy, cbxSell;
        private DrwRadio[] btnOrderTypes;
        private DrwButton btnCommit;
        /// <summary>
        /// Board lot of the current symbol, taken from basic data. The volume box's plus and minus
        /// buttons step by it. It is 0 until basic data arrives, so until then those buttons leave
        /// the volume unchanged.
        /// </summary>
        private int lotSize;

        private CmptMenu cmptCombobox;

        /// <summary>
        /// Price step for the price box's plus and minus buttons, loaded together with lotSize.
        /// </summary>
        private decimal spreadLevel;  // 价差
        private DrwGroupBox drwGroupBox;

        private DrwRadio profitDr;

        private DrwRadio lossDr;

        private DrwRadio conditionDr;

        private DefTextBox profiRatio;
        private DefTextBox profiPrice;
        private DefTextBox profiNum;

        private DefTextBox lossRatio;
        private DefTextBox lossPrice;
        private DefTextBox lossNum;

        private DrwComboBoxByTable<float> conditionNum;
        private DefTextBox conditionStockNum;

        private DrwRadio conditionBuyDr;
        private DrwRadio conditionSellDr;

        private DefTextBox conditionPrice;
        private DefTextBox conditionStockNum1;

        private DrwButton btnconditionCommit;

        /// <summary>
        /// Inline validation message for the conditional tab. Set it through ErrorText so that its
        /// area gets repainted.
        /// </summary>
        private string errorText;

        private ISymbolDataService symbolDataService;
        private readonly IClock clock;
        private Func<string, Task<SwitchableFrom>> switchAction;

        private Rectangle ErrorRectangle;

        /// <summary>
        /// The setter ignores null and unchanged values and invalidates only ErrorRectangle.
        /// DrawConditionOrder computes that rectangle when it paints a message, so clearing the
        /// message to empty repaints the old rectangle and the text disappears.
        /// </summary>
        private string ErrorText
        {
            get { return errorText; }
            set
            {
                if (value != null && value != errorText)
                {
                    errorText = value;
                    Invalidate(ErrorRectangle);
                }
            }
        }

        /// <summary>
        /// Set when a symbol is handed to another form. While it is true, the Enter-key handler
        /// from Init no longer submits orders. Only OnSearch resets it.
        /// </summary>
        private bool isFormSwitch = false;

        /// <summary>
        /// Position matching the symbol text, filled by the PostionDataChange handler. It is
        /// replaced only when an update contains a matching entry. It feeds the ratio preview and
        /// the volume check of conditional orders.
        /// </summary>
        private GALMEZA.Service.Model.Position position = null;

        public Font Font { get; set; } = FontCommon.TextFont;

        public Color ForeColor { get; set; } = Color.FromArgb(36, 56, 83);

        /// <summary>
        /// Shared login object. Its HKStockPermission flag decides whether tradeMsg is assigned and
        /// whether standard orders are sent.
        /// </summary>
        private VTradeLogin vTradeLogin = VTradeLogin.GetInstance();

        public Color BgColor { get; set; } = Color.FromArgb(241, 244, 250);

        /// <summary>
        /// 顶部距离
        /// </summary>
        private int posTop = 24;

        /// <summary>
        /// 左边距离
        /// </summary>
        private int posLeft = 10;

        /// <summary>
        /// 控件高度
        /// </summary>
        private int posCtrHeight = 23;

        /// <summary>
        /// 行高度
        /// </summary>
        private int posRowHeight = 29;

        /// <summary>
        /// 第一列宽度
        /// </summary>
        private int posFirstWidth = 50;

        /// <summary>
        /// 控件间距
        /// </summary>
        private int posMarginR = 5;

        /// <summary>
        /// 小单选按钮大小
        /// </summary>
        private int posSmallRadio = 18;

        public CmptOrder(Control control, ISymbolDataService symbolDataService, IClock clock,
            Func<string, Task<SwitchableFrom>> switchAction) : base(control)
        {
            this.symbolDataService = symbolDataService;
            this.clock = clock;
            this.switchAction = switchAction;
            // Without HK stock permission tradeMsg stays null. Standard orders then store a
            // permission error instead of calling it, while the conditional path passes tradeMsg
            // to CodTrade unchanged.
            if (vTradeLogin.HKStockPermission)
            {
                tradeMsg = HsTradeClient.Instance;
            }
            market = HsMarket.Instance;
            // Init runs after the fields are assigned, because it binds txtSymbol.DataSource to
            // symbolDataService.
            Init();
        }

        /// <summary>
        /// Creates every widget, wires its handlers and registers the text boxes on the host. Most
        /// positions are not set here, because Draw lays everything out on each paint.
        /// </summary>
        private void Init()
        {
            drwTbCtrl = new DrwTabControl(Control)
            {
                TabHeigth = 36,
                TabsBackColor = Color.FromArgb(42, 71, 109)
            };

            btnOrder = new DrwButton(Control)
            { 
                Text = "标准",
                Focused = true
            };
            InitTabBtn(btnOrder);

            // Tab buttons only trigger a repaint. Draw chooses the visible page from each button's
            // Focused state, and most handlers return early when their tab is not the focused one.
            btnOrder.Click += (o, e) => Invalidate();

            btnCondOrder = new DrwButton(Control) { Text = "条件下单" };
            InitTabBtn(btnCondOrder);

            btnCondOrder.Click += (o, e) => Invalidate();

            drwTbCtrl.AddTab(btnOrder);
            drwTbCtrl.AddTab(btnCondOrder);

            // Each order-type radio carries its OrderType in Value, and EnhanceLimited starts
            // checked. Several methods call Single(m => m.Checked), so exactly one radio must stay
            // checked; BtnOrderTypes_Click keeps that true.
            btnOrderTypes = new DrwRadio[]
            {
                CreateRadio(OrderType.EnhanceLimited, true),
                CreateRadio(OrderType.Bidding, false),
                CreateRadio(OrderType.Limited, false),
            };

            foreach (var rd in btnOrderTypes) rd.Click += BtnOrderTypes_Click;

            cbxBuy = CreateRadio("买", true);
            cbxBuy.Click += CbxBuy_Click;

            cbxSell = CreateRadio("卖", false);
            cbxSell.Click += CbxSell_Click;

            txtSymbol = new CmptSearchTextBox(Control);
            InitTextBox(txtSymbol); txtSymbol.Font = FontCommon.DefTextBoxFont;

            txtSymbol.TabIndex = 0;

            txtSymbol.DataSource = symbolDataService.SymbolInfos;
            txtSymbol.Search += txtSymbol_SearchAsync;

            txtPrice = new CmptAddTextbox();
            InitTextBox(txtPrice);
            txtPrice.Font = FontCommon.DefTextBoxFont;
            txtPrice.PaddingEx = new Padding(28, 5, 28, 0);
            txtPrice.TabIndex = 1;
            // An empty or unparsable price counts as 0, so the first click gives spreadLevel. A
            // result that is not above zero is dropped: with price 0.05 and step 0.05 the minus
            // button leaves 0.05 in place.
            txtPrice.AddMouseClick += (s, e) => 
            {
                decimal.TryParse(txtPrice.Text, out decimal _p);
                _p += spreadLevel;
                if (_p > 0) txtPrice.Text = _p.ToString();
            };
            txtPrice.SubMouseClick += (s, e) =>
            {
                decimal.TryParse(txtPrice.Text, out decimal _p);
                _p -= spreadLevel;
                if (_p > 0) txtPrice.Text = _p.ToString();
            };

            txtVolume = new CmptAddTextbox();
            InitTextBox(txtVolume);
            txtVolume.Font = FontCommon.DefTextBoxFont;
            txtVolume.PaddingEx = new Padding(28, 5, 28, 0);
            txtVolume.TabIndex = 2;
            // Volume steps by lotSize in the same way. With a lot of 500 and text 500, the minus
            // click gives 0 and is ignored, so these buttons never take the volume below one lot.
            txtVolume.AddMouseClick += (s, e) => 
            {
                int.TryParse(txtVolume.Text, out int _v);
                _v += lotSize;
                if (_v > 0) txtVolume.Text = _v.ToString();
            };
            txtVolume.SubMouseClick += (s, e) =>
            {
                int.TryParse(txtVolume.Text, out int _v);
                _v -= lotSize;
                if (_v > 0) txtVolume.Text = _v.ToString();
            };

            btnCommit = new DrwButton(Control);
            btnCommit.Text = "下 单";
            btnCommit.ForeColor = Color.White;
            btnCommit.FocusedFrColor = Color.White;
            btnCommit.Click += BtnCommit_Click;


            System.Action<Graphics, Rectangle> OnDrawContent = CustomGroupContent;

            profitDr = new DrwRadio(Control);
            profitDr.Text = "止盈单";
            profitDr.DisableBgColor = profitDr.BoxColor = ColorTranslator.FromHtml("#C4C4C9");
            profitDr.CheckedColor = profitDr.MouseEnterColor = Color.FromArgb(34, 162, 250);
            // Take-profit is the default conditional type. ProfitDrlossDrconditionDr_Click keeps
            // the three type radios mutually exclusive.
            profitDr.Checked = true;
            profitDr.ClientRectangle = new Rectangle(13, posRowHeight, 80, posCtrHeight);
            profitDr.Click += ProfitDrlossDrconditionDr_Click;

            // The ratio box is read-only. ProfiPrice_TextChanged fills it from the position when a
            // trigger price is typed.
            profiRatio = new DefTextBox();
            profiRatio.Enabled = false;
            profiRatio.BackColor = BackColor;
            InitTextBox(profiRatio);
            profiRatio.Font = FontCommon.DefTextBoxFont;
            profiRatio.TabIndex = 1;

            profiPrice = new DefTextBox();
            InitTextBox(profiPrice);
            profiPrice.PlaceHolder = "报价";
            profiPrice.Font = FontCommon.DefTextBoxFont;
            profiPrice.TabIndex = 2;
            profiPrice.TextChanged += ProfiPrice_TextChanged;

            profiNum = new DefTextBox();
            profiNum.PlaceHolder = "股数";
            InitTextBox(profiNum);
            profiNum.Font = FontCommon.DefTextBoxFont;
            profiNum.TabIndex = 3;

            lossDr = new DrwRadio(Control);
            lossDr.Text = "止损单";
            lossDr.DisableBgColor = lossDr.BoxColor = ColorTranslator.FromHtml("#C4C4C9");
            lossDr.CheckedColor = lossDr.MouseEnterColor = Color.FromArgb(34, 162, 250);
            lossDr.ClientRectangle = new Rectangle(13, posRowHeight * 9 / 2, 80, posCtrHeight);
            lossDr.Click += ProfitDrlossDrconditionDr_Click;

            lossRatio = new DefTextBox();
            lossRatio.BackColor = BackColor;
            lossRatio.Enabled = false;
            InitTextBox(lossRatio);
            lossRatio.Font = FontCommon.DefTextBoxFont;
            lossRatio.TabIndex = 4;

            lossPrice = new DefTextBox();
            lossPrice.PlaceHolder = "报价";
            InitTextBox(lossPrice);
            lossPrice.Font = FontCommon.DefTextBoxFont;
            lossPrice.TabIndex = 5;
            lossPrice.TextChanged += LossPrice_TextChanged;

            lossNum = new DefTextBox();
            lossNum.PlaceHolder = "股数";
            InitTextBox(lossNum);
            lossNum.Font = FontCommon.DefTextBoxFont;
            lossNum.TabIndex = 6;


            conditionDr = new DrwRadio(Control);
            conditionDr.Text = "条件单";
            conditionDr.DisableBgColor = conditionDr.BoxColor = ColorTranslator.FromHtml("#C4C4C9");
            conditionDr.CheckedColor = conditionDr.MouseEnterColor = Color.FromArgb(34, 162, 250);
            conditionDr.ClientRectangle = new Rectangle(13, posRowHeight * 8, 80, posCtrHeight);
            conditionDr.Click += ProfitDrlossDrconditionDr_Click;

            // Level selector with the values 1 to 5, and 1 preselected. BtnConditionCommit_Click
            // parses SelectedText as an int. That works because a whole float such as 1f prints as
            // "1".
            conditionNum = new DrwComboBoxByTable<float>(Control);
            conditionNum.Placeholder = "层";
            conditionNum.BorderColor = ColorTranslator.FromHtml("#CECECE");
            conditionNum.EnableEdit = false;
            var data = Enumerable.Range(1, 5).Select(m => new CboxNum<float>()
            {
                Number = float.Parse(m.ToString()),
            }).ToList();
            conditionNum.DataSources = data;
            conditionNum.SelectedText = data[0].Number.ToString();

            conditionStockNum = new DefTextBox();
            conditionStockNum.PlaceHolder = "股数";
            InitTextBox(conditionStockNum);
            conditionStockNum.Font = FontCommon.DefTextBoxFont;
            conditionStockNum.TabIndex = 5;

            conditionBuyDr = new DrwRadio(Control);
            conditionBuyDr.DisableBgColor = conditionBuyDr.BoxColor = ColorTranslator.FromHtml("#C4C4C9");
            conditionBuyDr.ForeColor = ColorTranslator.FromHtml("#1F2838");
            conditionBuyDr.Text = "买";
            conditionBuyDr.Checked = true;
            conditionBuyDr.CheckedColor = conditionBuyDr.MouseEnterColor = Color.FromArgb(34, 162, 250);
            conditionBuyDr.ClientRectangle = new Rectangle(13, (int)(posRowHeight * 10.5), 60, 10);
            conditionBuyDr.Click += conditionBuySellDr_Click;

            conditionSellDr = new DrwRadio(Control);
            conditionSellDr.DisableBgColor = conditionSellDr.BoxColor = ColorTranslator.FromHtml("#C4C4C9");
            conditionSellDr.ForeColor = ColorTranslator.FromHtml("#1F2838");
            conditionSellDr.Text = "卖";
            conditionSellDr.CheckedColor = conditionBuyDr.MouseEnterColor = Color.FromArgb(34, 162, 250);
            conditionSellDr.ClientRectangle = new Rectangle(13, (int)(posRowHeight * 10.5), 60, 10);
            conditionSellDr.Click += conditionBuySellDr_Click;

            conditionPrice = new DefTextBox();
            conditionPrice.PlaceHolder = "报价";
            InitTextBox(conditionPrice);
            conditionPrice.TabIndex = 6;

            conditionStockNum1 = new DefTextBox();
            conditionStockNum1.PlaceHolder = "股数";
            InitTextBox(conditionStockNum1);
            conditionStockNum1.Font = FontCommon.DefTextBoxFont;
            conditionStockNum1.TabIndex = 7;

            btnconditionCommit = new DrwButton(Control);
            btnconditionCommit.Text = "下 单";
            btnconditionCommit.ForeColor = Color.White;
            btnconditionCommit.FocusedFrColor = Color.White;
            btnconditionCommit.Click += BtnConditionCommit_Click;

            // The group box paints its three type radios itself. It calls CustomGroupContent for
            // the rows of inputs, so the coordinates of the profit, loss and condition fields are
            // computed in that callback.
            drwGroupBox = new DrwGroupBox(Control);
            drwGroupBox.Font = FontCommon.SelectedTabbarFont;
            drwGroupBox.Text = "设置预埋条件";
            drwGroupBox.Content.Add(profitDr);
            drwGroupBox.Content.Add(lossDr);
            drwGroupBox.Content.Add(conditionDr);
            drwGroupBox.CustomContent = OnDrawContent;

            // Only the real text-box controls are added to the host. Draw calls each one's Draw
            // with its rectangle, or with an empty rectangle while its tab is inactive.
            Control.Controls.Add(txtSymbol);

            Control.Controls.Add(txtVolume);
            Control.Controls.Add(txtPrice);

            cmptCombobox = new CmptMenu();
            cmptCombobox.Visible = false;
            Control.Controls.Add(cmptCombobox);
            cmptCombobox.BringToFront();


            Control.Controls.Add(profiRatio);
            Control.Controls.Add(profiPrice);
            Control.Controls.Add(profiNum);


            Control.Controls.Add(lossRatio);
            Control.Controls.Add(lossPrice);
            Control.Controls.Add(lossNum);


            Control.Controls.Add(conditionStockNum);
            Control.Controls.Add(conditionPrice);
            Control.Controls.Add(conditionStockNum1);

            // Enter anywhere on the form submits the order of the active tab. It does nothing
            // while the symbol box has focus or after this form has switched to another one.
            // Setting e.Handled marks the key as consumed.
            Control.FindForm().KeyPress += (s, e) =>
            {
                if (e.KeyChar == '\r' && !txtSymbol.Focused && !isFormSwitch)
                {
                    if (btnOrder.Focused)
                        btnCommit.OnClick(new EventArgs());
                    else if (btnCondOrder.Focused)
                        btnconditionCommit.OnClick(new EventArgs());
                    e.Handled = true;
                }
            };

            // Quote clicks and L2 selections from other windows send their symbols to this module
            // through these events.
            AppEvent.StockChange += AppEvent_StockChange;
            AppEvent.Lv2StockSelected += AppEvent_Lv2StockSelected;
            // When positions change, the first position whose Symbol exactly equals the symbol
            // text becomes the current position. Its volume prefills the three share boxes. An
            // update without a match leaves both position and the boxes unchanged.
            CurrentInfo.Instance.PostionDataChange += (s, e) =>
            {
                if (s is List<GALMEZA.Service.Model.Position> list)
                {
                    var poss = list.Where(p => p.Symbol == txtSymbol.Text).ToList();
                    if (poss.Count() == 0) return;
                    position = poss[0];
                    if (position != null)
                    {
                        profiNum.Text(position.Volume.ToString());
                        lossNum.Text(position.Volume.ToString());
                        conditionStockNum1.Text(position.Volume.ToString());
                    }
                }
            };
        }

        /// <summary>
        /// Runs when the search box reports a result, and only acts on a found entry. For type
        /// codes below 11000 it appends .HK if missing, e.g. 12345 becomes 12345.HK. It then loads
        /// basic data, directly when the market cache has it, otherwise by request with
        /// GetStockBasic as the callback.
        /// </summary>
        private async void txtSymbol_SearchAsync(object sender, SearchEventArgs args)
        {
            if(args.IsFind)
            {
                if(args.Detail.SymbolType.Code < 11000)
                {
                    txtSymbol.Text = $"{args.Symbol}{(args.Symbol.EndsWith(".HK") ? "" : ".HK")}";
                    if (!market.basicDataCachDic.ContainsKey(txtSymbol.Text))
                        market.GetMsg(GetStockBasic, MarketType.HK, txtSymbol.Text, MsgType.BasicData);
                    else GetStockBasic(null, null);
                }
                else
                {
                    // The flag is set before switching so that Enter stops submitting from this
                    // form. The form is hidden only after switchAction has finished, and the host
                    // is expected to be a DefForm.
                    isFormSwitch = true;
                    DefForm frm = this.Control as DefForm;
                    await switchAction(args.Symbol);
                    frm.Hide();
                }

            }
        }

        /// <summary>
        /// Callback after basic data is cached; both arguments are unused. It reads the cache again
        /// under the current symbol text. It stores lot and spread, resets the volume to one lot
        /// and refreshes the price: from the L2 ask in bidding mode, otherwise from NewestPrice.
        /// </summary>
        private void GetStockBasic(object arg1, object arg2)
        {
            if (market.basicDataCachDic.TryGetValue(txtSymbol.Text, out HKStockInfo stock) && stock != null)
            {
                lotSize = stock.LotSize;
                spreadLevel = stock.SpreadLevel;
                txtVolume.Text(stock.LotSize.ToString());
                var btnType = btnOrderTypes.Single(m => m.Checked).Value as OrderType?;
                if (btnType == OrderType.Bidding)
                {
                    GetBiddingPrice(txtSymbol.Text);
                }
                else txtPrice.Text(stock.NewestPrice.ToString());
            }
        }

        /// <summary>
        /// Makes the clicked type the only checked one and adjusts the form. Bidding disables the
        /// price box and fetches the ask price. Bidding and Limited both lock the direction through
        /// _DisableRedioInBidding. EnhanceLimited re-enables the price box and both directions.
        /// </summary>
        private void BtnOrderTypes_Click(object sender, EventArgs e)
        {
            // When the clock reports early trading, buy is checked and sell is unchecked and
            // disabled; otherwise sell is checked and buy is disabled. Only choosing
            // EnhanceLimited enables both again.
            void _DisableRedioInBidding()
            {
                if (clock.IsEarlyTrading())
                {
                    cbxBuy.Checked = true;
                    cbxSell.Enabled = cbxSell.Checked = false;
                }
                else
                {
                    cbxSell.Checked = true;
                    cbxBuy.Enabled = cbxBuy.Checked = false;
                }
            }

            if (!btnOrder.Focused) return;

            foreach (var btn in btnOrderTypes)
                btn.Checked = false;
            (sender as DrwRadio).Checked = true;

            var ordertype = (OrderType?)(sender as DrwRadio).Value;

            switch (ordertype)
            {
                case OrderType.Bidding:
                    txtPrice.Enabled = false;
                    if (!string.IsNullOrWhiteSpace(txtSymbol.Text)) GetBiddingPrice(txtSymbol.Text);
                    _DisableRedioInBidding();
                    break;
                case OrderType.Limited:
                    txtPrice.Enabled = true;
                    _DisableRedioInBidding();
                    break;
                case OrderType.EnhanceLimited:
                    txtPrice.Enabled = true;
                    cbxBuy.Enabled = cbxSell.Enabled = true;
                    break;
            }
            // Only the page area is repainted. That covers the hint text under the commit button,
            // which depends on the order type.
            Invalidate(drwTbCtrl.PageArea);
        }

        // 条件单买卖方向
        private void conditionBuySellDr_Click(object sender, EventArgs e)
        {
            if (!btnCondOrder.Focused) return;
            conditionBuyDr.Checked = false;
            conditionSellDr.Checked = false;
            (sender as DrwRadio).Checked = true;
        }

        // 条件单止盈、止损、条件单
        private void ProfitDrlossDrconditionDr_Click(object sender, EventArgs e)
        {
            if (!btnCondOrder.Focused) return;
            profitDr.Checked = false;
            lossDr.Checked = false;
            conditionDr.Checked = false;
            (sender as DrwRadio).Checked = true;
        }

        /// <summary>
        /// market is the HK market service used for basic data and L2 depth. tradeMsg is the trade
        /// client, assigned only with HK stock permission.
        /// </summary>
        private IMarketMsg market;
        private ITradeMsg tradeMsg;
        /// <summary>
        /// Acts only while the form is visible, and ignores symbols missing from the data source.
        /// For codes below 11000 the symbol is taken as given, with no .HK suffix added. The event
        /// price fills the price box unless bidding is active, and GetStockBasicF then loads lot
        /// and spread.
        /// </summary>
        public async void AppEvent_Lv2StockSelected(object sender, StockTradeEventArgs e)
        {
            if (Control?.FindForm()?.Visible == true)
            {
                var info = txtSymbol.DataSource.FirstOrDefault(m => m.Symbol == e.Symbol);
                if (info == null)
                {
                    return;
                }
                if (info.SymbolType.Code < 11000)
                {
                    txtSymbol.Text = e.Symbol;
                    if ((OrderType?)btnOrderTypes.Single(m => m.Checked).Value != OrderType.Bidding)
                    {
                        txtPrice.Text = e.Price.ToString();
                    }
                    if (!market.basicDataCachDic.ContainsKey(txtSymbol.Text))
                        market.GetMsg(GetStockBasicF, MarketType.HK, txtSymbol.Text, MsgType.BasicData);
                    else GetStockBasicF(null, null);
                }
                else
                {
                    isFormSwitch = true;
                    DefForm frm = this.Control as DefForm;
                    // Other codes switch forms. The returned form is cast to FrmTradeFutures and
                    // receives the same selection; a null result skips the forward.
                    SwitchableFrom switchableFrom = await switchAction(e.Symbol);
                    ((FrmTradeFutures)switchableFrom)?.AppEvent_Lv2StockSelected(sender, e);
                    frm.Hide();
                }
            }
        }

        /// <summary>
        /// Like GetStockBasic it stores lot and spread, but it keeps the price taken from the
        /// event. It fills the volume with one lot only when the box is empty.
        /// </summary>
        private void GetStockBasicF(object arg1, object arg2)
        {
            if (market.basicDataCachDic.TryGetValue(txtSymbol.Text, out HKStockInfo stock) && stock != null)
            {
                lotSize = stock.LotSize;
                spreadLevel = stock.SpreadLevel;
                if (string.IsNullOrEmpty(txtVolume.Text))
                    txtVolume.Text(stock.LotSize.ToString());
            }
        }

        /// <summary>
        /// 行情点击触发代码
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public async void AppEvent_StockChange(object sender, StringEventArgs e)
        {
            // Checks Control.Visible, not the form's visibility. Unknown symbols are ignored.
            if (!Control.Visible) return;
            var info = txtSymbol.DataSource.FirstOrDefault(m => m.Symbol == e.String);
            if (info == null)
            {
                return;
            }
            if(info.SymbolType.Code < 11000)
            {
                string symbol = e.String;
                // The comparison is made before the text is overwritten. Clicking the symbol
                // already shown skips the lookup, so volume and price stay as the user left them.
                bool isNeedSearch = txtSymbol.Text != symbol;
                //输入的Symbol为新查询
                txtSymbol.Text = symbol;//更新symbol文本

                if (isNeedSearch)
                {//查询symbol对应数据
                    if (!market.basicDataCachDic.ContainsKey(txtSymbol.Text))
                        market.GetMsg(GetStockBasic2, MarketType.HK, txtSymbol.Text, MsgType.BasicData);
                    else GetStockBasic2(null, null);
                }
            }
            else
            {
                isFormSwitch = true;
                DefForm frm = this.Control as DefForm;
                await switchAction(e.String);
                frm.Hide();
            }
        }

        /// <summary>
        /// Resets the volume to one lot and refreshes the price like GetStockBasic, but leaves
        /// lotSize and spreadLevel untouched.
        /// </summary>
        private void GetStockBasic2(object arg1, object arg2)
        {
            if (market.basicDataCachDic.TryGetValue(txtSymbol.Text, out HKStockInfo stock) && stock != null)
            {
                txtVolume.Text(stock.LotSize.ToString());
                var btnType = btnOrderTypes.Single(m => m.Checked).Value as OrderType?;
                if (btnType == OrderType.Bidding)
                {
                    GetBiddingPrice(txtSymbol.Text);
                }
                else txtPrice.Text(stock.NewestPrice.ToString());
            }
        }

        /// <summary>
        /// Submits a standard order. An empty symbol, price or volume only moves focus to that box.
        /// Price and volume are parsed strictly; a parse failure throws and is logged by the catch.
        /// When the confirmation setting is on, the order is sent only after Yes in the dialog;
        /// otherwise it is sent at once.
        /// </summary>
        private void BtnCommit_Click(object sender, EventArgs e)
        {
            if (!btnOrder.Focused) return;
            try
            {
                if (string.IsNullOrEmpty(txtSymbol.Text)) txtSymbol.Focus();
                else if (string.IsNullOrEmpty(txtPrice.Text)) txtPrice.Focus();
                else if (string.IsNullOrEmpty(txtVolume.Text)) txtVolume.Focus();
                else
                {
                    var symbol = txtSymbol.Text;
                    var price = decimal.Parse(txtPrice.Text);
                    var vol = int.Parse(txtVolume.Text);
                    string side = cbxBuy.Checked ? "1" : "2";//1买入，2卖出
                    // isBidding hides the price row in the confirmation dialog and scales the
                    // estimated total.
                    bool isBidding = btnOrderTypes.Single(m => (OrderType?)m.Value == OrderType.Bidding).Checked;
                    if (!CfgWholeSet.Current.Trade.ShowTradeMsg || DialogResult.Yes == FrmMsg.ShowDialog((g, rect) =>
                    {
                        var x = rect.Left + 28;
                        var y = rect.Top + posTop;

                        using (var brushColor = new SolidBrush(Color.FromArgb(75, 85, 104)))
                        using (var brush2 = new SolidBrush(Color.FromArgb(31, 40, 56)))
                        {
                            g.DrawString($"合约：", Font, brushColor, x, y, StringFormats.MiddleLeft);
                            g.DrawString(symbol, Font, brush2, x + 38, y - 1, StringFormats.MiddleLeft);

                            g.DrawString($"方向：", Font, brushColor, x + 110, y, StringFormats.MiddleLeft);
                            g.DrawString(cbxBuy.Checked ? "买开" : "卖平", Font, cbxBuy.Checked ? Brushes.Red : Brushes.Green, x + 148, y, StringFormats.MiddleLeft);

                            g.DrawString("类型：", Font, brushColor, x, y + 30, StringFormats.MiddleLeft);
                            g.DrawString(btnOrderTypes.Single(m => m.Checked).Text, Font, brush2, x + 38, y + 29, StringFormats.MiddleLeft);

                            if (!isBidding)
                            {
                                g.DrawString($"报价：", Font, brushColor, x + 110, y + 30, StringFormats.MiddleLeft);
                                g.DrawString(price.ToString("0.###"), Font, brush2, x + 148, y + 29, StringFormats.MiddleLeft);
                            }

                            g.DrawString($"股数：", Font, brushColor, x, y + 60, StringFormats.MiddleLeft);
                            g.DrawString(vol.ToString(), Font, brush2, x + 38, y + 59, StringFormats.MiddleLeft);

                            g.DrawString($"预计总资金：", Font, brushColor, x, y + 90, StringFormats.MiddleLeft);
                            // The bidding estimate multiplies by 1.3. For example, 500 shares at
                            // 10.00 show 6500 instead of 5000.
                            var totalPrice = isBidding ? vol * price * 1.3m : vol * price;
                            g.DrawString(totalPrice.ToString("0.###"), Font, brush2, x + 80, y + 90, StringFormats.MiddleLeft);
                        }

                    }, new Size(276, 156), "下单确认", ""))
                    {
                        var orderType = (OrderType?)btnOrderTypes.Single(m => m.Checked).Value;
                        if (vol.ToString().Contains("E"))
                        {
                            vol = int.Parse(vol.ToString(), NumberStyles.Integer);
                        }
                        if (vTradeLogin.HKStockPermission)
                        {
                            // The request carries symbol, price, volume, side code and OrderType,
                            // in that order. OrderResoult receives the outcome asynchronously.
                            tradeMsg.GetMsg(OrderResoult, MarketType.HK, MsgType.Order, false, new object[] { symbol, price, vol, side, orderType });
                        }
                        else
                        {
                            // Without permission nothing is sent, and the refusal is stored as an
                            // error record.
                            string OperateType = side == "1" ? "委买" : "委卖";
                            ShowPermissionError(OperateType);
                        }
                    }
                }
            }
            catch (Exception ex) { Logger.Singleton.Error("下单异常！", ex); }

        }

        /// <summary>
        /// Saves the permission message with account, symbol and operation to SQLite, then raises
        /// RefreshErrorMsg so error views reload. No dialog is shown here.
        /// </summary>
        private void ShowPermissionError(string OperateType)
        {
            ErrorMsg errorMsg = new ErrorMsg();
            errorMsg.Account = vTradeLogin.Account;
            errorMsg.Msg = "您没有股票交易权限,请先开通权限！";
            errorMsg.Symbol = txtSymbol.Text;
            errorMsg.OperateType = OperateType;
            SqliteStorage.Instance.AddErrorMsg(errorMsg);
            AppEvent.OnRefreshErrorMsg(this, null);
        }

        private void ShowErrorForm(string ResoultMessage)
        {
            FrmMsg.ShowDialog("错误消息", ResoultMessage, true);
        }


        /// <summary>
        /// Callback for the order request: obj2 is the success flag and obj the message. Only
        /// failures open a dialog.
        /// </summary>
        private void OrderResoult(object obj, object obj2)
        {
            if (!(bool)obj2) ShowErrorForm(obj.ToString());
        }

        /// <summary>
        /// Builds a StockOrder for the selected conditional type, validates it and saves it. Empty
        /// fields set the inline ErrorText, while sign errors and a short position open dialogs.
        /// Once saved, the order is flagged as created and started, added to the matching CodTrade
        /// list, and CodTrade is asked to entrust.
        /// </summary>
        private void BtnConditionCommit_Click(object sender, EventArgs e)
        {
            if (!btnCondOrder.Focused) return;
            StockOrder order = new StockOrder();
            if (string.IsNullOrEmpty(txtSymbol.Text.Trim()) && !Regex.IsMatch(txtSymbol.Text.Trim().ToUpper(), @"^\d{5}\.HK?$"))
            {
                this.ErrorText = "股票合约未填写";
                return;
            }
            // .HK is appended when missing, e.g. 12345 becomes 12345.HK.
            order.StockCode = $"{txtSymbol.Text.Trim()}{(txtSymbol.Text.Trim().EndsWith(".HK") ? "" : ".HK")}";
            if (profitDr.Checked)
            {
                // The ratio box is filled only by ProfiPrice_TextChanged while a position is
                // known. Without a typed trigger price and a position it stays empty, and this
                // check fails.
                if (string.IsNullOrEmpty(profiRatio.Text) || string.IsNullOrEmpty(profiPrice.Text)
                    || string.IsNullOrEmpty(profiNum.Text))
                {
                    this.ErrorText = "输入的信息不完整";
                    return;
                }
                order.OrderType = "止盈单";
                order.BuyOrSell = "卖";
                order.Ratio = double.Parse(profiRatio.Text.Trim());
                order.Price = decimal.Parse(profiPrice.Text.Trim());
                order.StockNum = int.Parse(profiNum.Text.Trim());
                // Take-profit needs a ratio of zero or more. The fields were already copied into
                // order, so a rejected order is simply discarded.
                if (float.Parse(profiRatio.Text) < 0)
                {
                    FrmMsg.ShowDialog("提示", "止盈比例不能小于0！", true);
                    return;
                }
            }
            else if (lossDr.Checked)
            {
                if (string.IsNullOrEmpty(lossRatio.Text) || string.IsNullOrEmpty(lossPrice.Text)
                    || string.IsNullOrEmpty(lossNum.Text))
                {
                    this.ErrorText = "输入的信息不完整";
                    return;
                }
                order.OrderType = "止损单";
                order.BuyOrSell = "卖";
                order.Ratio = double.Parse(lossRatio.Text.Trim());
                order.Price = decimal.Parse(lossPrice.Text.Trim());
                order.StockNum = int.Parse(lossNum.Text.Trim());
                // Stop-loss needs a ratio of zero or less: -5 passes, 3 is rejected.
                if (float.Parse(lossRatio.Text) > 0)
                {
                    FrmMsg.ShowDialog("提示", "止损比例不能大于0！", true);
                    return;
                }
            }
            else
            {
                if (string.IsNullOrEmpty(conditionStockNum.Text) || string.IsNullOrEmpty(conditionPrice.Text)
                    || string.IsNullOrEmpty(conditionStockNum1.Text))
                {
                    this.ErrorText = "输入的信息不完整";
                    return;
                }
                order.OrderType = "条件单";
                // Level is the chosen value from 1 to 5. ConditionStockNum is the quantity
                // threshold typed next to it, and StockNum is the quantity to trade.
                order.Level = int.Parse(conditionNum.SelectedText.Trim());
                order.ConditionStockNum = int.Parse(conditionStockNum.Text.Trim());
                order.Price = decimal.Parse(conditionPrice.Text.Trim());
                order.StockNum = int.Parse(conditionStockNum1.Text.Trim());
                if (conditionBuyDr.Checked)
                {
                    order.BuyOrSell = "买";
                }
                else
                {
                    order.BuyOrSell = "卖";
                }
            }
            // Every order except a buy condition order is a sell, so the position must hold at
            // least StockNum. For example, a position of 1000 with StockNum 1500 is rejected.
            // These orders also copy the position's CostPrice.
            if (order.OrderType != "条件单" || order.BuyOrSell != "买")
            {
                if (position == null || position.Volume < order.StockNum)
                {
                    FrmMsg.ShowDialog("提示", "证券数量不足！", true);
                    return;
                }
                order.CostPrice = position.CostPrice;
            }
            // Saved under the system login account. If saving fails, nothing is registered and no
            // message appears.
            bool result = SqliteStorage.Instance.AddStockOrder(order, UserPrm.SysLoginAccount);
            if (result)
            {
                order.IsCreate = true;
                order.IsStart = true;
                // Condition orders go to ConditionOrders and trigger EntrustL2; take-profit and
                // stop-loss go to OrderInfos and trigger EntrustTos. Both receive tradeMsg as it
                // stands.
                if (order.OrderType == "条件单")
                {
                    CodTrade.Instance.ConditionOrders.Add(order);
                    CodTrade.Instance.EntrustL2(market, tradeMsg, true);
                }
                else
                {
                    CodTrade.Instance.OrderInfos.Add(order);
                    CodTrade.Instance.EntrustTos(market, tradeMsg, true);
                }
                FrmMsg.ShowDialog("提示", "下单成功！", true);
            }
        }

        /// <summary>
        /// Writes the typed price into position.NewestPrice, then reads AssetBalanceRatio with its
        /// % signs trimmed as the take-profit ratio. An unparsable price clears the ratio. A valid
        /// price with no position leaves the ratio as it was.
        /// </summary>
        private void ProfiPrice_TextChanged(object sender, EventArgs e)
        {
            if (decimal.TryParse((sender as TextBox).Text, out decimal price))
            {
                if (position != null)
                {
                    position.NewestPrice = price;
                    profiRatio.Text = position.AssetBalanceRatio.Trim(new char[] { '%' });
                }

            }
            else
            {
                profiRatio.Text = "";
            }
        }

        /// <summary>
        /// Same calculation for the stop-loss ratio. Both handlers write into the same position
        /// object, so the box edited last sets its NewestPrice.
        /// </summary>
        private void LossPrice_TextChanged(object sender, EventArgs e)
        {
            if (decimal.TryParse((sender as TextBox).Text, out decimal price))
            {
                if (position != null)
                {
                    position.NewestPrice = price;
                    lossRatio.Text = position.AssetBalanceRatio.Trim(new char[] { '%' });
                }
            }
            else
            {
                lossRatio.Text = "";
            }
        }

        private void CbxSell_Click(object sender, EventArgs e)
        {
            // Direction radios are kept exclusive by hand, and only while the standard tab is
            // active.
            if (!btnOrder.Focused) return;
            cbxBuy.Checked = false;
            cbxSell.Checked = true;
        }

        private void CbxBuy_Click(object sender, EventArgs e)
        {
            if (!btnOrder.Focused) return;
            cbxBuy.Checked = true;
            cbxSell.Checked = false;
        }

        /// <summary>
        /// 页面区域
        /// </summary>
        private int __PageAreaHeight = 0;

        /// <summary>
        /// Sets the form's client height to the page content plus RectCommon.ContentY and keeps the
        /// width. Both page painters call it at the end, so changing tab or order type resizes the
        /// form. The equality check stops the repaint after a resize from resizing again.
        /// </summary>
        private void SetPageAreaHeight(int value)
        {
            if (__PageAreaHeight == value) return;
            __PageAreaHeight = value;
            var frm = Control?.FindForm();
            if (frm == null) return;
            var width = frm.ClientSize.Width;
            frm.ClientSize = new Size(width, __PageAreaHeight + RectCommon.ContentY);
        }

        /// <summary>
        /// Draws the tab strip, then the active page. Text boxes of an inactive page get empty
        /// rectangles so each paint places every input exactly once.
        /// </summary>
        public override void Draw(Graphics g, Rectangle rect)
        {
            ClientRectangle = rect;
            drwTbCtrl.Draw(g, rect);

            // txtSymbol belongs to both pages. On the conditional tab it first gets an empty
            // rectangle here, then DrawConditionOrder places it again, so this order of calls
            // matters.
            if (btnOrder.Focused) DrawNormalOrder(g, drwTbCtrl.PageArea);
            else
            {
                txtSymbol.Draw(new Rectangle());
                txtPrice.Draw(new Rectangle());
                txtVolume.Draw(new Rectangle());
            }

            if (btnCondOrder.Focused) DrawConditionOrder(g, drwTbCtrl.PageArea);
            else
            {
                profiRatio.Draw(new Rectangle());
                profiNum.Draw(new Rectangle());
                profiPrice.Draw(new Rectangle());

                lossRatio.Draw(new Rectangle());
                lossPrice.Draw(new Rectangle());
                lossNum.Draw(new Rectangle());

                conditionNum.SetTextBoxHidde = new Rectangle();
                conditionStockNum.Draw(new Rectangle());
                conditionPrice.Draw(new Rectangle());
                conditionStockNum1.Draw(new Rectangle());
            }
        }

        /// <summary>
        /// Paints five labels on a grid of posRowHeight rows starting posTop below the page top,
        /// then places the inputs in the same rows to the right of the label column. Input width is
        /// the page width minus 80, but at least twice the label width: 300 gives 220, 150 gives
        /// 100.
        /// </summary>
        private void DrawNormalOrder(Graphics g, Rectangle rect)
        {
            var x = rect.Left + posLeft;
            var y = rect.Top + posTop;
            var width = Math.Max(posFirstWidth * 2, rect.Width - 80);

            using (var brushBg = new SolidBrush(BgColor))
            {
                g.FillRectangle(brushBg, rect);

                using (var brush = new SolidBrush(ForeColor))
                {
                    g.DrawString("合    约", Font, brush, new RectangleF(x, y, posFirstWidth, posCtrHeight), StringFormats.MiddleLeft);
                    y += posRowHeight;

                    g.DrawString("类    型", Font, brush, new RectangleF(x, y, posFirstWidth, posCtrHeight), StringFormats.MiddleLeft);
                    y += posRowHeight;

                    g.DrawString("方    向", Font, brush, new RectangleF(x, y, posFirstWidth, posCtrHeight), StringFormats.MiddleLeft);
                    y += posRowHeight;

                    g.DrawString("价    格", Font, brush, new RectangleF(x, y, posFirstWidth, posCtrHeight), StringFormats.MiddleLeft);
                    y += posRowHeight;

                    g.DrawString("股    数", Font, brush, new RectangleF(x, y, posFirstWidth, posCtrHeight), StringFormats.MiddleLeft);
                    y += posRowHeight;
                }
            }

            x = x + posFirstWidth + posMarginR;
            y = rect.Top + posTop;

            txtSymbol.Draw(new Rectangle(x, y, width, posCtrHeight));

            y += posRowHeight;

            int x2 = x;
            // Each radio is 21 pixels plus its text width wide. The gap after radio i is
            // posMarginR * i, so 0 after the first and 5 after the second.
            for (int i = 0; i < btnOrderTypes.Length; i++)
            {
                var type = btnOrderTypes[i];
                var width2 = 21 + (int)g.MeasureString(type.Text, type.Font).Width;
                type.Draw(g, new Rectangle(x2, y + posMarginR / 2, width2, posSmallRadio));
                x2 += (posMarginR * i) + width2;
            }

            y += posRowHeight;

            cbxBuy.Draw(g, new Rectangle(x, y + posMarginR / 2, posFirstWidth, posSmallRadio));
            cbxSell.Draw(g, new Rectangle(x + posFirstWidth + 11, y + posMarginR / 2, posFirstWidth, posSmallRadio));

            y += posRowHeight;

            txtPrice.Draw(new Rectangle(x, y, width, posCtrHeight));

            y += posRowHeight;

            txtVolume.Draw(new Rectangle(x, y, width, posCtrHeight));

            y += posRowHeight;

            y += (int)(posRowHeight * 0.5);
            // The commit button spans the middle half of the module, e.g. x 75 to 225 for a width
            // of 300.
            btnCommit.Draw(g, new Rectangle(ClientRectangle.Width / 4, y, ClientRectangle.Width / 2, 26));



            // Bidding and Limited add a grey hint paragraph below the button, which makes the page
            // 70 pixels taller than with EnhanceLimited.
            var op_type = (OrderType?)btnOrderTypes.Single(m => m.Checked).Value;
            if (op_type == OrderType.EnhanceLimited)
            {
                y += posRowHeight;
            }
            else
            {
                y += posRowHeight + 10;
                x = rect.Left + posLeft;
                width = Math.Max(posFirstWidth * 3 + posMarginR, rect.Width - posLeft * 2);

                SolidBrush brush = new SolidBrush(ColorTranslator.FromHtml("#999"));

                if (op_type == OrderType.Bidding)
                {
                    g.DrawString("早盘竞价交易需在交易日9：00至9：20下单，9：15后将不得撤销。收市竞价交易需在16：01-16：10下单，16：06后将不得撤销。",
                    Font, brush, new RectangleF(x, y, width, 70));
                }
                else if (op_type == OrderType.Limited)
                {
                    g.DrawString("早盘竞价限价交易可在交易日9：00至9：15下单，9：15后将不得撤销。收市竞价限价交易需在16：01-16：10下单，16：06后将不得撤销。",
                    Font, brush, new RectangleF(x, y, width, 70));
                }
                brush.Dispose();
                y += 60;
            }
            // The final y becomes the page height, which may resize the form.
            SetPageAreaHeight(y);
        }

        /// <summary>
        /// Lays out the symbol row, a group box 13 rows tall whose inputs come from
        /// CustomGroupContent, an optional red error line, and the commit button.
        /// </summary>
        private void DrawConditionOrder(Graphics g, Rectangle rect)
        {
            int x = rect.Left + posLeft;
            int y = rect.Top + posTop;

            using (var brushBg = new SolidBrush(BgColor)) g.FillRectangle(brushBg, rect);

            using (var brush = new SolidBrush(ForeColor))
            {
                g.DrawString("合    约", Font, brush, new RectangleF(x, y, posFirstWidth, posCtrHeight), StringFormats.MiddleLeft);
            }
            Rectangle rectangle1 = new Rectangle(x + posFirstWidth + posMarginR, y, Math.Max(posFirstWidth * 2, rect.Width - 76), posCtrHeight);
            txtSymbol.Draw(rectangle1);
            y += posRowHeight * 2;

            drwGroupBox.Draw(g, new Rectangle(x, y, rect.Width - posLeft * 2, posRowHeight * 13));

            y += posRowHeight * 13;

            y += (int)(posRowHeight * 0.5);
            if (!string.IsNullOrEmpty(ErrorText))
            {
                // The error line sits 1.5 rows above the button row, inside the bottom of the
                // group box. It is recomputed only while a message exists, and ErrorText relies on
                // that when clearing.
                ErrorRectangle = new Rectangle(x, (int)(y - posRowHeight * 1.5), rect.Width - 20, posRowHeight);

                using (var errorBrush = new SolidBrush(Color.Red))
                {
                    g.DrawString(ErrorText, FontCommon.TextFont, errorBrush, ErrorRectangle, StringFormats.MiddleCenter);
                }
            }

            btnconditionCommit.Draw(g, new Rectangle(ClientRectangle.Width / 4, y, ClientRectangle.Width / 2, 26));

            y += posRowHeight;
            SetPageAreaHeight(y);
        }

        /// <summary>
        /// Clears the inline error on every click. Returns false when the click falls inside a
        /// drawn widget of the active tab, and true otherwise. Hit tests use each widget's
        /// ClientRectangle.
        /// </summary>
        public bool OnMouseDown(MouseEventArgs e)
        {
            ErrorText = string.Empty;
            bool flag = true;
            if (btnOrder.Focused)
            {
                if (cbxBuy.ClientRectangle.Contains(e.Location) || cbxSell.ClientRectangle.Contains(e.Location) || btnCommit.ClientRectangle.Contains(e.Location))
                {
                    flag = false;
                }
            }
            if (btnCondOrder.Focused && (
                profitDr.ClientRectangle.Contains(e.Location) || lossDr.ClientRectangle.Contains(e.Location)
                || conditionDr.ClientRectangle.Contains(e.Location) || conditionNum.ClientRectangle.Contains(e.Location)
                || conditionBuyDr.ClientRectangle.Contains(e.Location) || conditionSellDr.ClientRectangle.Contains(e.Location)
                || btnconditionCommit.ClientRectangle.Contains(e.Location)))
            {
                flag = false;
            }
            return flag;
        }
        /// <summary>
        /// Callback from drwGroupBox with its content rectangle. Starting two rows down it draws
        /// three sections, take-profit, stop-loss and condition, 2.5 rows apart. Each section has a
        /// label row with its ratio or threshold input, followed by rows for direction, price and
        /// quantity.
        /// </summary>
        private void CustomGroupContent(Graphics g, Rectangle rectangle)
        {
            var font = FontCommon.TextFont;
            var x = rectangle.X + 34;
            var x2 = rectangle.X + 34 + 91;
            var y = rectangle.Top + posRowHeight * 2;
            var width = 100;

            using (var brush = new SolidBrush(ColorTranslator.FromHtml("#333333")))
            using (var brush2 = new SolidBrush(ColorTranslator.FromHtml("#666666")))
            {

                g.DrawString("当 盈利比例 ≥", font, brush, new Rectangle(x, y, width, posCtrHeight), StringFormats.MiddleLeft);

                profiRatio.Draw(new Rectangle(x2, y, 110, posCtrHeight));

                // The % sign is anchored 27 pixels inside the right edge, independent of the ratio
                // box width.
                g.DrawString(" %", font, brush, new RectangleF(rectangle.Right - 27, y, width, posCtrHeight), StringFormats.MiddleLeft);
                y += posRowHeight;

                g.DrawString("触发下单", font, brush2, new Rectangle(x, y, width, posCtrHeight), StringFormats.MiddleLeft);

                profiPrice.Draw(new Rectangle(x + 55, y, 80, posCtrHeight));
                profiNum.Draw(new Rectangle(x + 55 + 90, y, 80, posCtrHeight));

                y += (int)(posRowHeight * 2.5);

                using (var brush3 = new SolidBrush(ColorTranslator.FromHtml("#333333")))
                {
                    g.DrawString("当 亏损比例 ≥", font, brush3, new RectangleF(x, y, width, posCtrHeight), StringFormats.MiddleLeft);

                    lossRatio.Draw(new Rectangle(x2, y, 110, posCtrHeight));
                    g.DrawString(" %", font, brush3, new RectangleF(rectangle.Right - 27, y, width, posCtrHeight), StringFormats.MiddleLeft);

                    y += posRowHeight;
                }

                using (var brush4 = new SolidBrush(ColorTranslator.FromHtml("#666666")))
                {
                    g.DrawString("触发下单", font, brush4, new Rectangle(x, y, width, posCtrHeight), StringFormats.MiddleLeft);

                    lossPrice.Draw(new Rectangle(x + 55, y, 80, posCtrHeight));
                    lossNum.Draw(new Rectangle(x + 55 + 90, y, 80, posCtrHeight));

                    y += (int)(posRowHeight * 2.5);
                }

                using (var brush5 = new SolidBrush(ColorTranslator.FromHtml("#333333")))
                {
                    g.DrawString("当", font, brush5, new RectangleF(x, y, width, posCtrHeight), StringFormats.MiddleLeft);
                    // 下拉选择第几层
                    conditionNum.Draw(g, new Rectangle(x + 20, y, 49, posCtrHeight));

                    g.DrawString("报价股数 ≥", font, brush5, new RectangleF(x + 70, y, width, posCtrHeight), StringFormats.MiddleLeft);
                    // The threshold box lands at x + 145, the same column as the quantity boxes of
                    // the sections above.
                    conditionStockNum.Draw(new Rectangle(x + 55 + 20 + 70, y, 80, posCtrHeight));

                    y += posRowHeight;

                    g.DrawString("触发下单", font, brush2, new Rectangle(x, y, width, posCtrHeight), StringFormats.MiddleLeft);

                    conditionBuyDr.Draw(g, new Rectangle(x + 58, y, 60, posSmallRadio));
                    conditionSellDr.Draw(g, new Rectangle(x + 60 + 32 + 60, y, 60, posSmallRadio));

                    y += posRowHeight;

                    // Condition price and quantity get their own row under the direction radios,
                    // each 100 wide, with the quantity 107 pixels to the right of the price.
                    conditionPrice.Draw(new Rectangle(x, y, width, posCtrHeight));
                    conditionStockNum1.Draw(new Rectangle(x + 57 + 50, y, width, posCtrHeight));
                }
            }
        }

        /// <summary>
        /// Entry point for a symbol from outside. It clears isFormSwitch so Enter submits again,
        /// then lets the search box run its search.
        /// </summary>
        public void OnSearch(string symbol)
        {
            isFormSwitch = false;
            txtSymbol.OnSearch(symbol);
        }

        private DrwRadio CreateRadio(OrderType type, bool selected)
        {
            // The text comes from the enum's description, and Value holds the type that the order
            // code casts back with (OrderType?).
            return new DrwRadio(Control)
            {
                Value = type,
                Text = type.GetDescription(),
                DisableBgColor = ColorTranslator.FromHtml("#C4C4C9"),
                BoxColor = ColorTranslator.FromHtml("#C4C4C9"),
                CheckedColor = Color.FromArgb(34, 162, 250),
                MouseEnterColor = Color.FromArgb(34, 162, 250),
                Checked = selected
            };
        }

        private DrwRadio CreateRadio(string text, bool selected)
        {
            // Direction radios have no Value; their state is read only through Checked.
            return new DrwRadio(Control)
            {
                Text = text,
                DisableBgColor = ColorTranslator.FromHtml("#C4C4C9"),
                BoxColor = ColorTranslator.FromHtml("#C4C4C9"),
                CheckedColor = Color.FromArgb(34, 162, 250),
                MouseEnterColor = Color.FromArgb(34, 162, 250),
                Checked = selected
            };
        }

        private void InitTabBtn(DrwButton tab)
        {
            tab.TextFormat = StringFormats.BottomCenter;
        }

        /// <summary>
        /// Shared border, padding and colours. The price and volume boxes override PaddingEx after
        /// this call with 28 pixels on each side.
        /// </summary>
        private void InitTextBox(DefTextBox txt)
        {
            txt.BackColor = Color.White;
            txt.PaddingEx = new Padding(5, 4, 5, 1);
            txt.BorderPositon = DefTextBox.BorderPos.Left | DefTextBox.BorderPos.Right | DefTextBox.BorderPos.Top | DefTextBox.BorderPos.Bottom;
            txt.BorderColor = Color.FromArgb(196, 196, 201);
            txt.FocusBorderColor = Color.FromArgb(34, 162, 250);
        }

        /// <summary>
        ///输入竞价价格 
        /// </summary>
        /// <param name="symbol"></param>
        private void GetBiddingPrice(string symbol)
        {
            // Handles L2 replies. A false result re-issues the same request until a list arrives.
            // A list puts the ask price of the first level into txtPrice through Invoke, so the
            // text is set on the control's UI thread.
            void OnDepthQuote(object a, object b)
            {
                if (a is bool result)
                {
                    if (!result)
                        market.GetMsg(OnDepthQuote, MarketType.HK, symbol, MsgType.L2);
                }
                else if (a is List<L2> l2)
                {
                    this.txtPrice.Invoke(new EventHandler((s, e) =>
                    {
                        txtPrice.Text = l2[0].AskPrice.ToString();
                    }));
                }
            }

            // First request. OnDepthQuote handles the reply and any repeat.
            market.GetMsg(OnDepthQuote, MarketType.HK, symbol, MsgType.L2);

        }
    }
}
