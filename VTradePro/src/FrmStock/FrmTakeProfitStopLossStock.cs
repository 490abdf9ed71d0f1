/*
 * Shows a dialog in which the user sets a take-profit or stop-loss condition for one held position
 * and submits it to the condition service. The constructor asks the market singleton for L2
 * quotes, position and basic data, builds the painted controls, and calls InitValue to seed the
 * trigger price from the cost price and the last ratio submitted on this thread. Three add/sub
 * text boxes (trigger price, ratio, amount) write into the shared model. Each change is then
 * written back to all boxes through UpdateControlVal, which detaches the TextChanged handlers
 * while it does so. Price steps snap to the tick of a band taken from PriceUnitInfos. The order
 * button checks every field, the side of the price and tick alignment, then calls StopLoss or
 * TakeProfit and closes.
 */
using GALMEZA.Service;
using GALMEZA.Service.Market;
using GALMEZA.Service.Market.StockMarket;
using GALMEZA.Service.Model;
using GALMEZA.Service.Storage;
using GALMEZA.Service.Storage.Model;
using GALMEZA.Service.Trade.Abstract;
using GALMEZA.Service.VTrade;
using GALMEZA.StockLibrary;
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Controls;
using GALMEZA.UI.Core.Forms;
using GALMEZA.UI.ViewModel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using VTradePro.App_Code.Resources;
using VTradePro.UI.Component;
namespace VTradePro.FrmStock
{
    /// <summary>
    /// Inherits NoBorderForm. The tab, order, cancel and risk buttons are painted in AddBackground
    /// with fixed rectangles rather than laid out as child controls, and the active tab is read
    /// from the two tab buttons' Focused flags.
    /// </summary>
    public class FrmTakeProfitStopLossStock : NoBorderForm
    {
        private DrwButton btnTabTakeProfit;
        private DrwButton btnTabStopLoss;
        private DrwButton btnOrder;
        private DrwButton btnCanel;
        private DrwButton btnRiskTip;

        private DrwComboBox<ConditionEntrustType> cbbProfitOrderType;

        private CmptAddTextbox addTbTriggerPrice;
        private CmptAddTextbox addTbRadio;
        private CmptAddTextbox addTbAmount;
        private ShadeTips shadeRiskTip;
        private DrwTabControl drwTbCtrl;

        /// <summary>
        /// Border colours swapped by ChangeErrorColor and InitBorderColor to mark which field
        /// failed validation.
        /// </summary>
        private Color errorBorderColor = global::UI.Style.Common.FontColorCommon.CrLableError;
        private Color rightBorderColor = global::UI.Style.Common.ColorCommon.CrComboBorder2;
        List<AModule> controls;
        /// <summary>
        /// Accepts an optional minus, digits and an optional fractional part, so partial input such
        /// as "12." matches.
        /// </summary>
        string TriggerPriceRegex = @"^-?\d+\.?\d*$";
        /// <summary>
        /// Lot size from the basic data. It stays 1 until GetStockBasic finds the symbol, and it is
        /// the step of the amount box and the divisor that order amounts must be a multiple of.
        /// </summary>
        int stepAmount = 1;
        decimal stepSpread = 1;
        /// <summary>
        /// A positive integer with no leading zero, so "0" and "012" fail.
        /// </summary>
        const string AmountRegex = @"^[1-9]\d*$";
        /// <summary>
        /// Upper bound for the amount. It starts at model.Lots and is replaced by the position's
        /// Volume whenever a position message or push names this symbol.
        /// </summary>
        int MaxCount = 1;
        /// <summary>
        /// Subscription handle returned by SubscribeMsg. FormClosing passes it to UnsubscribMsg.
        /// </summary>
        ISubscribeCert l2Cert;
        /// <summary>
        /// Kept in a field so FormClosing can detach the same delegate that InitValue attached to
        /// PositionPush.
        /// </summary>
        EventHandler<List<Position>> positionHandler;
        GALMEZA.UI.ViewModel.TakeProfitStopLoss model;
        IConditionService conditionService;
        IMarketMsg market;
        ISymbolDataService symbolDataService { get; set; }
        private System.ComponentModel.IContainer components;

        private GALMEZA.Service.Storage.Model.CodeType codeType { get; set; }

        /// <summary>
        /// Static and thread-local, so every instance opened on the same thread shares the last
        /// ratio that was submitted. Its Value is 0 until an order is placed.
        /// </summary>
        static ThreadLocal<decimal> lastProfitRadio { get; set; }

        /// <summary>
        /// Accepted range of the ratio in InvalidateProfit is MinProfit to MaxProfit inclusive,
        /// with at most one decimal.
        /// </summary>
        private static readonly decimal MaxProfit = 999.9M;

        private static readonly decimal MinProfit = -100.0M;
        /// <summary>
        /// Static, so UpdateControlVal calls from all open instances of this form are serialized on
        /// the one object.
        /// </summary>
        private static object Lock = new object();
        private bool ShowErrorTip { get; set; }
        private string _ErrorTipString = "";
        /// <summary>
        /// Setting a non-empty message grows the form by 15 px (296 to 311) so AddBackground can
        /// fit the error line above the buttons, and clearing it shrinks the form back.
        /// </summary>
        private string ErrorTipString
        {
            get { return _ErrorTipString; }
            set
            {
                // An unchanged value returns early, so repeated clears on each order click do not
                // resize the form.
                if (_ErrorTipString == value)
                {
                    return;
                }

                _ErrorTipString = value;
                if (!string.IsNullOrEmpty(value))
                {
                    this.Size = new Size(236, 311);
                }
                else
                {
                    this.Size = new Size(236, 296);
                }
            }
        } 
        decimal curPrice;
        PriceUnitInfo priceUnitInfo;
        decimal spreadLevel;
        float currentLv2SellPrice { get; set; }  // 当前盘口 卖委托价
        float currentLv2BuyPrice  { get; set; }  // 当前盘口 买委托价

        Font DescriptFont = global::UI.Style.Common.FontCommon.TextFont;
        Font TxtFont = global::UI.Style.Common.FontCommon.TextFont;
        Brush DescrptBrush = global::UI.Style.Common.BrushCommon.LabelBrush2;
        Brush TxtBrush = new SolidBrush(Style.CmptFore);
        Brush ErrorBrush = new SolidBrush(Style.ColorRedZhang);
        Brush ProfitBrush = global::UI.Style.Common.BrushCommon.FallBrush;
        int DescriptX = 8;
        int TxtX = 8 + 94;

        /// <summary>
        /// Construction order matters: InitializeComponent resets Text and size, the text boxes
        /// must exist before InitTextBox, and InitValue comes last because it writes into those
        /// boxes.
        /// </summary>
        public FrmTakeProfitStopLossStock(ISymbolDataService symbolDataService,
            TakeProfitStopLoss takeProfitStopLoss,
            IConditionService conditionService)
        {
            // One GetMsg fetches the latest L2 snapshot and the position list once, and
            // SubscribeMsg keeps ReceiveL2 fed with later L2 updates until the form closes.
            market = GALMEZA.Service.Market.StockMarket.HsMarket.Instance;
            // 取L2行情（仅取最新转发）
            market.GetMsg(GetL2, MarketType.HK, takeProfitStopLoss.Symbol, MsgType.L2);
            market.GetMsg(RecievePosition, MarketType.HK, takeProfitStopLoss.Symbol, MsgType.Position);
            l2Cert = market.SubscribeMsg(ReceiveL2, MarketType.HK, takeProfitStopLoss.Symbol, MsgType.L2, l2Cert);
            model = takeProfitStopLoss;
            this.conditionService = conditionService;
            this.symbolDataService = symbolDataService;
            this.FormClosing += FrmTakeProfitStopLossStock_FormClosing;
            InitializeComponent();
            // Created only on the first construction. Later instances reuse the same static holder
            // and keep each thread's last ratio.
            if (lastProfitRadio == null)
            {
                lastProfitRadio = new ThreadLocal<decimal>();
            }
            this.Text = this.Desc = "止盈止损单";
            this.ShowIcon = false;
            this.DescFormat = global::UI.Style.Common.StringFormats.MiddleLeft;
            this.Icon = System.Drawing.Icon.FromHandle(ProRes.icon_form_tradeinfo.GetHicon());
            IConImage = ProRes.icon_form_tradeinfo;
            MinimizeBox = false;
            this.Size = new System.Drawing.Size(236, 296);

            // Overlay with the risk notice. It is shown by the risk button and placed over the
            // input area.
            shadeRiskTip = new ShadeTips(new System.Drawing.Size(219, 213), new System.Drawing.Point(8, 50))
            {
                Parent = this,
                Title = "止盈止损单风险揭示",
            };
            this.shadeRiskTip.BackColor = GALMEZA.UI.Core.Style.FrmBack;
            WebBrowser wbRiskNotice = new WebBrowser()
            {
                Parent = shadeRiskTip,
                Location = new System.Drawing.Point(4, 35),
                Size = new System.Drawing.Size(shadeRiskTip.Size.Width - 8, shadeRiskTip.Size.Height - 37)
            };
            wbRiskNotice.ScriptErrorsSuppressed = true;
            wbRiskNotice.IsWebBrowserContextMenuEnabled = false;
            wbRiskNotice.WebBrowserShortcutsEnabled = false;
            wbRiskNotice.AllowWebBrowserDrop = false;
            // With navigation and shortcuts disabled, the embedded browser only displays the local
            // notice page.
            wbRiskNotice.AllowNavigation = false;


            wbRiskNotice.Dock = System.Windows.Forms.DockStyle.None;
            // Loads riskNotify.html from the application base directory.
            wbRiskNotice.Navigate("file:///" + AppDomain.CurrentDomain.BaseDirectory + "riskNotify.html");

            // 切换组合框
            this.drwTbCtrl = new DrwTabControl(this)
            {
                TabHeigth = 34,
                TabsBackColor = Color.Empty,
                BackColor = Color.Empty
            };

            this.btnTabTakeProfit = new DrwButton(this) { Text = "止盈单" };
            GALMEZA.UI.Core.Style.SetStyleToButtonAsPosition(btnTabTakeProfit);
            btnTabTakeProfit.Click += BtnTabTakeProfit_Click;
            this.btnTabStopLoss = new DrwButton(this) { Text = "止损单" };
            GALMEZA.UI.Core.Style.SetStyleToButtonAsPosition(btnTabStopLoss);
            btnTabStopLoss.Click += BtnTabStopLoss_Click;
            this.drwTbCtrl.AddTab(btnTabTakeProfit);
            this.drwTbCtrl.AddTab(btnTabStopLoss);

            // Painted controls whose areas OnMouseDown keeps from reaching the base form's mouse
            // handling.
            controls = new List<AModule>();
            this.cbbProfitOrderType = new DrwComboBox<ConditionEntrustType>(this)
            {
                BorderColor = System.Drawing.ColorTranslator.FromHtml("#CECECE"),
                IsRoundBorder = true, //是否设置圆角
                Font = global::UI.Style.Common.FontCommon.BtnFont,
                DownBoxHight = 30 //下拉列表高度
            };

            this.cbbProfitOrderType.Items.Add("对价委托", ConditionEntrustType.RIVAL_PRICE);
            this.cbbProfitOrderType.BackColor = ColorTranslator.FromHtml("#FBFBFB");
            this.cbbProfitOrderType.SelectedIndex = 0;

            this.addTbTriggerPrice = (new CmptAddTextbox()
            {
                ForeColor = Color.FromArgb(51, 51, 51),
            });
            this.addTbTriggerPrice.AddMouseClick += AddTbProfitTriggerPrice_AddMouseClick;
            this.addTbTriggerPrice.SubMouseClick += AddTbProfitTriggerPrice_SubMouseClickAsync;
            this.addTbTriggerPrice.TextChanged += AddTbProfitTriggerPrice_TextChanged;

            this.addTbRadio = (new CmptAddTextbox()
            {
                ForeColor = Color.FromArgb(235, 40, 50),
            });
            this.addTbRadio.AddMouseClick += AddTbProfitRadio_AddMouseClick;
            this.addTbRadio.SubMouseClick += AddTbProfitRadio_SubMouseClick;
            this.addTbRadio.TextChanged += AddTbProfitRadio_TextChanged;

            this.addTbAmount = (new CmptAddTextbox()
            {
                ForeColor = Color.FromArgb(51, 51, 51),
            });
            this.addTbAmount.AddMouseClick += AddTbProfitAmount_AddMouseClick;
            this.addTbAmount.SubMouseClick += AddTbProfitAmount_SubMouseClick;
            this.addTbAmount.TextChanged += AddTbProfitAmount_TextChanged;


            // The stop-loss tab is active at start, which matches ProfitBrush's initial FallBrush
            // and the green ratio colour.
            btnTabStopLoss.Focused = true;
            model.ConditionName = "止损单";
            this.addTbRadio.ForeColor = System.Drawing.ColorTranslator.FromHtml("#12BD21");

            this.btnOrder = new DrwButton(this)
            {
                Text = "下单",
                BackColor = global::UI.Style.Common.ColorCommon.CrBtnConfirm,
                FocusedBgColor = ColorTranslator.FromHtml("#22A2FA"),

            };
            this.btnOrder.Click += BtnOrder_ClickAsync;

            this.btnRiskTip = new DrwButton(this);
            this.btnRiskTip.Text = "风险提示";
            this.btnRiskTip.BackColor = btnRiskTip.MouseEnteredBgColor
                = btnRiskTip.FocusedBgColor = Color.Transparent;
            this.btnRiskTip.ForeColor = this.btnRiskTip.MouseEnteredFrColor = ColorTranslator.FromHtml("#6A7AAB");
            this.btnRiskTip.Font = this.btnRiskTip.MouseEnteredFont = this.btnRiskTip.FocusedFont = global::UI.Style.Common.FontCommon.BtnFontRegular;
            this.btnRiskTip.TextFormat = global::UI.Style.Common.StringFormats.MiddleLeft;
            this.btnRiskTip.Click += BtnRiskTip_Click;


            this.btnCanel = new DrwButton(this) { Text = "取消" };
            GALMEZA.UI.Core.Style.SetStyleToButtonTabNoBack(btnCanel);
            this.btnCanel.Click += btnCanel_Click;


            // Shared styling and parenting for the three boxes. Their real rectangles are passed
            // in on every paint by AddBackground.
            InitTextBox(addTbTriggerPrice);
            InitTextBox(addTbRadio);
            InitTextBox(addTbAmount);
            controls.Add(btnTabTakeProfit);
            controls.Add(btnTabStopLoss);
            controls.Add(cbbProfitOrderType);
            controls.Add(this.btnOrder);
            controls.Add(this.btnCanel); 
            controls.Add(this.btnRiskTip); 
            // Runs after all controls exist, because it writes the amount, trigger and ratio
            // boxes.
            InitValue();
            FormClosing += FrmTakeProfitStopLossStock_FormClosing;
        }
        private void btnCanel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Reply to the one-off position request. Only the entry whose Symbol matches the model
        /// updates MaxCount, and other payload types are ignored.
        /// </summary>
        private void RecievePosition(object arg1, object arg2)
        {
            if (arg1 is List<Position> list)
            {
                var position = list.FirstOrDefault(m => m.Symbol == model.Symbol);
                if (position != null) MaxCount = position.Volume;
            }
        }
        /// <summary>
        /// Releases both feeds started for this form so neither callback keeps running on a closed
        /// instance.
        /// </summary>
        private void FrmTakeProfitStopLossStock_FormClosing(object sender, FormClosingEventArgs e)
        {
            HsTradeClient.Instance.PositionPush -= positionHandler;
            // 取消订阅L2行情
            market.UnsubscribMsg(l2Cert);
        }
        private void BtnRiskTip_Click(object sender, EventArgs e)
        {
            shadeRiskTip.Show();
        }

        /// <summary>
        /// Parses typed input into model.TriggerPrice and refreshes the other boxes. Text that
        /// fails the regex or the parse leaves the model unchanged.
        /// </summary>
        private void AddTbProfitTriggerPrice_TextChanged(object sender, EventArgs e)
        {
            if (TriggerPriceRegex != null && new Regex(TriggerPriceRegex).Match(addTbTriggerPrice.Text).Success && decimal.TryParse(addTbTriggerPrice.Text, out decimal trigger))
            {
                // decimal.Parse("12.") gives 12, and UpdateControlVal would rewrite the box as
                // "12". Skipping here lets the user finish typing the fraction.
                if (addTbTriggerPrice.Text.EndsWith("."))
                {
                    return;
                }
                model.TriggerPrice = decimal.Parse(addTbTriggerPrice.Text);
                UpdateControlsVal();
            }
        }

        /// <summary>
        /// Steps the trigger price down by one tick of its band, then rewrites all boxes, including
        /// the ratio recomputed from the model.
        /// </summary>
        private void AddTbProfitTriggerPrice_SubMouseClickAsync(object sender, MouseEventArgs e)
        {

            GetSubPriceUnitInfo();
            ProfitTriggerPrice(-1);
            UpdateControlsVal();
        }

        private void AddTbProfitTriggerPrice_AddMouseClick(object sender, MouseEventArgs e)
        {
            GetAddPriceUnitInfo();
            ProfitTriggerPrice(1);
            UpdateControlsVal();
        }

        /// <summary>
        /// Band used when stepping down. It matches LowPrice &lt; price &lt;= HightPrice, so a
        /// price on a band boundary takes the tick of the lower band. If the text does not parse,
        /// curPrice becomes 0 and the previously found band is kept.
        /// </summary>
        private void GetSubPriceUnitInfo()
        {
            if (decimal.TryParse(addTbTriggerPrice.Text, out curPrice))
            {
                priceUnitInfo = symbolDataService.PriceUnitInfos
               .Where(a => a.HightPrice >= curPrice && a.LowPrice < curPrice && a.codeType == codeType).FirstOrDefault();
            }
        }
        /// <summary>
        /// Band used when stepping up. It matches LowPrice &lt;= price &lt; HightPrice, so a
        /// boundary price takes the tick of the band above it.
        /// </summary>
        private void GetAddPriceUnitInfo()
        {
            if (decimal.TryParse(addTbTriggerPrice.Text, out curPrice))
            {
                priceUnitInfo = symbolDataService.PriceUnitInfos
             .Where(a => a.HightPrice > curPrice && a.LowPrice <= curPrice && a.codeType == codeType).FirstOrDefault();
            }
        }

        /// <summary>
        /// First snaps curPrice to the band's tick, then adds one tick in the direction of step.
        /// Example with tick 0.02 and Volume &gt; 0: 10.03 going up gives Ceiling(501.5)=502, so
        /// 10.04, then 10.06. Going down the divisor is -0.02, so Ceiling(-501.5)=-501 gives 10.02,
        /// then 10.00.
        /// </summary>
        private void ProfitTriggerPrice(decimal step)
        {
            if (priceUnitInfo != null)
            {
                // Negative for a downward step, which turns the Ceiling/Floor choice on the next
                // line into rounding toward the step's direction.
                spreadLevel = priceUnitInfo.UnitPrice * step;
                curPrice = model.Volume > 0 ? Math.Ceiling(curPrice / spreadLevel) * spreadLevel : Math.Floor(curPrice / spreadLevel) * spreadLevel;
            }
            else
            {
                spreadLevel = step;
            }
            // With no band found, the step is a whole price unit (±1) instead of a tick.
            curPrice += spreadLevel;
            model.TriggerPrice = curPrice;
        }

        /// <summary>
        /// Typed ratios that pass InvalidateProfit drive the trigger price. updateRadio is false so
        /// the box the user is typing in is not rewritten.
        /// </summary>
        private void AddTbProfitRadio_TextChanged(object sender, EventArgs e)
        {
            if (InvalidateProfit(addTbRadio.Text))
            {
                RadioToTriggerPrice(decimal.Parse(addTbRadio.Text), false);
            }

        }

        /// <summary>
        /// Both ratio buttons change the ratio by 0.1 and convert it to a trigger price snapped
        /// with the band found for the current trigger text.
        /// </summary>
        private void AddTbProfitRadio_SubMouseClick(object sender, MouseEventArgs e)
        {
            GetAddPriceUnitInfo();
            ProfitRadio(-0.1m);
        }
        private void AddTbProfitRadio_AddMouseClick(object sender, MouseEventArgs e)
        {
            GetAddPriceUnitInfo();
            ProfitRadio(0.1m);
        }
        /// <summary>
        /// Applies the step only if the result still passes InvalidateProfit, so clicks that would
        /// leave -100.0..999.9 do nothing. Example: "5.0" plus 0.1 gives 5.1.
        /// </summary>
        private void ProfitRadio(decimal step)
        {
            if (decimal.TryParse(addTbRadio.Text, out decimal radio))
            {
                radio += step;
                if (InvalidateProfit(radio.ToString()))
                {
                    RadioToTriggerPrice(radio, false);
                    // Detached while the ratio text is written, so the write does not run
                    // AddTbProfitRadio_TextChanged again and convert the same ratio a second time.
                    addTbTriggerPrice.TextChanged -= AddTbProfitTriggerPrice_TextChanged;
                    addTbRadio.TextChanged -= AddTbProfitRadio_TextChanged;
                    addTbRadio.Text = radio.ToString();
                    addTbTriggerPrice.TextChanged += AddTbProfitTriggerPrice_TextChanged;
                    addTbRadio.TextChanged += AddTbProfitRadio_TextChanged;
                }
            }

        }

        /// <summary>
        /// Converts a percentage into a price: CostPrice × (1 + caculateSide × profit / 100). With
        /// caculateSide 1 and cost 20, 5 gives 21. With caculateSide -1 it gives 19.
        /// </summary>
        private void RadioToTriggerPrice(decimal profit, bool updateRadio = true)
        {
            curPrice = model.caculateSide * profit / 100 * model.CostPrice + model.CostPrice;
            UpdataModelTriggerPrice();
            UpdateControlsVal(updateRadio);
        }
        /// <summary>
        /// Snaps curPrice to the tick of the last band looked up, rounding up when Volume &gt; 0
        /// and down otherwise. Example with tick 0.01: 21.005 becomes 21.01 or 21.00. Without a
        /// band the price is stored unrounded.
        /// </summary>
        private void UpdataModelTriggerPrice()
        {
            if (priceUnitInfo != null)
            {
                spreadLevel = priceUnitInfo.UnitPrice;
                curPrice = model.Volume > 0 ? Math.Ceiling(curPrice / spreadLevel) * spreadLevel : Math.Floor(curPrice / spreadLevel) * spreadLevel;
            }
            model.TriggerPrice = curPrice;

        }

        /// <summary>
        /// Only positive integers reach model.Lots here. There is no MaxCount or lot-size check
        /// while typing, which is left to the order button.
        /// </summary>
        private void AddTbProfitAmount_TextChanged(object sender, EventArgs e)
        {
            if (new Regex(AmountRegex).Match(addTbAmount.Text).Success && int.TryParse(addTbAmount.Text, out int amount))
            {
                model.Lots = amount;
                UpdateControlsVal();
            }
        }
        /// <summary>
        /// Both amount buttons move by one lot (stepAmount).
        /// </summary>
        private void AddTbProfitAmount_SubMouseClick(object sender, MouseEventArgs e)
        {
            SetAmount(-(1 * stepAmount));
        }
        private void AddTbProfitAmount_AddMouseClick(object sender, MouseEventArgs e)
        {
            SetAmount(stepAmount);
        }
        /// <summary>
        /// Applies the step only when the result stays within 1..MaxCount, so a click past either
        /// end leaves the amount unchanged. The ratio box is not rewritten.
        /// </summary>
        private void SetAmount(int amountStep)
        {
            if (int.TryParse(addTbAmount.Text, out int amount))
            {
                amount += amountStep;
                if (amount >= 1 && amount <= MaxCount)
                {
                    model.Lots = amount;
                    UpdateControlsVal(false);
                }

            }
        }

        /// <summary>
        /// Seeds the form: finds codeType for the band lookups, sets the first trigger from the
        /// cost price, loads lot size, sets up position tracking, and applies the last submitted
        /// ratio.
        /// </summary>
        private void InitValue()
        {
            var symbol = model.Symbol;
            var symbolInfo = symbolDataService.SymbolInfos.FirstOrDefault(x => x.Symbol == symbol);
            if (symbolInfo != null)
            {
                // When the symbol is not in SymbolInfos, codeType keeps its default value, and
                // every band lookup filters on that value.
                codeType = (CodeType)symbolInfo.SymbolType.Code;
            }
            // Band of the cost price, using the same boundary rule as stepping up. It stays in
            // priceUnitInfo for the ratio conversions that follow.
            priceUnitInfo = symbolDataService.PriceUnitInfos
                .Where(a => a.HightPrice > model.CostPrice && a.LowPrice <= model.CostPrice && a.codeType == codeType).FirstOrDefault();
            if (priceUnitInfo != null)
            {
                // Cost price snapped to a tick, upward for Volume > 0 and downward otherwise.
                // Without a band the raw cost price is used.
                model.TriggerPrice = model.Volume > 0 ? Math.Ceiling(model.CostPrice / priceUnitInfo.UnitPrice) * priceUnitInfo.UnitPrice : Math.Floor(model.CostPrice / priceUnitInfo.UnitPrice) * priceUnitInfo.UnitPrice;
            }
            else
            {
                model.TriggerPrice = model.CostPrice;
            }
            // Basic data is requested only when not cached. Otherwise it is applied at once
            // through the same callback.
            if (!market.basicDataCachDic.ContainsKey(symbol))
            {
                market.GetMsg(GetStockBasic, MarketType.HK, symbol, MsgType.BasicData);
            }
            else
            {
                GetStockBasic(null, null);
            }
            // MaxCount starts at the model's lots and is raised or lowered by later position
            // updates.
            MaxCount = model.Lots;
            addTbAmount.Text = model.Lots.ToString();
            // PositionPush updates MaxCount for this symbol for as long as the form is open.
            positionHandler = (object _, List<Position> positions) =>
            {
                var position = positions.FirstOrDefault(m => m.Symbol == model.Symbol);
                if (position != null) MaxCount = position.Volume;
            };
            HsTradeClient.Instance.PositionPush += positionHandler;
            // Recomputes the trigger from the last ratio used on this thread. On the first use
            // that ratio is 0, so the trigger is the snapped cost price again.
            RadioToTriggerPrice(lastProfitRadio.Value, true);
            UpdateControlsVal(true);
            // Written with the ratio handler attached, so AddTbProfitRadio_TextChanged runs once
            // more and converts the same ratio without rewriting the ratio box.
            addTbRadio.Text = lastProfitRadio.Value.ToString();

        }
        /// <summary>
        /// Reads the symbol's cached basic data. It is used both as the market callback and
        /// directly, and its arguments are ignored.
        /// </summary>
        private void GetStockBasic(object arg1, object arg2)
        {
            if (market.basicDataCachDic.TryGetValue(model.Symbol, out HKStockInfo basicStockInfo))
            {
                if (basicStockInfo != null)
                {
                    model.CommodityTickSize = (double)basicStockInfo.SpreadLevel;
                    // Lot size becomes the amount step and the divisor used when the order amount
                    // is checked.
                    stepAmount = basicStockInfo.LotSize;
                    stepSpread = basicStockInfo.SpreadLevel;
                }
            }
        }

        /// <summary>
        /// Market callbacks can call this from a non-UI thread, so the work is marshalled onto the
        /// form's thread with Invoke.
        /// </summary>
        private void UpdateControlsVal(bool updateRadio = true)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(() =>
                {
                    UpdateControlVal(updateRadio);
                }));
            }
            else
            {
                UpdateControlVal(updateRadio);
            }
        }
        /// <summary>
        /// Rewrites the boxes from the model: trigger price always, ratio only when updateRadio is
        /// set, and amount always.
        /// </summary>
        private void UpdateControlVal(bool updateRadio = true)
        {
            lock (Lock)
            {
                // All three handlers are detached during the writes, so programmatic text changes
                // do not parse back into the model and recurse. They are re-attached before the
                // lock is released.
                addTbTriggerPrice.TextChanged -= AddTbProfitTriggerPrice_TextChanged;
                addTbRadio.TextChanged -= AddTbProfitRadio_TextChanged;
                addTbAmount.TextChanged -= AddTbProfitAmount_TextChanged;
                addTbTriggerPrice.Text = model.TriggerPrice.ToString();
                if (updateRadio)
                {
                    if (btnTabTakeProfit.Focused)
                    {
                        // The model's ratio is truncated, not rounded, to one decimal: 12.37 shows
                        // as "12.3" and -3.45 as "-3.4".
                        addTbRadio.Text = (Math.Truncate(decimal.Parse(model.ProfitRadioStock) * 10) / 10M).ToString("0.0");
                    }
                    else
                    {
                        addTbRadio.Text = (Math.Truncate(decimal.Parse(model.ProfitRadioStock) * 10) / 10M).ToString("0.0");
                    }
                }
                addTbAmount.Text = model.Lots.ToString();
                addTbTriggerPrice.TextChanged += AddTbProfitTriggerPrice_TextChanged;
                addTbRadio.TextChanged += AddTbProfitRadio_TextChanged;
                addTbAmount.TextChanged += AddTbProfitAmount_TextChanged;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Validates in a fixed order and stops at the first failing field: trigger price format,
        /// ratio, amount format and lot multiple, amount range, then the side of the trigger
        /// against the current bid. Any message keeps the form open.
        /// </summary>
        private void BtnOrder_ClickAsync(object sender, EventArgs e)
        {
            InitBorderColor();
            ErrorTipString = "";
            // Clearing ErrorTipString just above restores the normal height before validation runs
            // again.
            if (new Regex(TriggerPriceRegex).Match(addTbTriggerPrice.Text).Success
                && !string.IsNullOrEmpty(addTbTriggerPrice.Text))
            {
                if (InvalidateProfit(addTbRadio.Text) && !string.IsNullOrEmpty(addTbRadio.Text))
                {
                    // Example with lot size 500: 1000 passes and 1200 fails with the quantity
                    // message.
                    if (new Regex(AmountRegex).Match(addTbAmount.Text).Success && decimal.TryParse(addTbAmount.Text, out decimal num)
                        && !string.IsNullOrEmpty(addTbRadio.Text) && num % stepAmount == 0)
                    {
                        // num > 0 always holds after AmountRegex, so this branch is reached only
                        // when the amount is above MaxCount.
                        if (num <= MaxCount && num > 0)
                        {
                            decimal triggerPrice = decimal.Parse(addTbTriggerPrice.Text);
                            // Only currentLv2BuyPrice is compared on either tab. Volume 0 skips
                            // the side check.
                            if (btnTabTakeProfit.Focused)
                            {
                                // Take-profit: a short position (Volume < 0) rejects triggers
                                // above the bid, and a long position rejects triggers below it.
                                if (model.Volume < 0 && triggerPrice > (decimal)currentLv2BuyPrice)
                                {
                                    ErrorTipString = "输入的委托价格不在正确区间内";
                                    ChangeErrorColor(addTbTriggerPrice);
                                }
                                else if (model.Volume > 0 && triggerPrice < (decimal)currentLv2BuyPrice)
                                {
                                    ErrorTipString = "输入的委托价格不在正确区间内";
                                    ChangeErrorColor(addTbTriggerPrice);
                                }

                            }
                            else
                            {
                                // Stop-loss is the reverse. Example: a long position with bid
                                // 10.00 rejects a stop at 10.20 and accepts 9.80.
                                if (model.Volume < 0 && triggerPrice < (decimal)currentLv2BuyPrice)
                                {
                                    ErrorTipString = "输入的委托价格不在正确区间内";
                                    ChangeErrorColor(addTbTriggerPrice);
                                }
                                else if (model.Volume > 0 && triggerPrice > (decimal)currentLv2BuyPrice)
                                {
                                    ErrorTipString = "输入的委托价格不在正确区间内";
                                    ChangeErrorColor(addTbTriggerPrice);
                                }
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
                    if (btnTabStopLoss.Focused)
                    {
                        ErrorTipString = "输入的亏损比例有误";
                    }
                    else
                    {
                        ErrorTipString = "输入的盈利比例有误";
                    }
                    ChangeErrorColor(addTbRadio);
                }
            }
            else
            {
                ErrorTipString = "输入的委托价格不在正确区间内";
                ChangeErrorColor(addTbTriggerPrice);
            }

            // Any validation message repaints the error line and leaves the form open for
            // correction.
            if (ErrorTipString != "")
            {
                this.Invalidate();
                return;
            }

            // The typed price must also be a whole number of ticks of its own band.
            if (TriggerPriceDecimal())
            {

                // The order uses model.TriggerPrice, which the TextChanged and button paths keep
                // in step with the trigger box.
                FuturesTosTrigger trigger = new FuturesTosTrigger();
                trigger.Symbol = model.Symbol;
                trigger.TriggerPrice = model.TriggerPrice;
                trigger.Type = cbbProfitOrderType.Value;

                if (btnTabStopLoss.Focused)
                {
                    // Closing side is opposite to the position: SELL for long (Volume > 0), BUY
                    // for short. The service's return value is stored as model.ID.
                    model.ID =
                        conditionService.StopLoss(trigger.Symbol, model.Volume, model.Lots, model.CostPrice,
                        model.Volume > 0 ? TradeDirection.SELL : TradeDirection.BUY,
                        trigger,
                        decimal.Parse(addTbRadio.Text));
                }
                else
                {
                    model.ID = conditionService.TakeProfit(trigger.Symbol, model.Volume, model.Lots, model.CostPrice,
                        model.Volume > 0 ? TradeDirection.SELL : TradeDirection.BUY,
                        trigger,
                        decimal.Parse(addTbRadio.Text));
                }
                // The DialogResult is OK only on this path. Cancel and every error path leave it
                // unset.
                DialogResult = DialogResult.OK;
                // Saved per thread, so the next form opened on this thread starts from this ratio.
                lastProfitRadio.Value = decimal.Parse(addTbRadio.Text);
                model.OrderTime = DateTime.Now;
            }
            else
            {
                ErrorTipString = "输入的委托价格不在正确区间内";
                this.Invalidate();
                return;
            }
            this.Close();
        }
        /// <summary>
        /// Resets all three borders before validation, so only the field that fails this time is
        /// marked.
        /// </summary>
        private void InitBorderColor()
        {
            addTbRadio.BorderColor = addTbRadio.FocusBorderColor = rightBorderColor;
            addTbTriggerPrice.BorderColor = addTbTriggerPrice.FocusBorderColor = rightBorderColor;
            addTbAmount.BorderColor = addTbAmount.FocusBorderColor = rightBorderColor;

        }
        /// <summary>
        /// Sets both the normal and the focused border to the error colour, so the mark stays while
        /// the box has focus.
        /// </summary>
        private void ChangeErrorColor(DefTextBox txt)
        {
            txt.BorderColor = txt.FocusBorderColor = errorBorderColor;
        }
        private bool TriggerPriceDecimal()
        {
            // The band is looked up from the typed trigger price text. If no band matches, the
            // order is always rejected here.
            decimal.TryParse(addTbTriggerPrice.Text, out decimal typedPrice);
            priceUnitInfo = symbolDataService.PriceUnitInfos.Where(a => a.HightPrice > typedPrice && a.LowPrice <= typedPrice && a.codeType == codeType).FirstOrDefault();
            if (priceUnitInfo != null)
            {
                // Example with tick 0.02: 10.04 % 0.02 is 0 and passes, 10.03 leaves 0.01 and
                // fails. The band found here also replaces priceUnitInfo for later ratio
                // conversions.
                if (decimal.TryParse(addTbTriggerPrice.Text, out decimal num))
                {
                    if (num % priceUnitInfo.UnitPrice == 0M)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            return false;
        }
        /// <summary>
        /// Switches to take-profit mode. Validation, AddBackground and order submission all read
        /// the tab buttons' Focused flags, and the projected amount is drawn in the rise brush.
        /// </summary>
        private void BtnTabTakeProfit_Click(object sender, EventArgs e)
        {
            model.ConditionName = "止盈单";
            btnTabTakeProfit.Focused = true;
            btnTabStopLoss.Focused = false;
            ProfitBrush = global::UI.Style.Common.BrushCommon.RiseBrush;
            this.Invalidate();
        }

        private void BtnTabStopLoss_Click(object sender, EventArgs e)
        {
            model.ConditionName = "止损单";
            btnTabStopLoss.Focused = true;
            btnTabTakeProfit.Focused = false;
            ProfitBrush = global::UI.Style.Common.BrushCommon.FallBrush;
            this.Invalidate();

        }
        /// <summary>
        /// Common appearance for the add/sub text boxes. TabIndex and Location are placeholders,
        /// because the drawing rectangle is given on each paint.
        /// </summary>
        private void InitTextBox(CmptAddTextbox txt)
        {
            txt.BackColor = global::UI.Style.Common.ColorCommon.CrFormBack;
            txt.Font = global::UI.Style.Common.FontCommon.BtnFontRegular;
            txt.Visible = true;
            txt.BorderPositon = DefTextBox.BorderPos.Left | DefTextBox.BorderPos.Right | DefTextBox.BorderPos.Top | DefTextBox.BorderPos.Bottom;
            txt.BorderColor = global::UI.Style.Common.ColorCommon.CrComboBorder2;
            txt.Parent = this;

            txt.ImgAdd = ProRes.img_textbox_add;
            txt.ImgSub = ProRes.img_textbox_sub;
            txt.ImgBgColor = global::UI.Style.Common.ColorCommon.CrFormBack;
            txt.PaddingEx = new Padding(28, 5, 28, 0);
            txt.ForeColor = global::UI.Style.Common.FontColorCommon.CrLableText3;
            txt.TabIndex = 1;
            txt.Location = new System.Drawing.Point(100, 100);
            txt.TextAlign = HorizontalAlignment.Center;
            this.Controls.Add(txt);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Paints the whole form body with fixed coordinates tied to the 236-px width and the
        /// 296/311 heights set through ErrorTipString.
        /// </summary>
        protected override void AddBackground(Graphics g)
        {
            Rectangle rectCont = this.ClientRectangle;
            rectCont.Y += 30;
            btnTabTakeProfit.Draw(g, new Rectangle(2, 34, 115, 26));
            btnTabStopLoss.Draw(g, new Rectangle(119, 34, 115, 27));
            g.FillRectangle(new SolidBrush(Style.CmptBack), new RectangleF(2, 60, 232, 192));
            // Label words and the ratio colour follow the active tab, and are recomputed on every
            // paint.
            var str = btnTabStopLoss.Focused ? "亏损" : "盈利";
            var color = btnTabStopLoss.Focused ? global::UI.Style.Common.FontColorCommon.CrLableTextFall : global::UI.Style.Common.FontColorCommon.CrLableTextRise;
            this.addTbRadio.ForeColor = color;
            int height = 32;
            g.DrawString("名称:", DescriptFont, DescrptBrush, DescriptX, 68);
            g.DrawString("合约:", DescriptFont, DescrptBrush, DescriptX, 68 + height);

            int y = 132;
            g.DrawString("触发价:", DescriptFont, DescrptBrush, DescriptX, y);
            g.DrawString(str + "比例(%):", DescriptFont, DescrptBrush, DescriptX, y + height);
            y = y + 1;
            g.DrawString("数量:", DescriptFont, DescrptBrush, DescriptX, y + height * 2);
            g.DrawString("预计" + str + "金额:", DescriptFont, DescrptBrush, DescriptX, y + height * 3);

            g.DrawString(model.Name, TxtFont, TxtBrush, TxtX, 68);
            g.DrawString(model.Symbol, TxtFont, TxtBrush, TxtX, 68 + height);
            this.addTbTriggerPrice.Draw(new Rectangle(TxtX, 127, 124, 26));
            this.addTbRadio.Draw(new Rectangle(TxtX, color == global::UI.Style.Common.FontColorCommon.CrLableTextRise ? 159 : 159, 124, 26));
            this.addTbAmount.Draw(new Rectangle(TxtX, 191, 124, 26));
            g.DrawString(model.ProfitAmount, global::UI.Style.Common.FontCommon.TextFontBold, ProfitBrush, new Point(TxtX, y + height * 3));
            // With an error shown, the bottom row moves down 15 px to match the taller form, and
            // the message is centred above the order button.
            if (!string.IsNullOrEmpty(ErrorTipString))
            {
                g.DrawImage(ProRes.icon_risk_info, new Rectangle(8, 280, 16, 16));
                this.btnRiskTip.Draw(g, new Rectangle(28, 280, 60, 16));
                this.btnOrder.Draw(g, new Rectangle(100, 275, 60, 26));
                this.btnCanel.Draw(g, new Rectangle(168, 275, 60, 26));
                var width = g.MeasureString(ErrorTipString, Style.Font12).Width;
                float left = rectCont.Width / 2 - width / 2;
                g.DrawString(ErrorTipString, Style.Font12, ErrorBrush, new PointF(left, this.btnOrder.ClientRectangle.Top - 21));

            }
            else
            {
                g.DrawImage(ProRes.icon_risk_info, new Rectangle(8, 265, 16, 16));
                this.btnRiskTip.Draw(g, new Rectangle(28, 265, 60, 16));
                this.btnOrder.Draw(g, new Rectangle(100, 260, 60, 26));
                this.btnCanel.Draw(g, new Rectangle(168, 260, 60, 26));
            }
        }



        /// <summary>
        /// Clicks that land inside a painted control's rectangle skip the base form's mouse-down
        /// handling. Clicks anywhere else still reach it.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (!(controls.FindIndex((btn) => { return btn.ClientRectangle.Contains(e.Location); }) > -1))
            {
                base.OnMouseDown(e);
            }
        }
        /// <summary>
        /// A false reply means no L2 data was available, so the request is sent again. Any other
        /// reply is handled as quote data.
        /// </summary>
        private void GetL2(object obj, object obj2)
        {
            if (obj is bool b && b == false)
            {
                market.GetMsg(GetL2, MarketType.HK, model.Symbol, MsgType.L2);
            }
            else
            {
                ReceiveL2(obj, obj2);
            }
        }
        /// <summary>
        /// Keeps the first level's ask and bid. Values that are missing, unparsable or negative
        /// leave the previous price in place, so the bid stays 0 until the first valid quote.
        /// </summary>
        private void ReceiveL2(object obj, object obj2)
        {
            List<L2> l2s = obj as List<L2>;
            if (l2s.Count > 0)
            {
                if (l2s[0].AskPrice != null && float.TryParse(l2s[0].AskPrice, out float sell) && sell >= 0)
                {
                    currentLv2SellPrice = sell;
                }
                if (l2s[0].BidPrice != null && float.TryParse(l2s[0].BidPrice, out float buy) && buy >= 0)
                {
                    currentLv2BuyPrice = buy;
                }
            }
        }

        /// <summary>
        /// Returns true when the text is a valid ratio. Examples: "12.5" and "12." pass, "12.55"
        /// fails for its second decimal, and "-100.1" and "1000" fail the range.
        /// </summary>
        private bool InvalidateProfit(string msg)
        {
            if (decimal.TryParse(msg, out decimal profit))
            {
                var strs = msg.Split('.');
                // Any text with more than one digit after the dot fails before the range check.
                if (strs.Count() == 2 && strs[1].Length > 1)
                {
                    return false;
                }
                else if (profit < MinProfit || profit > MaxProfit)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The Text and ClientSize set here are replaced by the constructor right after this call.
        /// Only the components container and the scale mode remain.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Text = "FrmTakeProfitStopLossFutures";
        }
    }
}
