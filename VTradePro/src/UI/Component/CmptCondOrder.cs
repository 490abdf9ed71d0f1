/*
 * Builds an owner-drawn panel for Hong Kong stock conditional orders inside the host control. It
 * has a symbol search box, a group box with three preset kinds (a sell that triggers at a gain
 * ratio, a sell that triggers at a loss ratio, and a level-and-quantity trigger that can buy or
 * sell) and a submit button. Symbol changes from the search box, the app-wide stock events or Lv2
 * selection first load basic data (lot size and price step) from the market cache, or request it
 * with a callback. They then ask CurrentInfo to refresh positions, whose change event fills the
 * share-count boxes from the held position. Submitting validates the inputs, checks the holding
 * for sell-side orders, saves the order to SQLite and queues it in CodTrade. Symbols with type
 * code 11000 or above are handed to another trade form instead.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using GALMEZA.Common;
using GALMEZA.Common.Extends;
using GALMEZA.Common.Logs;
using GALMEZA.Service.Model;
using GALMEZA.Service.Storage;
using GALMEZA.Service.VTrade;
using UI.Style.Common;
using VTradePro;
using VTradePro.Global;
using VTradePro.App_Code.UI.Component;
using VTradePro.FrmAbstract;
using GALMEZA.Service.Market;
using GALMEZA.Service.Market.FuturesMarket;
using GALMEZA.Service.Market.StockMarket;
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Controls;
using GALMEZA.UI.Core.Controls.Extend;
using GALMEZA.UI.Core.Forms;
using VTradePro.FrmCommon;
using GALMEZA.Service.DataExport;
using GALMEZA.Service.SfMarket;

namespace VTradePro.UI.Component
{
    /// <summary>
    /// Mixes two kinds of widgets. Drw* widgets are painted from Draw and hit-tested in
    /// OnMouseDown. Text boxes are real WinForms controls added to Control.Controls so that they
    /// can take keyboard input.
    /// </summary>
    internal class CmptCondOrder : AModule
    {
        private DrwTabControl drwTbCtrl;
        private DrwButton btnCondOrder;
        /// <summary>
        /// One radio per OrderType, kept mutually exclusive by btnOrderTypes_Click. Several methods
        /// call Single(m =&gt; m.Checked), which throws unless exactly one radio is checked.
        /// </summary>
        private DrwRadio[] btnOrderTypes;
        private CmptSearchTextBox txtSymbol;
        private CmptAddTextbox txtVolume;
        private CmptAddTextbox txtPrice;
        private DrwRadio cbxBuy;
        private DrwRadio cbxSell;
        private DrwButton btnCommit;
        /// <summary>
        /// Step for the volume plus/minus buttons, copied from cached basic data by GetStockBasic
        /// and GetStockBasicF. While it is zero, the buttons leave the volume unchanged.
        /// </summary>
        private int lotSize;
        private GALMEZA.UI.Core.Controls.CmptMenu cmptCombobox;
        /// <summary>
        /// Step for the price plus/minus buttons, set alongside lotSize from the cached basic data.
        /// </summary>
        private decimal spreadLevel;
        public Font Font { get; set; } = FontCommon.TextFont;
        public Color ForeColor { get; set; } = Color.FromArgb(36, 56, 83);
        public Color BgColor { get; set; } = Color.FromArgb(241, 244, 250);

        // 新增：条件下单相关控件

        private DrwGroupBox drwGroupBox;

        /// <summary>
        /// Preset-kind radios. ProfitDrlossDrconditionDr_Click keeps one of them checked, and
        /// BtnConditionCommit_Click branches on which one it is: profit first, then loss, otherwise
        /// condition.
        /// </summary>
        private DrwRadio profitDr;
        private DrwRadio lossDr;
        private DrwRadio conditionDr;

        /// <summary>
        /// Disabled box that only ProfiPrice_TextChanged fills, with the percent change of the
        /// entered price against the position cost.
        /// </summary>
        private DefTextBox profiRatio;
        private DefTextBox profiPrice;
        private DefTextBox profiNum;

        /// <summary>
        /// Loss-side counterpart of profiRatio, filled only by LossPrice_TextChanged.
        /// </summary>
        private DefTextBox lossRatio;
        private DefTextBox lossPrice;
        private DefTextBox lossNum;

        /// <summary>
        /// Non-editable picker holding the levels 1 to 5. On submit, its SelectedText is parsed as
        /// an int into StockOrder.Level.
        /// </summary>
        private DrwComboBoxByTable<float> conditionNum;
        /// <summary>
        /// Quantity threshold for the condition preset; it becomes StockOrder.ConditionStockNum.
        /// </summary>
        private DefTextBox conditionStockNum;
        private DrwRadio conditionBuyDr;
        private DrwRadio conditionSellDr;
        private DefTextBox conditionPrice;
        /// <summary>
        /// Order quantity for the condition preset. The position handler fills it with the held
        /// volume.
        /// </summary>
        private DefTextBox conditionStockNum1;
        private DrwButton btnconditionCommit;

        private string errorText;
        private Rectangle ErrorRectangle;
        /// <summary>
        /// The setter ignores null and unchanged values, so only a real change repaints
        /// ErrorRectangle. Assigning string.Empty, as OnMouseDown does, hides a shown message on
        /// the next paint.
        /// </summary>
        private string ErrorText
        {
            get => errorText;
            set
            {
                if (value != null && value != errorText)
                {
                    errorText = value;
                    Invalidate(ErrorRectangle);
                }
            }
        }

        // 位置参数
        private int posTop = 24;
        private int posLeft = 10;
        private int posCtrHeight = 23; // 输入框高
        private int posRowHeight = 29; // 控件行高
        private int posFirstWidth = 50; // 第一列宽
        private int posMarginR = 5; // 输入框右边距
        private int posSmallRadio = 18;

        /// <summary>
        /// Set to true once a non-stock symbol is handed to another form. While it is true, the
        /// Enter key no longer submits here. OnSearch resets it.
        /// </summary>
        private bool isFormSwitch = false;
        /// <summary>
        /// Holding for the symbol currently in txtSymbol, replaced on every PostionDataChange. When
        /// it is null, nothing is held, and every preset except a condition buy is rejected on
        /// submit.
        /// </summary>
        private Position position;
        private VTradeLogin vTradeLogin = VTradeLogin.GetInstance();
        private ISymbolDataService symbolDataService;
        private readonly IClock clock;
        /// <summary>
        /// Opens or switches to a form for the given symbol and returns it. It is used when a
        /// symbol does not belong to this panel.
        /// </summary>
        private readonly Func<string, Task<SwitchableFrom>> switchAction;
        private IMarketMsg market;
        private ITradeMsg tradeMsg;
        private IServiceProvider serviceProvider;
        /// <summary>
        /// Records whether an already open trade form took the handed-off symbol. If none did,
        /// switchAction is called instead.
        /// </summary>
        bool isOpenTrade = false;

        /// <summary>
        /// tradeMsg is assigned only when HK stock permission is present, so otherwise it stays
        /// null. BtnCommit_Click checks the same flag before sending through it.
        /// </summary>
        public CmptCondOrder(Control control, IServiceProvider serviceProvider, ISymbolDataService symbolDataService, IClock clock, Func<string, Task<SwitchableFrom>> switchAction) : base(control)
        {
            this.symbolDataService = symbolDataService;
            this.serviceProvider = serviceProvider;
            this.clock = clock;
            this.switchAction = switchAction;
            if (vTradeLogin.HKStockPermission)
            {
                this.tradeMsg = HsTradeClient.Instance;
            }
            this.market = HsMarket.Instance;
            // Init runs after the services are stored because it reads
            // symbolDataService.SymbolInfos at once, and its handlers later use market.
            Init();
        }

        /// <summary>
        /// 初始化控件
        /// </summary>
        private void Init()
        {
            // Tab strip styled to match the 36-pixel header band that DrawConditionOrder paints.
            drwTbCtrl = new DrwTabControl(Control)
            {
                TabHeigth = 36,
                TabsBackColor = Color.FromArgb(42, 71, 109),
            };
            btnCondOrder = new DrwButton(Control)
            {
                Text = "条件下单",
            };
            // Gives the button the tab look, with a top-rounded background in BgColor when it is
            // focused.
            InitTabBtn(btnCondOrder);
            // Clicking only repaints the panel.
            btnCondOrder.Click += (o, e) => { Invalidate(); };

            //
            // btnLimitedPriceOrder
            //
            btnOrderTypes = new DrwRadio[]
            {
                CreateRadio(OrderType.Limited, true),
                CreateRadio(OrderType.Bidding, false),
                CreateRadio(OrderType.BiddingAndLimited, false),
            };
            // All three radios share one handler, which enforces exclusivity and enables or
            // disables the side and price inputs.
            foreach (var item in btnOrderTypes)
            {
                item.Click += btnOrderTypes_Click;
            }

            //
            // cbxBuyOrSell
            //
            cbxBuy = CreateRadio("买", true);
            cbxBuy.Click += CbxBuy_Click;

            cbxSell = CreateRadio("卖", false);
            cbxSell.Click += CbxSell_Click;

            //
            // txtSymbol
            //
            txtSymbol = new CmptSearchTextBox(Control);
            InitTextBox(txtSymbol);
            txtSymbol.Font = FontCommon.DefTextBoxFont;
            txtSymbol.TabIndex = 0;
            // The same list is used by AppEvent_StockChange and AppEvent_Lv2StockSelected to look
            // up a symbol's type code.
            txtSymbol.DataSource = symbolDataService.SymbolInfos;
            txtSymbol.Search += txtSymbol_SearchAsync;
            //
            // txtPrice
            //
            txtPrice = new CmptAddTextbox();
            InitTextBox(txtPrice);
            txtPrice.Font = FontCommon.DefTextBoxFont;
            txtPrice.PaddingEx = new Padding(28, 5, 28, 0);
            txtPrice.TabIndex = 1;
            // A failed parse yields 0. For example, text "10.2" with spreadLevel 0.02 becomes
            // 10.22. The result is written only if it is positive.
            txtPrice.AddMouseClick += (s, e) =>
            {
                decimal.TryParse(txtPrice.Text, out var permiumPrice);
                permiumPrice += spreadLevel;
                if (permiumPrice > 0)
                {
                    txtPrice.Text = permiumPrice.ToString();
                }
            };
            // A result that is not positive is not written. So from 0.02 with step 0.02, the text
            // stays at 0.02.
            txtPrice.SubMouseClick += (s, e) =>
            {
                decimal.TryParse(txtPrice.Text, out var permiumPrice);
                permiumPrice -= spreadLevel;
                if (permiumPrice > 0)
                {
                    txtPrice.Text = permiumPrice.ToString();
                }
            };
            
            //
            // txtVolume
            //
            txtVolume = new CmptAddTextbox();
            InitTextBox(txtVolume);
            txtVolume.Font = FontCommon.DefTextBoxFont;
            txtVolume.PaddingEx = new Padding(28, 5, 28, 0);
            txtVolume.TabIndex = 2;
            // With lotSize 500, "1000" becomes "1500". An empty or unparsable text becomes one
            // lot, because 0 + 500 is positive.
            txtVolume.AddMouseClick += (s, e) =>
            {
                int.TryParse(txtVolume.Text, out var permiumVolume);
                permiumVolume += lotSize;
                if (permiumVolume > 0)
                {
                    txtVolume.Text = permiumVolume.ToString();
                }
            };
            // Stops at one lot. From "500" with lotSize 500 the result would be 0, which is not
            // written.
            txtVolume.SubMouseClick += (s, e) =>
            {
                int.TryParse(txtVolume.Text, out var permiumVolume);
                permiumVolume -= lotSize;
                if (permiumVolume > 0)
                {
                    txtVolume.Text = permiumVolume.ToString();
                }
            };
            
            //
            // btnCommit
            //
            btnCommit = new DrwButton(Control);
            // Kept for the direct order path. Its rectangle is still hit-tested in OnMouseDown.
            btnCommit.Text = "下 单";
            btnCommit.ForeColor = Color.White;
            btnCommit.FocusedFrColor = Color.White;
            btnCommit.Click += BtnCommit_Click;

            // 止盈
            profitDr = new DrwRadio(Control);
            profitDr.Text = "止盈单";
            profitDr.DisableBgColor = profitDr.BoxColor = ColorTranslator.FromHtml("#C4C4C9");
            profitDr.CheckedColor = profitDr.MouseEnterColor = Color.FromArgb(34, 162, 250);
            profitDr.Checked = true;
            // Rows sit at 29, 130 (4.5 rows) and 232 (8 rows). OnMouseDown tests these
            // ClientRectangles.
            profitDr.ClientRectangle = new Rectangle(13, posRowHeight, 80, posCtrHeight);
            profitDr.Click += ProfitDrlossDrconditionDr_Click;

            profiRatio = new DefTextBox();
            // Read-only: the value comes from the price box through ProfiPrice_TextChanged.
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
            // Each edit recomputes profiRatio against the held position's cost.
            profiPrice.TextChanged += ProfiPrice_TextChanged;

            profiNum = new DefTextBox();
            profiNum.PlaceHolder = "股数";
            InitTextBox(profiNum);
            profiNum.Font = FontCommon.DefTextBoxFont;
            profiNum.TabIndex = 3;
            
            // 止损
            lossDr = new DrwRadio(Control);
            lossDr.Text = "止损单";
            lossDr.DisableBgColor = lossDr.BoxColor = ColorTranslator.FromHtml("#C4C4C9");
            lossDr.CheckedColor = lossDr.MouseEnterColor = Color.FromArgb(34, 162, 250);
            lossDr.ClientRectangle = new Rectangle(13, (int)(posRowHeight * 4.5), 80, posCtrHeight);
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
            // Each edit recomputes lossRatio against the held position's cost.
            lossPrice.TextChanged += LossPrice_TextChanged;


            lossNum = new DefTextBox();
            lossNum.PlaceHolder = "股数";
            InitTextBox(lossNum);
            lossNum.Font = FontCommon.DefTextBoxFont;
            lossNum.TabIndex = 6;

            // 条件
            conditionDr = new DrwRadio(Control);
            conditionDr.Text = "条件单";
            conditionDr.DisableBgColor = conditionDr.BoxColor = ColorTranslator.FromHtml("#C4C4C9");
            conditionDr.CheckedColor = conditionDr.MouseEnterColor = Color.FromArgb(34, 162, 250);
            conditionDr.ClientRectangle = new Rectangle(13, posRowHeight * 8, 80, posCtrHeight);
            conditionDr.Click += ProfitDrlossDrconditionDr_Click;
            conditionNum = new DrwComboBoxByTable<float>(Control);
            conditionNum.Placeholder = "层";
            conditionNum.BorderColor = ColorTranslator.FromHtml("#CECECE");
            conditionNum.EnableEdit = false;
            // Builds the numbers 1 to 5 as floats. Each float prints back as a whole number, for
            // example "3", so int.Parse on SelectedText succeeds at submit.
            var cbxNumbers = Enumerable.Range(1, 5).Select(m => new CboxNum<float>() { Number = float.Parse(m.ToString()) }).ToList();
            conditionNum.DataSources = cbxNumbers;
            // Preselects level 1 so SelectedText is never empty when the condition preset is
            // submitted.
            conditionNum.SelectedText = cbxNumbers[0].Number.ToString();
            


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
            // Both side radios get the same initial rectangle. CustomGroupContent draws them at
            // separate positions.
            conditionBuyDr.ClientRectangle = new Rectangle(13, posRowHeight * 10 + (int)(posRowHeight * 0.5), 60, 10);
            conditionBuyDr.Click += conditionBuySellDr_Click;

            conditionSellDr = new DrwRadio(Control);
            conditionSellDr.DisableBgColor = conditionSellDr.BoxColor = ColorTranslator.FromHtml("#C4C4C9");
            conditionSellDr.ForeColor = ColorTranslator.FromHtml("#1F2838");
            conditionSellDr.Text = "卖";
            conditionSellDr.CheckedColor = conditionBuyDr.MouseEnterColor = Color.FromArgb(34, 162, 250);
            conditionSellDr.ClientRectangle = new Rectangle(13, posRowHeight * 10 + (int)(posRowHeight * 0.5), 60, 10);
            conditionSellDr.Click += conditionBuySellDr_Click;

            conditionPrice = new DefTextBox();
            conditionPrice.PlaceHolder = "报价";
            InitTextBox(conditionPrice);
            conditionPrice.Font = FontCommon.DefTextBoxFont;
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


            // The group box draws the three preset radios itself. CustomContent supplies the
            // labels, boxes and side radios inside it.
            drwGroupBox = new DrwGroupBox(Control);
            drwGroupBox.Font = FontCommon.SelectedTabbarFont;
            drwGroupBox.Text = "设置预埋条件";
            drwGroupBox.Content.Add(profitDr);
            drwGroupBox.Content.Add(lossDr);
            drwGroupBox.Content.Add(conditionDr);
            // CustomGroupContent runs each time the group box is drawn, so all the preset inputs
            // are laid out relative to the group's rectangle.
            drwGroupBox.CustomContent = CustomGroupContent;

            // Only real WinForms boxes are added to Control.Controls. Owner-drawn widgets were
            // given Control in their constructors.
            Control.Controls.Add(txtSymbol);
            Control.Controls.Add(txtVolume);
            Control.Controls.Add(txtPrice);


            // Hidden menu control, brought to the front so it covers the other child controls when
            // shown.
            cmptCombobox = new CmptMenu()
            {
                Visible = false,
            };
            this.Control.Controls.Add(this.cmptCombobox);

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

            // Enter anywhere on the form submits the conditional order, except when the symbol box
            // has focus (where Enter drives the search) or after a hand-off to another form.
            Control.FindForm().KeyPress += (s, e) =>
            {
                if (e.KeyChar == (char)Keys.Enter)
                {
                    if (!txtSymbol.Focused)
                    {
                        if (!isFormSwitch)
                        {
                            btnconditionCommit.OnClick(new EventArgs());
                            e.Handled = true;
                        }
                    }
                }
            };

            // Symbol selections made elsewhere in the app drive this panel through these two
            // handlers.
            AppEvent.StockChange += AppEvent_StockChange;
            AppEvent.Lv2StockSelected += AppEvent_Lv2StockSelected;

            // The sender carries the full position list. The match is an exact comparison with
            // txtSymbol.Text, so the ".HK" suffix must agree. The three quantity boxes get the
            // whole held volume, or are cleared when nothing is held.
            CurrentInfo.Instance.PostionDataChange += (s, e) =>
            {
                if (s is List<Position> a)
                {
                    this.position = a.Where(p => p.Symbol == txtSymbol.Text).FirstOrDefault();

                    if (position != null)
                    {
                        ExControl.Text(profiNum, position.Volume.ToString());
                        ExControl.Text(lossNum, position.Volume.ToString());
                        ExControl.Text(conditionStockNum1, position.Volume.ToString());
                    }
                    else
                    {
                        ExControl.Text(profiNum, "");
                        ExControl.Text(lossNum, "");
                        ExControl.Text(conditionStockNum1, "");
                    }
                }
            };
        }



        /// <summary>
        /// Clears the prices and ratios when a new symbol is picked. The quantity boxes tied to the
        /// holding are left to the position handler.
        /// </summary>
        private void InitControlData()
        {
            txtPrice.Text = "";

            profiPrice.Text = "";

            conditionPrice.Text = "";

            lossPrice.Text = "";

            profiRatio.Text = "";

            lossRatio.Text = "";

            conditionStockNum.Text = "";
        }

        /// <summary>
        /// async void handler. Symbols with type code below 11000 are loaded here; any other symbol
        /// is sent to another trade form, and this form closes.
        /// </summary>
        private async void txtSymbol_SearchAsync(object sender, VTradePro.App_Code.UI.Component.SearchEventArgs args)
        {
            if (args.IsFind)
            {
                if (args.Detail.SymbolType.Code < 11000)
                {
                    // Appends ".HK" only when it is missing. For example, "00700" becomes
                    // "00700.HK" and "00700.HK" stays as it is.
                    txtSymbol.Text = string.Format("{0}{1}", args.Symbol, args.Symbol.EndsWith(".HK") ? "" : ".HK");
                    // On a cache miss, basic data is requested with GetStockBasic as the callback.
                    // On a hit, GetStockBasic runs directly with null arguments, which it ignores.
                    if (!market.basicDataCachDic.ContainsKey(txtSymbol.Text))
                    {
                        market.GetMsg(GetStockBasic, MarketType.HK, txtSymbol.Text, MsgType.BasicData);
                    }
                    else
                    {
                        GetStockBasic(null, null);
                    }
                    // Clearing comes before the refresh, so the position handler can refill the
                    // quantities for the new symbol.
                    InitControlData();
                    CurrentInfo.Instance.RefreshPosition();
                }
                else
                {
                    isOpenTrade = false;
                    this.isFormSwitch = true;
                    var frm = this.Control as DefForm;
                    // Stops at the first visible, undisposed FrmTradeFutures or FrmTrade and
                    // passes the symbol to its search. Hidden or disposed forms are skipped.
                    foreach (Form item in Application.OpenForms)
                    {
                        if (item is FrmTradeFutures frmTradeFutures)
                        {
                            if (!frmTradeFutures.Visible || frmTradeFutures.IsDisposed)
                            {
                                continue;
                            }
                            frmTradeFutures.Visible = true;
                            frmTradeFutures.Show();
                            frmTradeFutures.Focus();
                            frmTradeFutures.Search(args.Symbol);
                            isOpenTrade = true;
                            break;
                        }
                        else if (item is FrmTrade FrmTrade)
                        {
                            if (FrmTrade.Visible && !FrmTrade.IsDisposed)
                            {
                                FrmTrade.Visible = true;
                                FrmTrade.Show();
                                FrmTrade.Focus();
                                await FrmTrade.SearchAsync(args.Symbol, true);
                                isOpenTrade = true;
                                break;
                            }
                        }
                    }

                    // No open form took the symbol, so switchAction opens one before this form
                    // closes.
                    if (!isOpenTrade)
                    {
                        await switchAction(args.Symbol);
                    }
                    frm.Close();
                }
            }
        }

        /// <summary>
        /// Callback for market.GetMsg, or a direct call on a cache hit. It reads the cache by the
        /// current symbol text and stores the steps. It resets the volume to one lot, then sets the
        /// price from L2 ask data in Bidding mode, or from the newest price otherwise.
        /// </summary>
        private void GetStockBasic(object arg1, object arg2)
        {
            if (market.basicDataCachDic.TryGetValue(txtSymbol.Text, out var stockInfo) && stockInfo != null)
            {
                lotSize = stockInfo.LotSize;
                spreadLevel = stockInfo.SpreadLevel;
                ExControl.Text(txtVolume, stockInfo.LotSize.ToString());
                if ((OrderType)btnOrderTypes.Single(m => m.Checked).Value == OrderType.Bidding)
                {
                    GetBiddingPrice(txtSymbol.Text);
                }
                else
                {
                    ExControl.Text(txtPrice, stockInfo.NewestPrice.ToString());
                }
            }
        }
        /// <summary>
        /// Same as GetStockBasic, except that lotSize and spreadLevel keep their previous values.
        /// It is used by AppEvent_StockChange.
        /// </summary>
        private void GetStockBasic2(object arg1, object arg2)
        {
            if (market.basicDataCachDic.TryGetValue(txtSymbol.Text, out var stockInfo) && stockInfo != null)
            {
                ExControl.Text(txtVolume, stockInfo.LotSize.ToString());
                if ((OrderType)btnOrderTypes.Single(m => m.Checked).Value == OrderType.Bidding)
                {
                    GetBiddingPrice(txtSymbol.Text);
                }
                else
                {
                    ExControl.Text(txtPrice, stockInfo.NewestPrice.ToString());
                }
            }
        }

        /// <summary>
        /// Unchecks all radios and checks the sender. Limited enables both sides and the price.
        /// Bidding disables the price and fetches an L2 ask price if a symbol is set. Both bidding
        /// modes restrict the trade side by the clock.
        /// </summary>
        private void btnOrderTypes_Click(object sender, EventArgs e)
        {
            foreach (var item in btnOrderTypes)
            {
                item.Checked = false;
            }
            (sender as DrwRadio).Checked = true;
            switch ((OrderType)((sender as DrwRadio).Value))
            {
                case OrderType.Limited:
                    txtPrice.Enabled = true;
                    cbxBuy.Enabled = cbxSell.Enabled = true;
                    break;

                case OrderType.Bidding:
                    txtPrice.Enabled = false;
                    if (!string.IsNullOrWhiteSpace(txtSymbol.Text))
                    {
                        GetBiddingPrice(txtSymbol.Text);
                    }
                    _DisableRedioInBidding();
                    break;

                case OrderType.BiddingAndLimited:
                    txtPrice.Enabled = true;
                    _DisableRedioInBidding();
                    break;
            }
            // During early trading, as reported by clock, only buy is allowed. At any other time
            // only sell is allowed. Each chained assignment first unchecks and then disables the
            // other side.
            void _DisableRedioInBidding()
            {
                if (clock.IsEarlyTrading())
                {
                    //如果属于竞价下单
                    cbxBuy.Checked = true;
                    cbxSell.Enabled = cbxSell.Checked = false;
                }
                else
                {
                    cbxSell.Checked = true;
                    cbxBuy.Enabled = cbxBuy.Checked = false;
                }
            }
        }

        // 单选框切换功能
        private void conditionBuySellDr_Click(object sender, EventArgs e)
        {
            conditionBuyDr.Checked = false;
            conditionSellDr.Checked = false;
            (sender as DrwRadio).Checked = true;
        }

        /// <summary>
        /// Makes the three preset radios exclusive.
        /// </summary>
        private void ProfitDrlossDrconditionDr_Click(object sender, EventArgs e)
        {
            profitDr.Checked = false;
            lossDr.Checked = false;
            conditionDr.Checked = false;
            (sender as DrwRadio).Checked = true;
        }

        /// <summary>
        /// Ignored while the form is hidden or the symbol is not in the data source. Unlike the
        /// search path, the symbol is taken from the event as it is, with no ".HK" appended.
        /// </summary>
        public async void AppEvent_Lv2StockSelected(object sender, StockTradeEventArgs e)
        {
            if (this.Control.FindForm()?.Visible != true) return;
            var item = (from m in txtSymbol.DataSource where m.Symbol == e.Symbol select m).FirstOrDefault();
            if (item == null) return;

            if (item.SymbolType.Code < 11000)
            {
                txtSymbol.Text = e.Symbol;
                // The event's price fills the box unless Bidding mode is on, where the price comes
                // from L2 data instead.
                if ((OrderType)btnOrderTypes.Single(m => m.Checked).Value != OrderType.Bidding)
                {
                    txtPrice.Text = e.Price.ToString();
                }
                if (!this.market.basicDataCachDic.ContainsKey(txtSymbol.Text))
                {
                    market.GetMsg(GetStockBasicF, MarketType.HK, txtSymbol.Text, MsgType.BasicData);
                }
                else
                {
                    GetStockBasicF(null, null);
                }
                CurrentInfo.Instance.RefreshPosition();
            }
            else
            {
                // The opened form is cast to FrmTradeFutures and gets the same event. This form is
                // then hidden, not closed.
                this.isFormSwitch = true;
                var frm = this.Control as DefForm;
                var from = (FrmTradeFutures) await switchAction(e.Symbol);

                from.AppEvent_Lv2StockSelected(sender, e);
                frm.Hide();
            }
        }

        /// <summary>
        /// Stores the lot and price steps, and fills the volume with one lot only when the box is
        /// empty, so a volume the user already typed is kept.
        /// </summary>
        private void GetStockBasicF(object arg1, object arg2)
        {
            if (market.basicDataCachDic.TryGetValue(txtSymbol.Text, out var stockInfo) && stockInfo != null)
            {
                lotSize = stockInfo.LotSize;
                spreadLevel = stockInfo.SpreadLevel;
                if (string.IsNullOrEmpty(txtVolume.Text))
                {
                    ExControl.Text(txtVolume, stockInfo.LotSize.ToString());
                }

            }
        }

        /// <summary>
        /// Checks Control.Visible rather than the form. Basic data and positions are reloaded only
        /// when the symbol actually changes, so repeated events for the same symbol keep the
        /// current price and volume.
        /// </summary>
        public async void AppEvent_StockChange(object sender, GALMEZA.Common.Extends.StringEventArgs e)
        {
            if (!Control.Visible) { return; }
            var item = (from m in txtSymbol.DataSource where m.Symbol == e.String select m).FirstOrDefault();
            if (item == null) return;
            if (item.SymbolType.Code < 11000)
            {
                var symbol = e.String;
                var symChanged = txtSymbol.Text != symbol;
                txtSymbol.Text = symbol;
                if (symChanged)
                {
                    if (!market.basicDataCachDic.ContainsKey(txtSymbol.Text))
                    {
                        market.GetMsg(GetStockBasic2, MarketType.HK, txtSymbol.Text, MsgType.BasicData);
                    }
                    else
                    {
                        GetStockBasic2(null, null);
                    }
                    CurrentInfo.Instance.RefreshPosition();
                }
            }
            else
            {
                // Hands the symbol to another form as AppEvent_Lv2StockSelected does, forwarding
                // this event and hiding this form.
                this.isFormSwitch = true;
                var frm = this.Control as DefForm;
                var from = (FrmTradeFutures) await switchAction(e.String);
                from.AppEvent_StockChange(sender, e);
                frm.Hide();
            }

        }

        // 委托下单
        private void BtnCommit_Click(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(txtSymbol.Text))
                {
                    txtSymbol.Focus();
                    return;
                }
                if (string.IsNullOrEmpty(txtPrice.Text))
                {
                    txtPrice.Focus();
                    return;
                }
                if (string.IsNullOrEmpty(txtVolume.Text))
                {
                    txtVolume.Focus();
                    return;
                }

                var symbol = txtSymbol.Text;
                var price = decimal.Parse(txtPrice.Text);
                var vol = int.Parse(txtVolume.Text);
                // Side code sent to tradeMsg: "1" for buy, "2" for sell.
                var buyOrSell = cbxBuy.Checked ? "1" : "2";
                var isBidding = btnOrderTypes.Single(m => (OrderType)m.Value == OrderType.Bidding).Checked;
                // Because of the short-circuit, the confirmation dialog appears only when
                // ShowTradeMsg is on. With it off, the order goes straight through.
                if (!CfgWholeSet.Current.Trade.ShowTradeMsg || FrmMsg.ShowDialog((g, rect) =>
                    {
                        var x = rect.Left + 28;
                        var y = rect.Top + posTop;
                        using (var br = new SolidBrush(Color.FromArgb(75, 85, 104)))
                        using (var br1 = new SolidBrush(Color.FromArgb(31, 40, 56)))
                        {
                            g.DrawString($"合约：", Font, br, x, y, StringFormats.MiddleLeft);
                            g.DrawString(symbol, Font, br1, x + 38, y - 1, StringFormats.MiddleLeft);
                            g.DrawString($"方向：", Font, br, x + 110, y, StringFormats.MiddleLeft);
                            g.DrawString(cbxBuy.Checked ? "买开" : "卖平", Font, cbxBuy.Checked ? Brushes.Red : Brushes.Green, x + 148, y, StringFormats.MiddleLeft);
                            g.DrawString("类型：", Font, br, x, y + 30, StringFormats.MiddleLeft);
                            g.DrawString(
                                btnOrderTypes.Single(m => m.Checked).Text,
                                Font, br1, x + 38, y + 29, StringFormats.MiddleLeft);
                            // The price line is left out in Bidding mode, where no entered price
                            // applies.
                            if (!isBidding)
                            {
                                g.DrawString($"报价：", Font, br, x + 110, y + 30, StringFormats.MiddleLeft);
                                g.DrawString(price.ToString("0.###"), Font, br1, x + 148, y + 29, StringFormats.MiddleLeft);
                            }

                            g.DrawString($"股数：", Font, br, x, y + 60, StringFormats.MiddleLeft);
                            g.DrawString(vol.ToString(), Font, br1, x + 38, y + 59, StringFormats.MiddleLeft);
                            g.DrawString($"预计总资金：", Font, br, x, y + 90, StringFormats.MiddleLeft);

                            // Bidding estimates carry a 1.3 factor. For example, 1000 shares at 10
                            // show 13000 instead of 10000.
                            var amount = isBidding ? vol * price * 1.3M : vol * price;
                            g.DrawString($"{amount:0.###}", Font, br1, x + 80, y + 90, StringFormats.MiddleLeft);
                        }
                    }, new Size(276, 156), "下单确认", "") == DialogResult.Yes)
                {
                    var type = (OrderType)btnOrderTypes.Single(m => m.Checked).Value;
                    if (vol.ToString().Contains("E"))
                    {
                        vol = int.Parse(vol.ToString(), System.Globalization.NumberStyles.Integer);
                    }
                    // With permission, the order goes to tradeMsg with OrderResoult as the
                    // callback. Without it, an error record is stored instead.
                    if (vTradeLogin.HKStockPermission)
                    {
                        tradeMsg.GetMsg(OrderResoult, MarketType.HK, MsgType.Order, false, new object[] { symbol, price, vol, buyOrSell, type });
                    }
                    else
                    {
                        var OperateType = buyOrSell == "1" ? "委买" : "委卖";
                        ShowPermissionError(OperateType);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error("下单异常！", ex);
            }
        }

        /// <summary>
        /// Saves a record with the account, the symbol and the operation label to SQLite, then
        /// raises AppEvent.OnRefreshErrorMsg so that listeners reload.
        /// </summary>
        private void ShowPermissionError(string OperateType)
        {
            var errorInfo = new ErrorMsg();
            errorInfo.Account = vTradeLogin.Account;
            errorInfo.Msg = "您没有股票交易权限,请先开通权限！";
            errorInfo.Symbol = txtSymbol.Text;
            errorInfo.OperateType = OperateType;
            SqliteStorage.Instance.AddErrorMsg(errorInfo);
            AppEvent.OnRefreshErrorMsg(this, null);
        }

        private void ShowErrorForm(string ResoultMessage)
        {
            FrmMsg.ShowDialog("错误消息", ResoultMessage, true);
        }

        /// <summary>
        /// Order callback: obj2 carries the success flag and obj the message. A dialog is shown
        /// only on failure.
        /// </summary>
        private void OrderResoult(object obj, object obj2)
        {
            var successfull = (bool)obj2;
            if (!successfull)
            {
                ShowErrorForm(obj.ToString());
            }
        }

        // 下单
        private void BtnConditionCommit_Click(object sender, EventArgs e)
        {
            var stockOrder = new StockOrder() { };
            // Matches an optional minus sign, digits and an optional fraction. "-1.5" and "1."
            // match; ".5" does not.
            var regText = "^-?\\d+\\.?\\d*$";
            // Share counts are whole, non-negative numbers.
            var numText = "^\\d+$";

            if (string.IsNullOrEmpty(txtSymbol.Text.Trim()) && !Regex.IsMatch(txtSymbol.Text.Trim().ToUpper(), "^\\d{5}\\.HK?$"))
            {
                ErrorText = "股票合约未填写";
                return;
            }
            // StockCode always ends in ".HK", appended when missing.
            stockOrder.StockCode = string.Format("{0}{1}", txtSymbol.Text.Trim(), txtSymbol.Text.Trim().EndsWith(".HK") ? "" : ".HK");
            if (profitDr.Checked)
            {
                // profiRatio is filled only from a parsed price and an existing position, so an
                // unparsable price or no holding leaves it empty and fails this check.
                if (string.IsNullOrEmpty(profiRatio.Text) || string.IsNullOrEmpty(profiPrice.Text) || string.IsNullOrEmpty(profiNum.Text))
                {
                    ErrorText = "输入的信息不完整";
                    return;
                }
                else
                {
                    if (!Regex.IsMatch(profiNum.Text.Trim(), numText))
                    {
                        ErrorText = "数量必须为数字";
                        return;
                    }
                }

                stockOrder.OrderType = "止盈单";

                // The profit and loss presets are always sells.
                stockOrder.BuyOrSell = "卖";

                stockOrder.Ratio = double.Parse(profiRatio.Text.Trim());

                stockOrder.Price = decimal.Parse(profiPrice.Text.Trim());

                stockOrder.StockNum = int.Parse(profiNum.Text.Trim());

                // The profit ratio must be at least 0. For example, cost 10 and price 9 give
                // -10.00, which is rejected here.
                if (float.Parse(profiRatio.Text) < 0)
                {
                    FrmMsg.ShowDialog("提示", "止盈比例不能小于0！", true);
                    return;
                }
            }
            else if (lossDr.Checked)
            {
                if (string.IsNullOrEmpty(lossRatio.Text) || string.IsNullOrEmpty(lossPrice.Text) || string.IsNullOrEmpty(lossNum.Text))
                {
                    ErrorText = "输入的信息不完整";
                    return;
                }
                else
                {
                    if (!Regex.IsMatch(lossNum.Text.Trim(), numText))
                    {
                        ErrorText = "数量必须为数字";
                        return;
                    }
                }
                stockOrder.OrderType = "止损单";

                stockOrder.BuyOrSell = "卖";

                stockOrder.Ratio = double.Parse(lossRatio.Text.Trim());

                stockOrder.Price = decimal.Parse(lossPrice.Text.Trim());

                stockOrder.StockNum = int.Parse(lossNum.Text.Trim());

                // The loss ratio must be at most 0. For example, cost 10 and price 11 give 10.00,
                // which is rejected here.
                if (float.Parse(lossRatio.Text) > 0)
                {
                    FrmMsg.ShowDialog("提示", "止损比例不能大于0！", true);
                    return;
                }
            }
            else
            {
                if (string.IsNullOrEmpty(conditionStockNum.Text) || string.IsNullOrEmpty(conditionPrice.Text) || string.IsNullOrEmpty(conditionStockNum1.Text))
                {
                    ErrorText = "输入的信息不完整";
                    return;
                }
                else
                {
                    // Both quantities must be plain digits, and the trigger price must match
                    // regText.
                    if (!Regex.IsMatch(conditionStockNum.Text.Trim(), numText) || !Regex.IsMatch(conditionStockNum1.Text.Trim(), numText))
                    {
                        ErrorText = "数量必须为数字";
                        return;
                    }
                    else
                    {
                        if (!Regex.IsMatch(conditionPrice.Text, regText))
                        {
                            ErrorText = "触发下单价必须为数字";
                            return;
                        }
                    }
                }

                stockOrder.OrderType = "条件单";

                // Text such as "3" from the picker parses directly.
                stockOrder.Level = int.Parse(conditionNum.SelectedText.Trim());

                stockOrder.ConditionStockNum = int.Parse(conditionStockNum.Text.Trim());

                stockOrder.Price = decimal.Parse(conditionPrice.Text.Trim());

                stockOrder.StockNum = int.Parse(conditionStockNum1.Text.Trim());

                // Only this preset lets the user choose the side.
                if (conditionBuyDr.Checked) stockOrder.BuyOrSell = "买";
                else stockOrder.BuyOrSell = "卖";

            }
            // Only a condition buy skips the holding check. For example, holding 1000 and asking
            // for 1500 is rejected. Passing orders copy the position's cost price.
            if (!(stockOrder.OrderType == "条件单" && stockOrder.BuyOrSell == "买"))
            {
                if (position == null || position.Volume < stockOrder.StockNum)
                {
                    FrmMsg.ShowDialog("提示", "证券数量不足！", true);
                    return;
                }
                //获取持仓价格
                stockOrder.CostPrice = position.CostPrice;
            }
            // The order is saved first. If saving fails, nothing is queued and no message appears.
            if (!SqliteStorage.Instance.AddStockOrder(stockOrder, UserPrm.SysLoginAccount))
            {
                return;
            }
            stockOrder.IsCreate = true;
            stockOrder.IsStart = true;
            // Condition orders go to ConditionOrders and start EntrustL2. The profit and loss
            // presets go to OrderInfos and start EntrustTos.
            if (stockOrder.OrderType == "条件单")
            {
                //条件单
                CodTrade.Instance.ConditionOrders.Add(stockOrder);
                CodTrade.Instance.EntrustL2(this.market, this.tradeMsg, true);
            }
            else
            {
                CodTrade.Instance.OrderInfos.Add(stockOrder);
                CodTrade.Instance.EntrustTos(this.market, this.tradeMsg, true);
            }
            FrmMsg.ShowDialog("提示", "下单成功！", true);
        }

        // 取证券当前价价格与成本计算财务情况
        private void ProfiPrice_TextChanged(object sender, EventArgs e)
        {
            if (decimal.TryParse((sender as TextBox).Text, out var newestPrice))
            {
                if (position != null)
                {
                    position.NewestPrice = newestPrice;
                    profiRatio.Text = $"{((newestPrice - position.CostPrice) / position.CostPrice * 100).ToString("0.00#")}";
                }
            }
            else
            {
                profiRatio.Text = "";
            }
        }
        /// <summary>
        /// Same formula as the profit side. For example, cost 10 and price 9 give "-10.00".
        /// </summary>
        private void LossPrice_TextChanged(object sender, EventArgs e)
        {
            if (decimal.TryParse((sender as TextBox).Text, out var newestPrice))
            {
                if (position != null)
                {
                    position.NewestPrice = newestPrice;
                    lossRatio.Text = $"{((newestPrice - position.CostPrice) / position.CostPrice * 100).ToString("0.00#")}";
                }
            }
            else
            {
                lossRatio.Text = "";
            }
        }

        /// <summary>
        /// Keeps the direct-order buy and sell radios exclusive. CbxBuy_Click mirrors this.
        /// </summary>
        private void CbxSell_Click(object sender, EventArgs e)
        {
            cbxBuy.Checked = false;
            cbxSell.Checked = true;
        }

        private void CbxBuy_Click(object sender, EventArgs e)
        {
            cbxBuy.Checked = true;
            cbxSell.Checked = false;
        }

        /// <summary>
        /// Cached height, so the form's ClientSize is set only when the laid-out height changes,
        /// not on every paint. The width is kept as it is.
        /// </summary>
        private int __PageAreaHeight;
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
        /// Stores rect as ClientRectangle. DrawConditionOrder sizes the submit button from it.
        /// </summary>
        public override void Draw(Graphics g, Rectangle rect)
        {
            ClientRectangle = rect;
            txtPrice.Draw(default);
            txtVolume.Draw(default);
            DrawConditionOrder(g, rect);
        }



        /// <summary>
        /// Paints the background and a 36-pixel header band with a centred title. Next come the
        /// symbol row, the 13-row group box, an error line above the button, and the button itself.
        /// The final y becomes the page height.
        /// </summary>
        private void DrawConditionOrder(Graphics g, Rectangle rect)
        {
            using (var br = new SolidBrush(BgColor))
            {
                g.FillRectangle(br, rect);
            }
            var x = rect.Left;
            var y = rect.Top;

            // 固定高度为36的港股一行

            var firstRow = new Rectangle(x, y, rect.Width, 36);
            using (var br = new SolidBrush(Color.FromArgb(42, 71, 109)))
            {
                g.FillRectangle(br, firstRow);
            }
            var tabTittle = new Rectangle(rect.Width / 2 - 30, y, 60, 36);
            using (var br = new SolidBrush(Color.White))
            {
                g.DrawString("港股", FontCommon.TabbarFont, br, tabTittle, StringFormats.MiddleCenter);
            }
            x = rect.Left + posLeft;
            // With rect.Top 0, the symbol row sits at 24 + 36 = 60, and after two rows the group
            // box starts at 118.
            y += posTop + 36;

            using (var br = new SolidBrush(ForeColor))
            {
                g.DrawString("合    约", Font, br,
                   new RectangleF(x, y, posFirstWidth, posCtrHeight), StringFormats.MiddleLeft);
            }
            // The symbol box fills the width less 76 pixels, but is at least 100 pixels wide.
            var symbolRect = new Rectangle(x + posFirstWidth + posMarginR, y, Math.Max(posFirstWidth * 2, rect.Width - 76), posCtrHeight);
            txtSymbol.Draw(symbolRect);

            y += posRowHeight;
            y += posRowHeight;

            drwGroupBox.Draw(g, new Rectangle(x, y, rect.Width - 2 * (posLeft), posRowHeight * 13));

            y += posRowHeight * 13;
            // The group box is 377 pixels tall (29 × 13), so y reaches 495 and then 509 after the
            // half row, which truncates to 14.
            y += (int)(posRowHeight * 0.5);

            if (!string.IsNullOrEmpty(ErrorText))
            {
                // The error line sits 1.5 rows above the button. For example, 509 − 43.5 truncates
                // to 465.
                ErrorRectangle = new Rectangle(x, (int)(y - 1.5 * posRowHeight), rect.Width - 20, posRowHeight);
                using (var br = new SolidBrush(Color.Red))
                {
                    g.DrawString(ErrorText, FontCommon.TextFont, br, ErrorRectangle, StringFormats.MiddleCenter);
                }
            }
            // The button is centred at half the panel width. The extra row after it brings the
            // example total to 538, which goes to SetPageAreaHeight.
            btnconditionCommit.Draw(g, new Rectangle(ClientRectangle.Width / 4, y, ClientRectangle.Width / 2, 26));
            y += posRowHeight;
            SetPageAreaHeight(y);
        }
        /// <summary>
        /// Clears any error message first. Returns false when the point is inside one of the
        /// owner-drawn radios, the picker or the buttons, and true everywhere else.
        /// </summary>
        public bool OnMouseDown(MouseEventArgs e)
        {
            ErrorText = string.Empty;
            var b = true;

            if (cbxBuy.ClientRectangle.Contains(e.Location) ||
                cbxSell.ClientRectangle.Contains(e.Location) ||
                btnCommit.ClientRectangle.Contains(e.Location)
                )
            {
                b = false;
            }
            if (profitDr.ClientRectangle.Contains(e.Location) ||
              lossDr.ClientRectangle.Contains(e.Location) ||
              conditionDr.ClientRectangle.Contains(e.Location) ||
              conditionNum.ClientRectangle.Contains(e.Location) ||
              conditionBuyDr.ClientRectangle.Contains(e.Location) ||
              conditionSellDr.ClientRectangle.Contains(e.Location) ||
              btnconditionCommit.ClientRectangle.Contains(e.Location))
            {
                b = false;
            }
            return b;
        }

        /// <summary>
        /// Layout inside the group: labels start 34 pixels in, and the ratio boxes start 125 pixels
        /// in. The profit rows start two rows down, and the loss and condition blocks each follow
        /// 2.5 rows after the previous trigger row. Each block has a threshold row and then a
        /// trigger row.
        /// </summary>
        private void CustomGroupContent(Graphics g, Rectangle rectangle)
        {
            var label = FontCommon.TextFont;
            var colorRatio = ColorTranslator.FromHtml("#333333");
            var colorprice = ColorTranslator.FromHtml("#666666");
            var x = rectangle.X + posRowHeight + 5;
            var colorCtrLeft = rectangle.X + 125;
            var y = rectangle.Top + 2 * posRowHeight;
            var labelWidth = 100;
            using (var br = new SolidBrush(colorRatio))
            using (var br1 = new SolidBrush(colorprice))
            {
                g.DrawString("当 盈利比例 ≥", label, br, new Rectangle(x, y, labelWidth, posCtrHeight), StringFormats.MiddleLeft);
                profiRatio.Draw(new Rectangle(colorCtrLeft, y, 110, posCtrHeight));
                g.DrawString(" %", label, br, new RectangleF(rectangle.Right - 27, y,
                    labelWidth, posCtrHeight), StringFormats.MiddleLeft);
                y += posRowHeight;
                g.DrawString("触发下单", label, br1, new Rectangle(x, y, labelWidth, posCtrHeight), StringFormats.MiddleLeft);
                profiPrice.Draw(new Rectangle(x + 55, y, 80, posCtrHeight));
                profiNum.Draw(new Rectangle(x + 145, y, 80, posCtrHeight));

                y += (int)(2.5 * posRowHeight);
                g.DrawString("当 亏损比例 ≥", label, br, new RectangleF(x, y, labelWidth, posCtrHeight), StringFormats.MiddleLeft);
                lossRatio.Draw(new Rectangle(colorCtrLeft, y, 110, posCtrHeight));
                g.DrawString(" %", label, br, new RectangleF(rectangle.Right - 27, y,
                labelWidth, posCtrHeight), StringFormats.MiddleLeft);
                y += posRowHeight;
                g.DrawString("触发下单", label, br1, new Rectangle(x, y, labelWidth, posCtrHeight), StringFormats.MiddleLeft);
                lossPrice.Draw(new Rectangle(x + 55, y, 80, posCtrHeight));
                lossNum.Draw(new Rectangle(x + 145, y, 80, posCtrHeight));
                y += (int)(2.5 * posRowHeight);
                g.DrawString("当", label, br, new RectangleF(x, y, labelWidth, posCtrHeight), StringFormats.MiddleLeft);
                conditionNum.Draw(g, new Rectangle(x + 20, y, 49, posCtrHeight));
                g.DrawString("报价股数 ≥", label, br, new RectangleF(x + 70, y, labelWidth, posCtrHeight), StringFormats.MiddleLeft);
                conditionStockNum.Draw(new Rectangle(x + 145, y, 80, posCtrHeight));
                y += posRowHeight;
                g.DrawString("触发下单", label, br1, new Rectangle(x, y, labelWidth, posCtrHeight), StringFormats.MiddleLeft);
                conditionBuyDr.Draw(g, new Rectangle(x + 58, y, 60, posSmallRadio));

                conditionSellDr.Draw(g, new Rectangle(x + 60 + 32 + 60, y, 60, posSmallRadio));
                y += posRowHeight;
                // The condition block has a third row holding the trigger price and the order
                // quantity.
                conditionPrice.Draw(new Rectangle(x, y, labelWidth, posCtrHeight));
                conditionStockNum1.Draw(new Rectangle(x + 107, y, labelWidth, posCtrHeight));
            }

        }

        /// <summary>
        /// Public entry point that turns Enter submission back on before running the search, so a
        /// form reused after a hand-off works again.
        /// </summary>
        public void OnSearch(string symbol)
        {
            this.isFormSwitch = false;
            txtSymbol.OnSearch(symbol);
        }

        /// <summary>
        /// Value holds the enum, which handlers cast back to OrderType. Text comes from the enum's
        /// description.
        /// </summary>
        private DrwRadio CreateRadio(OrderType type, bool selected)
        {
            return new DrwRadio(this.Control)
            {
                Value = type,
                Text = (type as Enum).GetDescription(),
                DisableBgColor = ColorTranslator.FromHtml("#C4C4C9"),
                BoxColor = ColorTranslator.FromHtml("#C4C4C9"),
                CheckedColor = Color.FromArgb(34, 162, 250),
                MouseEnterColor = Color.FromArgb(34, 162, 250),
                Checked = selected,
            };
        }
        private DrwRadio CreateRadio(string text, bool selected)
        {
            return new DrwRadio(this.Control)
            {
                Text = text,
                DisableBgColor = ColorTranslator.FromHtml("#C4C4C9"),
                BoxColor = ColorTranslator.FromHtml("#C4C4C9"),
                CheckedColor = Color.FromArgb(34, 162, 250),
                MouseEnterColor = Color.FromArgb(34, 162, 250),
                Checked = selected,
            };
        }
        /// <summary>
        /// The focused tab's background is a top-rounded shape filled with BgColor, so the tab
        /// joins the panel below. Smoothing mode is put back to Default after the fill.
        /// </summary>
        private void InitTabBtn(DrwButton tab)
        {
            tab.TextFormat = StringFormats.BottomCenter;
            var bgColor = tab.FocusedBgColor = tab.BackColor = Color.FromArgb(42, 71, 109);
            tab.MouseEnteredBgColor = bgColor = Color.FromArgb(42, 71, 109);
            tab.FocusedBgColor = bgColor;
            tab.ForeColor = Color.FromArgb(136, 152, 173);
            tab.MouseEnteredFrColor = Color.White;
            tab.FocusedFrColor = Color.FromArgb(34, 162, 250);
            tab.Font = FontCommon.TabbarFont;
            tab.FocusedFont = tab.MouseEnteredFont = FontCommon.SelectedTabbarFont;
            tab.CustomFocusedBg = (btn, g, rect, color) =>
            {
                var path = DrawUtil.DrawRoundRect(rect.Left - 0.5f, rect.Top + 2, rect.Width - 1, rect.Height - 2, 10, DrawUtil.RoundPos.Top);

                if (path != null)
                {
                    g.SmoothingMode = SmoothingMode.HighQuality;
                    using (var br = new SolidBrush(BgColor))
                    {
                        g.FillPath(br, path);
                    }
                    g.SmoothingMode = SmoothingMode.Default;
                }
            };
        }
        /// <summary>
        /// Shared border, padding and colour setup. The callers set the font and tab order
        /// afterwards.
        /// </summary>
        private void InitTextBox(DefTextBox txt)
        {
            txt.BackColor = Color.White;
            txt.PaddingEx = new Padding(5, 4, 5, 1);
            txt.BorderPositon = DefTextBox.BorderPos.All;
            txt.BorderColor = Color.FromArgb(196, 196, 201);
            txt.FocusBorderColor = Color.FromArgb(34, 162, 250);
        }

        /// <summary>
        /// Requests L2 data for the symbol. When the callback gets false, it asks again with
        /// itself, with no retry limit. Otherwise it takes the first entry's ask price and writes
        /// it through Invoke, so the text is set on the control's UI thread.
        /// </summary>
        private void GetBiddingPrice(string symbol)
        {
            Action<object, object> onBiddingPrice = null;
            onBiddingPrice = (a, b) =>
            {
                if (a is bool flag)
                {
                    if (!flag)
                    {
                        market.GetMsg(onBiddingPrice, MarketType.HK, symbol, MsgType.L2);
                        return;
                    }
                }
                var l2s = a as List<L2>;
                txtPrice.Invoke(new EventHandler((s, e) => { txtPrice.Text = l2s[0].AskPrice.ToString(); }));
            };
            market.GetMsg(onBiddingPrice, MarketType.HK, symbol, MsgType.L2);
        }
    }
}
