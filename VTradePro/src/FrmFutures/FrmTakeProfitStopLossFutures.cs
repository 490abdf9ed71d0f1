/*
 * Shows a borderless dialog that places a take-profit or stop-loss condition order on an open
 * futures position. Four linked inputs (trigger price, profit ratio, spread and lot count) stay in
 * step. Editing any one of them updates the view model's trigger price, and UpdateControlVal then
 * rewrites the other boxes with their change handlers detached, so the writes do not feed back. On
 * start the form fetches contract data, tracks position pushes to cap the lot count, loads default
 * gaps and subscribes to level-2 quotes. Submitting checks every input against the best quotes,
 * sends the order and remembers the spread for the next dialog.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using GALMEZA.Service.Trade.Abstract;
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Forms;
using GALMEZA.UI.Core.Controls;
using GALMEZA.UI.ViewModel;
using GALMEZA.Service.Market;
using GALMEZA.Service.Market.FuturesMarket;
using GALMEZA.Service.Storage;
using VTradePro.App_Code.Resources;
using VTradePro.Global;
using VTradePro.UI.Component;
using static VTradePro.App_Code.Resources.ProRes;
using UI.Style.Common;
using GALMEZA.Service.VTrade;
using GALMEZA.Service.Model;
using System.Collections.Generic;
using System.Threading;
using GALMEZA.FutureMarket.Protubuf;

namespace VTradePro.FrmFutures
{
    /// <summary>
    /// Drawn buttons, the tab strip and the combo box are painted by AddBackground. The text boxes
    /// are real child controls that it redraws at fixed rectangles on each paint.
    /// </summary>
    public class FrmTakeProfitStopLossFutures : NoBorderForm
    {
        private DrwButton btnTabTakeProfit;         // 止盈
        private DrwButton btnTabStopLoss;           // 止损
        private DrwButton btnOrder;                 // 下单
        private DrwButton btnCanel;
        private DrwButton btnRiskTip;               // 风险提示
        private DrwComboBox<ConditionEntrustType> cbbProfitOrderType;   // 止盈委托类型下拉列表
        /// <summary>
        /// Holds the drawn modules whose rectangles OnMouseDown checks, so a press inside any of
        /// them skips base.OnMouseDown.
        /// </summary>
        private List<AModule> controls;
        /// <summary>
        /// Matches positive integers with no leading zero: "12" passes, while "0", "012" and "1.5"
        /// fail. The spread box uses the same pattern, so AddTbSpread_TextChanged ignores a typed
        /// spread of zero or with decimals.
        /// </summary>
        private const string AmountRegex = @"^[1-9]\d*$";
        /// <summary>
        /// Built by the priceRadis setter and null until InitValueAsync runs, so the trigger-price
        /// handlers and order validation reject every input before then.
        /// </summary>
        private string TriggerPriceRegex;
        private CmptAddTextbox addTbTriggerPrice;   // 触发价
        private CmptAddTextbox addTbRadio;          // 盈利比例
        private CmptAddTextbox addTbSpread;         // 价差
        private CmptAddTextbox addTbAmount;         // 数量
        private Color errorBorderColor = FontColorCommon.CrLableError, rightBorderColor = ColorCommon.CrComboBorder2;
        private ShadeTips shadeRiskTip;
        private DrwTabControl drwTbCtrl;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// The setter ignores the assigned value and reads model.Radis. With Radis 0 it accepts
        /// digit strings that contain a non-zero digit. With Radis 2, "12.34" and "0.5" pass, while
        /// "12.345", "012" and "12." fail.
        /// </summary>
        private int priceRadis
        {
            set
            {
                this.TriggerPriceRegex = model.Radis == 0
                    ? @"^[0-9]*[1-9][0-9]*$"
                    : @"^([1-9]\d*|0)(?:\.\d{1," + model.Radis.ToString() + @"})?$";
            }
        }
        /// <summary>
        /// Profit ratio bounds in percent, checked by InvalidateProfit and the ratio box handler.
        /// </summary>
        private static readonly decimal MinProfit = -100;
        private static readonly decimal MaxProfit = 999.9M;
        /// <summary>
        /// Upper bound for the lot count. It starts at 1, InitValueAsync sets it to model.Lots, and
        /// each position push for this symbol then replaces it with the pushed volume.
        /// </summary>
        private int PositionCount = 1;
        /// <summary>
        /// Remembered spread for each tab. UpdateControlVal writes the current spread into the gap
        /// of the focused tab, and the tab click handlers restore it.
        /// </summary>
        private decimal lossGapPrice;
        private decimal profitGapPrice;
        private string marketSymbol;
        /// <summary>
        /// Static and thread-local, so the spread of the last submitted order is shared by every
        /// instance created on the same thread. Its Value is 0 on a thread where nothing has been
        /// submitted yet.
        /// </summary>
        private static System.Threading.ThreadLocal<decimal> lastProfitRadio { get; set; }
        private bool ShowErrorTip { get; set; }
        private string _ErrorTipString = "";
        /// <summary>
        /// Best bid and best ask, taken from rank-1 level-2 entries. Both stay 0 until the first
        /// snapshot or push arrives.
        /// </summary>
        private decimal Lv2BuyPrice;
        private decimal Lv2SellPrice;
        /// <summary>
        /// Setting a non-empty message grows the form from 328 to 343 pixels high, which makes room
        /// for the error line that AddBackground draws above the buttons. Assigning the same value
        /// again does nothing.
        /// </summary>
        private string ErrorTipString { get { return _ErrorTipString; } 
            set
            {
                if (_ErrorTipString == value)
                    return;
                _ErrorTipString = value;
                if (!string.IsNullOrEmpty(value))
                    Size = new Size(236, 343);
                else
                    Size = new Size(236, 328);
            }
        }
        /// <summary>
        /// 止盈止损单视图模型
        /// </summary>
        private GALMEZA.UI.ViewModel.TakeProfitStopLoss model = new GALMEZA.UI.ViewModel.TakeProfitStopLoss();
        /// <summary>
        /// Subscription handle returned by SubscribeLevel2Async. It is passed back when
        /// unsubscribing on close.
        /// </summary>
        ISubscribeCert lv2Cert;
        /// <summary>
        /// Kept in a field so that the same delegate instance can be removed from the position push
        /// event on close.
        /// </summary>
        EventHandler<List<Position>> positionHandler;
        Font DescriptFont = FontCommon.TextFont,
        TxtFont = FontCommon.TextFont;
        Brush DescrptBrush = BrushCommon.LabelBrush2,
        TxtBrush = new SolidBrush(Style.CmptFore),
        ErrorBrush = new SolidBrush(Style.ColorRedZhang),
        ProfitBrush = BrushCommon.FallBrush;
        /// <summary>
        /// X offsets of the label column and the value column used by AddBackground.
        /// </summary>
        int DescriptX = 8, TxtX = 102;

        IFuturesMarketService futuresMarketService;
        ISymbolDataService symbolDataService;
        IConditionService conditionService;

        /// <summary>
        /// 初始化止盈止损弹窗
        /// </summary>
        /// <param name="takeProfitStopLoss">止盈止损模型</param>
        /// <param name="symbolDataService">合约数据服务实例</param>
        public FrmTakeProfitStopLossFutures(GALMEZA.UI.ViewModel.TakeProfitStopLoss takeProfitStopLoss, IConditionService conditionService,
                                           IFuturesMarketService futuresMarketService,
                                           ISymbolDataService symbolDataService)
        {
            // Replaces the model created by the field initializer. Every later calculation reads
            // and writes this caller-supplied instance.
            model = takeProfitStopLoss;
            this.futuresMarketService = futuresMarketService;
            this.symbolDataService = symbolDataService;
            this.conditionService = conditionService;
            InitializeComponent();
            // The static holder is created once, by the first instance, so the remembered spread
            // survives from one dialog to the next.
            if (lastProfitRadio == null)
                lastProfitRadio = new ThreadLocal<decimal>();
            Text = Desc = "止盈止损单";
            ShowIcon = false;
            DescFormat = StringFormats.MiddleLeft;
            Icon = System.Drawing.Icon.FromHandle(VTradePro.App_Code.Resources.ProRes.icon_form_tradeinfo.GetHicon());
            IConImage = icon_form_tradeinfo;
            MinimizeBox = false;
            Size = new Size(236, 328);
            // The risk disclosure overlay stays hidden until BtnRiskTip_Click shows it.
            shadeRiskTip = new ShadeTips(new Size(219, 245), new Point(8, 50)) { Parent = this, Title = "止盈止损单风险揭示" };
            shadeRiskTip.BackColor = Style.FrmBack;
            WebBrowser wb = new WebBrowser()
            {
                Parent = shadeRiskTip,
                Location = new Point(4, 35),
                Size = new Size(shadeRiskTip.Size.Width - 8, shadeRiskTip.Size.Height - 37),
                ScriptErrorsSuppressed = true,
                IsWebBrowserContextMenuEnabled = false,
                WebBrowserShortcutsEnabled = false,
                AllowWebBrowserDrop = false,
                AllowNavigation = false,
                Dock = DockStyle.None,
            };
            // Loads the disclosure page from the application base directory.
            wb.Navigate("file:///" + AppDomain.CurrentDomain.BaseDirectory + @"riskNotifyFutures.html");
            drwTbCtrl = new DrwTabControl(this)
            {
                TabHeigth = 34,
            };
            btnTabTakeProfit = new DrwButton(this)
            {
                Text = "止盈单",
            };
            btnTabTakeProfit.SetStyleToButtonAsPosition();
            btnTabTakeProfit.Click += BtnTabTakeProfit_Click;
            btnTabStopLoss = new DrwButton(this)
            {
                Text = "止损单"
            };
            btnTabStopLoss.SetStyleToButtonAsPosition();
            btnTabStopLoss.Click += BtnTabStopLoss_Click;
            drwTbCtrl.AddTab(btnTabTakeProfit);
            drwTbCtrl.AddTab(btnTabStopLoss);
            controls = new List<AModule>();
            // 初始化委托类型下拉列表
            cbbProfitOrderType = new DrwComboBox<ConditionEntrustType>(this)
            {
                BorderColor = Color.FromArgb(206, 206, 206),        // #CECECE
                IsRoundBorder = true,
                Font = FontCommon.BtnFont,
                DownBoxHight = 30
            };
            // Only one entrust type is offered. SelectedIndex 0 makes it the Value that
            // BtnOrder_ClickAsync puts on the trigger.
            cbbProfitOrderType.Items.Add("对价委托", ConditionEntrustType.RIVAL_PRICE);
            cbbProfitOrderType.BackColor = Color.FromArgb(251, 251, 251);   // #FBFBFB
            cbbProfitOrderType.SelectedIndex = 0;
            // 止盈触发价文本框
            addTbTriggerPrice = new CmptAddTextbox
            {
                ForeColor = Color.FromArgb(51, 51, 51),             // #333333
            };
            addTbTriggerPrice.AddMouseClick += AddTbProfitTriggerPrice_AddMouseClick;
            addTbTriggerPrice.SubMouseClick += AddTbProfitTriggerPrice_SubMouseClickAsync;
            addTbTriggerPrice.TextChanged += AddTbProfitTriggerPrice_TextChanged;
            // 盈利比例文本框
            addTbRadio = new CmptAddTextbox
            {
                ForeColor = Color.FromArgb(235, 40, 50)             // #EB2832
            };
            addTbRadio.AddMouseClick += AddTbProfitRadio_AddMouseClick;
            addTbRadio.SubMouseClick += AddTbProfitRadio_SubMouseClick;
            addTbRadio.TextChanged += AddTbProfitRadio_TextChanged;
            // 价差文本框
            addTbSpread = new CmptAddTextbox
            {
                ForeColor = Color.FromArgb(51, 51, 51),
                Text = "0"
            };
            addTbSpread.AddMouseClick += AddTbSpread_AddMouseClick;
            addTbSpread.SubMouseClick += AddTbSpread_SubMouseClick;
            addTbSpread.TextChanged += AddTbSpread_TextChanged;
            // 数量
            addTbAmount = new CmptAddTextbox
            {
                ForeColor = Color.FromArgb(51, 51, 51)             // #333333
            };
            addTbAmount.AddMouseClick += AddTbProfitAmount_AddMouseClick;
            addTbAmount.SubMouseClick += AddTbProfitAmount_SubMouseClick;
            addTbAmount.TextChanged += AddTbProfitAmount_TextChanged;
            // The dialog opens on the stop-loss tab, which matches InitValueAsync computing the
            // first trigger price from lossGapPrice.
            btnTabStopLoss.Focused = true;
            model.ConditionName = "止损单";
            // InitTextBox later overwrites this colour, and AddBackground sets it again on every
            // paint according to the focused tab.
            addTbRadio.ForeColor = System.Drawing.ColorTranslator.FromHtml("#12BD21");
            // 操作按钮
            btnOrder = new DrwButton(this)
            {
                Text = "下单",
                BackColor = ColorCommon.CrBtnConfirm,
                FocusedBgColor = ColorTranslator.FromHtml("#22A2FA"),      //#22A2FA
            };
            btnOrder.Click += BtnOrder_ClickAsync;
            btnRiskTip = new DrwButton(this);
            btnRiskTip.Text = "风险提示";
            btnRiskTip.BackColor =
            btnRiskTip.FocusedBgColor =
            btnRiskTip.MouseEnteredBgColor = Color.Transparent;
            btnRiskTip.ForeColor =
            btnRiskTip.MouseEnteredFrColor = ColorTranslator.FromHtml("#6A7AAB");
            btnRiskTip.Font =
            btnRiskTip.MouseEnteredFont =
            btnRiskTip.FocusedFont = FontCommon.BtnFontRegular;
            btnRiskTip.TextFormat = StringFormats.MiddleLeft;
            btnRiskTip.Click += BtnRiskTip_Click;
            btnCanel = new DrwButton(this);
            btnCanel.Text = "取消";
            btnCanel.SetStyleToButtonTabNoBack();
            btnCanel.Click += btnCanel_Click;
            // Parents, styles and adds each box to Controls. The placeholder location is replaced
            // on each paint.
            InitTextBox(addTbTriggerPrice);
            InitTextBox(addTbRadio);
            InitTextBox(addTbAmount);
            InitTextBox(addTbSpread);
            // Only drawn modules are listed here. The text boxes are real controls and receive
            // their own mouse events.
            controls.Add(btnTabTakeProfit);
            controls.Add(btnTabStopLoss);
            controls.Add(cbbProfitOrderType);
            controls.Add(btnOrder);
            controls.Add(btnRiskTip);
            controls.Add(btnCanel);
            this.FormClosing += FrmTakeProfitStopLossFutures_FormClosingAsync;
            // InitValueAsync is async void and returns at its first await, so the constructor
            // finishes before tick size, contract size, margin and the price regex are known.
            InitValueAsync();//手动触发一次，保证手动调整触发价时能按照step调整
        }

        private void btnCanel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Detaches the position handler synchronously, then awaits the level-2 unsubscribe. An RPC
        /// failure is logged and does not stop the form from closing.
        /// </summary>
        private async void FrmTakeProfitStopLossFutures_FormClosingAsync(object sender, FormClosingEventArgs e)
        {
            HsTradeFuturesClient.Instance.PositionPush -= positionHandler;
            try
            {
                await futuresMarketService.UnsubscribeAsync(lv2Cert);
            }
            catch (Grpc.Core.RpcException ex)
            {
                GALMEZA.Common.Logs.Logger.Singleton.Error("Lv2退订失败.", ex);
            }
        }

        private void BtnRiskTip_Click(object sender, EventArgs e)
        {
            shadeRiskTip.Show();
        }

        /// <summary>
        /// 盈利触发价监听
        /// </summary>
        private void AddTbProfitTriggerPrice_TextChanged(object sender, EventArgs e)
        {
            // Applies typed text only when it matches the precision pattern and parses. Partial
            // input such as "12." leaves the model unchanged until it becomes valid.
            if (TriggerPriceRegex != null &&
                new Regex(TriggerPriceRegex).Match(addTbTriggerPrice.Text).Success
                && decimal.TryParse(addTbTriggerPrice.Text, out var val))
            {
                model.TriggerPrice = decimal.Parse(addTbTriggerPrice.Text);
                UpdateControlVal();
            }
        }
        /// <summary>
        /// 盈利触发价文本框减一
        /// </summary>
        private void AddTbProfitTriggerPrice_SubMouseClickAsync(object sender, MouseEventArgs e)
        {
            // The model's tick size is a double and is cast to decimal. The sign makes this a
            // one-tick decrease.
            ProfitTriggerPrice((decimal)model.CommodityTickSize * -1);
        }

        /// <summary>
        /// 盈利触发价文本框加一
        /// </summary>
        private void AddTbProfitTriggerPrice_AddMouseClick(object sender, MouseEventArgs e)
        {
            ProfitTriggerPrice((decimal)model.CommodityTickSize);
        }
        /// <summary>
        /// 盈利触发价公共逻辑，增加或减少一个变动价
        /// </summary>
        /// <param name="step">变动价</param>
        private void ProfitTriggerPrice(decimal step)
        {
            // Steps from the parsed box text rather than from model.TriggerPrice. For example,
            // text "3500" with tick 1 gives 3501, and UpdateControlVal then refreshes the ratio
            // and spread boxes from it.
            if (TriggerPriceRegex != null &&
                new Regex(TriggerPriceRegex).Match(addTbTriggerPrice.Text).Success
                && decimal.TryParse(addTbTriggerPrice.Text, out var val))
            {
                val += step;
                model.TriggerPrice = val;
                UpdateControlVal();
            }
        }
        /// <summary>
        /// 盈利比例文本框监听
        /// </summary>
        private void AddTbProfitRadio_TextChanged(object sender, EventArgs e)
        {
            // Accepts -100 to 999.9 with at most one decimal place. RadioToTriggerPrice is called
            // with updateRadio false so that the box being typed in is not rewritten.
            if (InvalidateProfit(addTbRadio.Text)
                && decimal.TryParse(addTbRadio.Text, out var val)
                && val >= MinProfit && val <= MaxProfit)
            {
                if (btnTabTakeProfit.Focused)
                {
                    RadioToTriggerPrice(decimal.Parse(addTbRadio.Text), false);
                }
                else
                {
                    RadioToTriggerPrice(decimal.Parse(addTbRadio.Text), false);
                }
            }
        }
        /// <summary>
        /// 盈利比例减一
        /// </summary>
        private void AddTbProfitRadio_SubMouseClick(object sender, MouseEventArgs e)
        {
            // Ratio buttons move in steps of 0.1 percentage points.
            ProfitRadio(-0.1M);
        }

        /// <summary>
        /// 盈利比例加1
        /// </summary>
        private void AddTbProfitRadio_AddMouseClick(object sender, MouseEventArgs e)
        {
            ProfitRadio(0.1M);
        }

        private void ProfitRadio(decimal step)
        {
            // A result out of range or with extra decimals is dropped. Setting the box text
            // afterwards fires the attached ratio handler, which recomputes the same trigger
            // price.
            if (decimal.TryParse(addTbRadio.Text, out var val))
            {
                val += step;
                if (InvalidateProfit(val.ToString()))
                {
                    RadioToTriggerPrice(val, false);
                    addTbRadio.Text = val.ToString();
                }
            }
        }

        /// <summary>
        /// Converts a profit percentage of the initial margin into a price distance per contract
        /// unit, then adds it to the cost for a buy or subtracts it for a sell. For example, profit
        /// 10, margin 5000, contract size 10 and cost 3500 give 3550 for a buy and 3450 for a sell.
        /// The guard checks the ratio box text, not the profit argument, and a zero ContractSize
        /// makes the decimal division throw.
        /// </summary>
        private void RadioToTriggerPrice(decimal profit, bool updateRadio = true)
        {
            if (InvalidateProfit(addTbRadio.Text))
            {
                if (model.BuyOrSell == "买")
                {
                    model.TriggerPrice = (profit / 100 * (decimal)model.InitMargin) / (decimal)model.ContractSize + model.CostPrice;
                }
                else
                {
                    model.TriggerPrice = (profit / 100 * (decimal)model.InitMargin) / (decimal)model.ContractSize * -1 + model.CostPrice;
                }
                UpdateControlVal(updateRadio);
            }
        }
        /// <summary>
        /// Same distance as RadioToTriggerPrice without the cost price, negated when isProfit is
        /// false. For example, rate 10 with margin 5000 and contract size 10 gives 50. GetGapPrice
        /// passes -CutLoss with false, so a CutLoss of 10 gives -50, which is then negated to 50.
        /// </summary>
        private decimal RadioToSpread(decimal rate, bool isProfit)
        {
            decimal profit = rate / 100 * (decimal)model.InitMargin / (decimal)model.ContractSize;
            if (!isProfit)
            {
                profit = profit * -1;
            }
            return profit;
        }
        /// <summary>
        /// 数量文本框变动监听
        /// </summary>
        private void AddTbProfitAmount_TextChanged(object sender, EventArgs e)
        {
            // The lot count is not checked against PositionCount here. That check happens in
            // SetAmount and at order time.
            if (new Regex(AmountRegex).Match(addTbAmount.Text).Success
                && int.TryParse(addTbAmount.Text, out var val))
            {
                model.Lots = val;
                UpdateControlVal();
            }
        }
        /// <summary>
        /// 数量文本框减一
        /// </summary>
        private void AddTbProfitAmount_SubMouseClick(object sender, MouseEventArgs e)
        {
            SetAmount(-1);
        }

        /// <summary>
        /// 数量文本框加一
        /// </summary>
        private void AddTbProfitAmount_AddMouseClick(object sender, MouseEventArgs e)
        {
            SetAmount(1);
        }

        /// <summary>
        /// Keeps lots within 1 to PositionCount. For example, with PositionCount 3 and text "3",
        /// pressing plus gives 4, which is rejected. Passing false leaves the ratio box as it is.
        /// </summary>
        private void SetAmount(int amountStep)
        {
            if (int.TryParse(addTbAmount.Text, out var val))
            {
                val += amountStep;
                if (val >= 1 && val <= PositionCount)
                {
                    model.Lots = val;
                    UpdateControlVal(false);
                }
            }
        }

        /// <summary>
        /// 价差文本框变动监听
        /// </summary>
        private void AddTbSpread_TextChanged(object sender, EventArgs e)
        {
            // A typed spread is an absolute price distance, not a number of ticks, and is applied
            // through SpreadToTriggerPrice.
            if (new Regex(AmountRegex).Match(addTbSpread.Text).Success
                && int.TryParse(addTbSpread.Text, out var val))
            {
                SpreadToTriggerPrice(val);
                UpdateControlVal();
            }
        }

        /// <summary>
        /// 价差文本框减1
        /// </summary>
        private void AddTbSpread_SubMouseClick(object sender, MouseEventArgs e)
        {
            SetSpread(-1 * model.CommodityTickSize);
        }

        /// <summary>
        /// 价差文本框加一
        /// </summary>
        private void AddTbSpread_AddMouseClick(object sender, MouseEventArgs e)
        {
            SetSpread(model.CommodityTickSize);
        }
        /// <summary>
        /// Works in double and ignores results below zero. For example, tick 0.2 and text "0" give
        /// 0.2. The text handler is detached while the box is written so that the new text is not
        /// parsed a second time.
        /// </summary>
        private void SetSpread(double addStepSpread)
        {
            if (double.TryParse(addTbSpread.Text, out var val))
            {
                val += addStepSpread;
                if (val >= 0)
                {
                    addTbSpread.TextChanged -= AddTbSpread_TextChanged;
                    addTbSpread.Text = val.ToString();
                    addTbSpread.TextChanged += AddTbSpread_TextChanged;
                    SpreadToTriggerPrice((decimal)val);
                    UpdateControlVal();
                }
            }
        }
        /// <summary>
        /// The focused tab and the position side choose the direction. For a buy, the stop-loss
        /// sits below cost and the take-profit above it; a sell is the reverse. For example, cost
        /// 3500 with spread 20 gives a buy stop-loss of 3480 and a buy take-profit of 3520.
        /// </summary>
        private void SpreadToTriggerPrice(decimal spread)
        {
            if (btnTabStopLoss.Focused)
            {
                if (model.BuyOrSell.Equals("买"))//卖出止损盈
                {
                    model.TriggerPrice = model.CostPrice - spread;
                }
                else
                {
                    model.TriggerPrice = model.CostPrice + spread;
                }
            }
            else
            {
                if (model.BuyOrSell.Equals("买"))//卖出止损盈
                {
                    model.TriggerPrice = model.CostPrice + spread;
                }
                else
                {
                    model.TriggerPrice = model.CostPrice - spread;
                }
            }
            UpdateControlVal();
        }
        /// <summary>
        /// Order matters here. Contract data must arrive before any ratio or spread conversion, the
        /// regex must exist before input is accepted, and the gaps are set before the first UI
        /// refresh. The level-2 subscription comes last.
        /// </summary>
        private async void InitValueAsync()
        {
            marketSymbol = model.Symbol.Replace(" ", "");
            var futures = await futuresMarketService.RequestFutureInfoAsync(marketSymbol);
            model.CommodityTickSize = futures.CommodityTickSize;
            model.ContractSize = futures.ContractSize;
            model.InitMargin = futures.InitialMargin;
            PositionCount = model.Lots;
            // Matches the symbol as stored on the model, with spaces, unlike marketSymbol. The
            // handler only writes PositionCount.
            Action<object, List<Position>> PositionAction = (_, positions) =>
            {
                var pos = positions.FirstOrDefault(m => m.Symbol == model.Symbol);
                if (pos != null)
                {
                    PositionCount = pos.Volume;
                }
            };
            positionHandler = new EventHandler<List<Position>>(PositionAction);
            HsTradeFuturesClient.Instance.PositionPush += positionHandler;
            priceRadis = model.Radis;
            model.TriggerPrice = Math.Ceiling(model.CostPrice);
            addTbAmount.Text = model.Lots.ToString();
            // Both tabs start from the last submitted spread. On the first use on a thread this is
            // 0, which puts the trigger at the cost price.
            profitGapPrice = lossGapPrice = lastProfitRadio.Value;
            SpreadToTriggerPrice(lossGapPrice);//默认是止损，设置初始止损价
            // Per-symbol stored settings, when present, replace the loss and profit gaps. A
            // spread-type loss setting also resets the trigger price.
            GetGapPrice();
            UpdateControlVal();
            await SubscribeLv2Async();
        }

        /// <summary>
        /// 更新界面显示的数值
        /// </summary>
        /// <param name="updateRadio">true:使用TriggerPrice更新比例和价差；false:不更新</param>
        private void UpdateControlVal(bool updateRadio = true)
        {
            if (InvokeRequired)
            {
                Invoke(new System.Action(() =>
                {
                    ActUpdateUI();
                }));
            }
            else
            {
                ActUpdateUI();
            }
            Invalidate();
            void ActUpdateUI()
            {
                // All four text handlers are detached while the boxes are written so the
                // assignments do not recurse, and they are reattached at the end.
                addTbTriggerPrice.TextChanged -= AddTbProfitTriggerPrice_TextChanged;
                addTbRadio.TextChanged -= AddTbProfitRadio_TextChanged;
                addTbAmount.TextChanged -= AddTbProfitAmount_TextChanged;
                addTbSpread.TextChanged -= AddTbSpread_TextChanged;
                addTbTriggerPrice.Text = model.TriggerPriceString;
                if (updateRadio)
                {
                    if (btnTabTakeProfit.Focused)
                    {
                        // Truncates toward zero to one decimal place: 12.37 becomes 12.3 and -5.68
                        // becomes -5.6.
                        addTbRadio.Text = (Math.Truncate(decimal.Parse(model.ProfitRatioFutures) * 10) / 10).ToString();
                    }
                    else
                    {
                        addTbRadio.Text = (Math.Truncate(decimal.Parse(model.ProfitRatioFutures) * 10) / 10).ToString();

                    }
                }
                addTbAmount.Text = model.Lots.ToString();
                // Rounds the price distance up to a tick multiple before taking the absolute
                // value. For example, trigger 3507, cost 3500 and tick 5 give 7/5 = 1.4, rounded
                // up to 2, so the spread is 10. A trigger of 3493 gives -1.4, rounded up to -1, so
                // the spread is 5.
                decimal spread = Math.Abs(Math.Ceiling((model.TriggerPrice - model.CostPrice) / (decimal)model.CommodityTickSize) * (decimal)model.CommodityTickSize);
                addTbSpread.Text = spread.ToString();
                // Stores the spread in the gap of the focused tab, so switching away and back
                // restores it.
                if (btnTabTakeProfit.Focused)
                {
                    profitGapPrice = spread;
                }
                else
                {
                    lossGapPrice = spread;
                }

                addTbAmount.TextChanged += AddTbProfitAmount_TextChanged;
                addTbTriggerPrice.TextChanged += AddTbProfitTriggerPrice_TextChanged;
                addTbSpread.TextChanged += AddTbSpread_TextChanged;
                addTbRadio.TextChanged += AddTbProfitRadio_TextChanged;
            }
        }

        /// <summary>
        /// 下单按钮监听
        /// </summary>
        private async void BtnOrder_ClickAsync(object sender, EventArgs e)
        {
            // Clears the old error state first. The nested checks then stop at the first failure:
            // trigger format, ratio, amount format, amount within the position, and finally the
            // trigger against the best quote.
            InitBorderColor();
            ErrorTipString = "";

            // Refreshes the tick size from the market service before validating.
            var future = await futuresMarketService.RequestFutureInfoAsync(marketSymbol);
            model.CommodityTickSize = future.CommodityTickSize;
            if (TriggerPriceRegex != null && new Regex(TriggerPriceRegex).Match(addTbTriggerPrice.Text).Success && !string.IsNullOrEmpty(addTbTriggerPrice.Text))
            {
                if (InvalidateProfit(addTbRadio.Text) && !string.IsNullOrEmpty(addTbRadio.Text))
                {
                    if (new Regex(AmountRegex).Match(addTbAmount.Text).Success
                            && decimal.TryParse(addTbAmount.Text, out var amount)
                            && !string.IsNullOrEmpty(addTbAmount.Text))
                    {
                        if (amount <= PositionCount)
                        {
                            // A buy position is compared with the best bid and a sell with the
                            // best ask. For example, a buy take-profit must be at or above the
                            // bid, so with a bid of 3500 a trigger of 3490 is rejected.
                            decimal lv2Price = model.BuyOrSell == "买" ? Lv2BuyPrice : Lv2SellPrice;
                            SideType orderSide = model.BuyOrSell == "买" ? SideType.Buy : SideType.Sell;
                            if (decimal.TryParse(addTbTriggerPrice.Text, out var price))
                            {
                                if (btnTabTakeProfit.Focused)
                                {
                                    if (!(price >= lv2Price && orderSide == SideType.Buy || price <= lv2Price && orderSide == SideType.Sell))
                                    {
                                        ErrorTipString = "输入的委托价格不在正确区间内";
                                        ChangeErrorColor(addTbTriggerPrice);
                                    }
                                }
                                else
                                {
                                    if (!(price <= lv2Price && orderSide == SideType.Buy || price >= lv2Price && orderSide == SideType.Sell))
                                    {
                                        ErrorTipString = "输入的委托价格不在正确区间内";
                                        ChangeErrorColor(addTbTriggerPrice);
                                    }
                                }

                            }
                            else
                            {
                                ErrorTipString = "输入的委托价格有误";
                                ChangeErrorColor(addTbTriggerPrice);
                            }
                        }
                        else
                        {
                            ErrorTipString = "输入的数量大于当前持仓数量";
                            ChangeErrorColor(addTbAmount);
                        }
                    }
                    else
                    {
                        ErrorTipString = "输入的数量有误";
                        ChangeErrorColor(addTbAmount);
                    }
                }
                else
                {
                    ErrorTipString = btnTabStopLoss.Focused ? "输入的亏损比例有误" : "输入的盈利比例有误";
                    ChangeErrorColor(addTbRadio);
                }
            }
            else
            {
                ErrorTipString = "输入的委托价格有误";
                ChangeErrorColor(addTbTriggerPrice);
            }
            // Any error aborts the order and repaints so that the message and the red borders
            // show.
            if (ErrorTipString != "")
            {
                Invalidate();
                return;
            }
            var direction = model.BuyOrSell == "买" ? GALMEZA.Service.Trade.Abstract.TradeDirection.BUY : GALMEZA.Service.Trade.Abstract.TradeDirection.SELL;
            var trigger = new GALMEZA.Service.Trade.Abstract.FuturesTosTrigger();
            trigger.Symbol = model.Symbol.Replace(" ", "");
            // Uses the model's formatted trigger price rather than the raw box text.
            trigger.TriggerPrice = decimal.Parse(model.TriggerPriceString);
            trigger.Type = cbbProfitOrderType.Value;
            if (btnTabStopLoss.Focused)
            {
                // The focused tab chooses between stop-loss and take-profit. The returned ID is
                // stored on the model for the caller, which also reads DialogResult OK.
                model.ID = conditionService.StopLoss(trigger.Symbol, model.Volume, model.Lots, model.CostPrice, direction, trigger, decimal.Parse(addTbRadio.Text));
            }
            else
            {
                model.ID = conditionService.TakeProfit(trigger.Symbol, model.Volume, model.Lots, model.CostPrice, direction, trigger, decimal.Parse(addTbRadio.Text));
            }
            DialogResult = DialogResult.OK;
            // Remembers the submitted spread as the starting gap for the next dialog on this
            // thread.
            lastProfitRadio.Value = decimal.Parse(addTbSpread.Text);
            model.OrderTime = DateTime.Now;
            Close();
        }

        /// <summary>
        /// Restores the normal border colour, including the focused one, on all four boxes.
        /// </summary>
        private void InitBorderColor()
        {
            addTbRadio.BorderColor = addTbRadio.FocusBorderColor = rightBorderColor;
            addTbTriggerPrice.BorderColor = addTbTriggerPrice.FocusBorderColor = rightBorderColor;
            addTbSpread.BorderColor = addTbSpread.FocusBorderColor = rightBorderColor;
            addTbAmount.BorderColor = addTbAmount.FocusBorderColor = rightBorderColor;
        }
        /// <summary>
        /// 将文本框的边框设置为错误颜色
        /// </summary>
        /// <param name="txt"></param>
        private void ChangeErrorColor(DefTextBox txt)
        {
            // Sets both the normal and the focused border, so the error colour stays visible while
            // the box has focus.
            txt.BorderColor = txt.FocusBorderColor = errorBorderColor;
        }

        /// <summary>
        /// Seeds the best bid and ask from a snapshot, then subscribes so that each push replaces
        /// them. A side that has no rank-1 entry keeps its previous price. The handle returned by
        /// the subscription is stored in lv2Cert for the unsubscribe on close.
        /// </summary>
        private async global::System.Threading.Tasks.Task SubscribeLv2Async()
        {
            var symbol = model.Symbol.Replace(" ", "");
            IEnumerable<GALMEZA.FutureMarket.Protubuf.Level2> lv2s = futuresMarketService.RequestLevel2(symbol);
            Action<IEnumerable<GALMEZA.FutureMarket.Protubuf.Level2>> changeSideFunc = new Action<IEnumerable<GALMEZA.FutureMarket.Protubuf.Level2>>(lv2Lst =>
            {
                var buy = lv2Lst.FirstOrDefault(m => m.Rank == 1 && m.Side == SideType.Buy);
                if (buy != null)
                {
                    Lv2BuyPrice = (decimal)buy.Price;
                }

                var sell = lv2Lst.FirstOrDefault(m => m.Rank == 1 && m.Side == SideType.Sell);
                if (sell != null)
                {
                    Lv2SellPrice = (decimal)sell.Price;
                }
            });
            changeSideFunc(lv2s);
            lv2Cert = await futuresMarketService.SubscribeLevel2Async(new Level2Subscribe(new Level2Subscribe.Level2PushCallBack((string code, GALMEZA.FutureMarket.Protubuf.PushLevel2 data) =>
            {
                lv2s = data.Items;
                changeSideFunc(lv2s);
            }), lv2Cert, new string[] { symbol }));
        }

        /// <summary>
        /// Restores the remembered take-profit gap into the trigger price and switches the
        /// estimated-amount brush before repainting.
        /// </summary>
        private void BtnTabTakeProfit_Click(object sender, EventArgs e)
        {
            model.ConditionName = "止盈单";
            btnTabTakeProfit.Focused = true;
            btnTabStopLoss.Focused = false;
            ProfitBrush = BrushCommon.RiseBrush;
            SpreadToTriggerPrice(profitGapPrice);
            Invalidate();
        }
        /// <summary>
        /// Mirrors the take-profit click using the stop-loss gap and brush.
        /// </summary>
        private void BtnTabStopLoss_Click(object sender, EventArgs e)
        {
            model.ConditionName = "止损单";
            btnTabStopLoss.Focused = true;
            btnTabTakeProfit.Focused = false;
            ProfitBrush = BrushCommon.FallBrush;
            SpreadToTriggerPrice(lossGapPrice);
            Invalidate();
        }

        /// <summary>
        /// Reads stored trade settings for the symbol. A spread-type loss is used directly, and a
        /// percent-type loss is converted through RadioToSpread. Both also set the trigger, because
        /// the stop-loss tab is focused at startup. The profit gap is only stored and takes effect
        /// when the take-profit tab is clicked. Unmatched setting types leave the gaps as they
        /// were.
        /// </summary>
        private void GetGapPrice()
        {
            if (FtTradesData.TryGetTradeInfo(marketSymbol, out var ftTradeInfo) && ftTradeInfo != null)
            {
                switch (ftTradeInfo.LossType)
                {
                    case FtPriceType.Spread:
                        lossGapPrice = (decimal)ftTradeInfo.CutLoss;
                        SpreadToTriggerPrice(lossGapPrice);//止损单
                        break;
                    case FtPriceType.AmountPercent:
                        lossGapPrice = RadioToSpread(-(decimal)ftTradeInfo.CutLoss, false);
                        RadioToTriggerPrice(-(decimal)ftTradeInfo.CutLoss, false);//止损单
                        break;
                }
                switch (ftTradeInfo.ProfitType)
                {
                    case FtPriceType.Spread:
                        profitGapPrice = (decimal)ftTradeInfo.TarProfit;
                        break;
                    case FtPriceType.AmountPercent:
                        profitGapPrice = RadioToSpread((decimal)ftTradeInfo.TarProfit, true);
                        break;
                }
            }
        }

        /// <summary>
        /// Applies the shared look, parent and Controls membership. The location is a placeholder,
        /// because AddBackground positions each box on every paint.
        /// </summary>
        private void InitTextBox(CmptAddTextbox txt)
        {
            txt.BackColor = ColorCommon.CrFormBack;
            txt.Font = FontCommon.BtnFontRegular;
            txt.Visible = true;
            txt.BorderPositon = DefTextBox.BorderPos.All;
            txt.BorderColor = ColorCommon.CrComboBorder2;
            txt.Parent = this;
            txt.ImgAdd = ProRes.img_textbox_add;
            txt.ImgSub = ProRes.img_textbox_sub;
            txt.ImgBgColor = ColorCommon.CrFormBack;
            txt.PaddingEx = new Padding(28, 5, 28, 0);
            txt.ForeColor = FontColorCommon.CrLableText3;
            txt.TabIndex = 1;
            txt.Location = new Point(100, 100);
            txt.TextAlign = HorizontalAlignment.Center;
            Controls.Add(txt);
        }

        /// <summary>
        /// Paints the tabs, labels, values, text boxes and buttons at fixed coordinates. While an
        /// error is shown, the buttons move down 15 pixels, matching the height change in
        /// ErrorTipString, and the message is centred 21 pixels above the order button.
        /// </summary>
        protected override void AddBackground(Graphics g)
        {
            Rectangle rect = ClientRectangle;
            rect.Y += 30;
            this.btnTabTakeProfit.Draw(g, new Rectangle(2, 34, 115, 26));
            this.btnTabStopLoss.Draw(g, new Rectangle(119, 34, 115, 27));
            g.FillRectangle(new SolidBrush(Style.CmptBack), new RectangleF(2, 60, 232, 264 - 40));
            string ProfitString = btnTabStopLoss.Focused ? "亏损" : "盈利";
            Color profitTextColor = btnTabStopLoss.Focused ? FontColorCommon.CrLableTextFall : FontColorCommon.CrLableTextRise;
            addTbRadio.ForeColor = profitTextColor;

            int gap = 32;
            g.DrawString("名称:", DescriptFont, DescrptBrush, DescriptX, 68);
            g.DrawString("合约:", DescriptFont, DescrptBrush, DescriptX, 100);
            int pos = 132;
            g.DrawString("触发价:", DescriptFont, DescrptBrush, DescriptX, pos);
            g.DrawString(ProfitString + "比例(%):", DescriptFont, DescrptBrush, DescriptX, pos + gap);
            // Shifts the lower labels down by one pixel.
            pos++;
            g.DrawString("价差:", DescriptFont, DescrptBrush, DescriptX, pos + 2 * gap);
            g.DrawString("数量:", DescriptFont, DescrptBrush, DescriptX, pos + 3 * gap);
            g.DrawString("预计" + ProfitString + "金额:", DescriptFont, DescrptBrush, DescriptX, pos + 4 * gap);
            g.DrawString(model.Name, TxtFont, TxtBrush, TxtX, 68);
            g.DrawString(model.Symbol, TxtFont, TxtBrush, TxtX, 100);
            addTbTriggerPrice.Draw(new Rectangle(TxtX, 127, 124, 26));
            addTbRadio.Draw(new Rectangle(TxtX, 159, 124, 26));
            addTbSpread.Draw(new Rectangle(TxtX, 191, 124, 26));
            addTbAmount.Draw(new Rectangle(TxtX, 223, 124, 26));
            g.DrawString(model.ProfitAmount, FontCommon.TextFontBold, ProfitBrush, new PointF(TxtX, pos + 4 * gap));
            // 如果输入有误，显示对应错误提示
            if (!string.IsNullOrEmpty(ErrorTipString))
            {
                g.DrawImage(ProRes.icon_risk_info, new Rectangle(8, 313, 16, 16));
                btnRiskTip.Draw(g, new Rectangle(28, 313, 60, 16));
                btnOrder.Draw(g, new Rectangle(100, 308, 60, 26));
                btnCanel.Draw(g, new Rectangle(168, 308, 60, 26));
                Font btnFont = Style.Font12;
                var size = g.MeasureString(ErrorTipString, btnFont);
                float x = rect.Width / 2 - size.Width / 2;
                g.DrawString(ErrorTipString, btnFont, ErrorBrush, new PointF(x, btnOrder.ClientRectangle.Top - 21));
            }
            else
            {
                g.DrawImage(ProRes.icon_risk_info, new Rectangle(8, 298, 16, 16));
                btnRiskTip.Draw(g, new Rectangle(28, 298, 60, 16));
                btnOrder.Draw(g, new Rectangle(100, 293, 60, 26));
                btnCanel.Draw(g, new Rectangle(168, 293, 60, 26));
            }
        }

        /// <summary>
        /// Presses on drawn modules are consumed here, so the base form never handles them.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (controls.FindIndex(btn => btn.ClientRectangle.Contains(e.Location)) > -1)
            {
                return;
            }
            base.OnMouseDown(e);
        }
        /// <summary>
        /// Returns true only for a decimal from -100 to 999.9 with at most one decimal digit. For
        /// example, "12.5" and "-100" pass, while "12.55", "1000" and empty text fail.
        /// </summary>
        private bool InvalidateProfit(string msg)
        {
            if (decimal.TryParse(msg, out var val) && msg.Split('.') is var b && b.Count() == 2 && b[1].Length > 1)
            {
                return false;
            }
            if (decimal.TryParse(msg, out var val1)
                && val1 >= MinProfit && val1 <= MaxProfit)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Disposes the designer container, if one exists, before the base form releases its own
        /// resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Text = "FrmTakeProfitStopLossFutures";
        }

        #endregion
    }
}
