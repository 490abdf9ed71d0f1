/*
 * Keeps a price box and a volume box on an L2 control in step with each other around a fixed
 * buyPrice. The volume box holds how many price units separate buyPrice from the entered price,
 * using the PriceUnitInfos bands or 0.001 where no band matches. Editing or stepping the price
 * recounts those units into the volume box. Editing or stepping the volume walks that many units
 * up from buyPrice into the price box. Each side writes the other through a helper that detaches
 * the target box's TextChanged handler, so an update doesn't bounce back. The boxes are shown by
 * IsOrder only when IsShowAutoSell is also true.
 */
using GALMEZA.Common;
using GALMEZA.Common.Logs;
using GALMEZA.Service;
using GALMEZA.Service.Model;
using GALMEZA.Service.Storage.Model;
using GALMEZA.Service.VTrade;
using GALMEZA.UI.Core;
using static GALMEZA.UI.Core.Controls.DefTextBox;
using GALMEZA.UI.Core.Controls.Extend;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using VTradePro.FrmCommon;
using VTradePro.UI.Component;
using UI.Style.Common;

namespace VTradePro.App_Code.UI.Component.CmptL2
{
    public class CmptL2AutoSellTextBox2 : AModule
    {
        public CmptAddTextbox txtOrderVolume { get; set; }
        public CmptAddTextbox txtOrderPrice { get; set; }
        /// <summary>
        /// Base price the units are counted from: a price at or below it gives volume 0, and volume
        /// N gives buyPrice plus N units.
        /// </summary>
        public decimal buyPrice { get; set; }
        /// <summary>
        /// Price bands: a band applies to price p when LowPrice &lt;= p &lt; HightPrice and its
        /// codeType matches. It must be non-null before the price box changes to a value above
        /// buyPrice, because the recount queries it without a null check.
        /// </summary>
        public IEnumerable<PriceUnitInfo> PriceUnitInfos { get; set; }
        public List<Entrust> StockCancelList { get; set; }
        private HsTradeClient hsTradePB = null;
        public CodeType codeType { get; set; } = CodeType.stock;
        public int lotSize { get; set; } = 1;// 交易单位
        /// <summary>
        /// Last positive volume seen; it is restored into the volume box when IsOrder turns on.
        /// </summary>
        private float lastVolume { get; set; }
        /// <summary>
        /// Scratch value shared by the price handlers; each one overwrites it by parsing the price
        /// box first.
        /// </summary>
        private decimal curPrice = 0;
        /// <summary>
        /// Step for one price click: taken from the matched band, 0.001 in addPrice when no band
        /// matches, otherwise left from the previous step.
        /// </summary>
        public decimal spreadLevel { get; set; }// 价差档位
        public decimal Price
        {
            get
            {
                return price;
            }
            set
            {
                price = value;

                // Writing the text fires txtOrderPrice_TextChanged, which recounts the volume box
                // from this price.
                txtOrderPrice.Text = price.ToString();
                Logger.Singleton.Info("鼠标点击L2对应价格：" + price.ToString());
                txtOrderPrice.Invalidate();
            }
        }
        private decimal price = 0;
        private bool isOrder = false;
        public bool IsOrder
        {
            get
            {
                return isOrder;
            }
            set
            {
                this.isOrder = value;
                // The boxes appear only when auto-sell display is also on. Turning IsOrder off
                // hides them regardless of SetAutoHideOrderPanel.
                if (isOrder && isShowAutoSell)
                {
                    hsTradePB = HsTradeClient.Instance;
                    txtOrderPrice.Visible = true;
                    txtOrderVolume.Visible = true;

                    //保留最近交易量
                    int txtVol = GetTxtOrderVolume();
                    // Only a positive reading replaces lastVolume, so a box showing 0 (price at or
                    // below buyPrice) doesn't erase the remembered volume.
                    if (txtVol > 0)
                    {
                        lastVolume = txtVol;
                    }
                    // Falls back to lotSize when nothing positive is remembered. This write fires
                    // TxtOrderVolume_TextChanged, which recomputes the price from the volume.
                    txtOrderVolume.Text = (lastVolume <= 0 ? lotSize : lastVolume).ToString();
                }
                else
                {
                    txtOrderPrice.Visible = false;
                    txtOrderVolume.Visible = false;
                }
            }
        }
        public bool isShowAutoSell = false;
        public bool IsShowAutoSell
        {
            get => isShowAutoSell;
            set
            {
                isShowAutoSell = value;
                if (isShowAutoSell && isOrder)
                {
                    txtOrderPrice.Visible = true;
                    txtOrderVolume.Visible = true;
                }
                else
                {
                    // When auto-sell display is switched off, the boxes hide only if the global
                    // auto-hide setting is on; otherwise their visibility is left as it was.
                    if (CfgWholeSet.Current.Trade.SetAutoHideOrderPanel)
                    {
                        txtOrderPrice.Visible = false;
                        txtOrderVolume.Visible = false;
                    }
                }
            }
        }
        private Control control;
        internal CmptAddTextbox TxtOrderPrice { get => txtOrderPrice; }
        internal CmptAddTextbox TxtOrderVolume { get => txtOrderVolume; }

        public CmptL2AutoSellTextBox2(Control L2Control)
            : base(L2Control)
        {
            // control must be stored before InitTradeTextbox runs, because that method adds each
            // box to control.Controls.
            this.control = L2Control;
            txtOrderPrice = InitTradeTextbox(2);
            this.txtOrderPrice.MaxLength = 6;
            txtOrderPrice.TextChanged += txtOrderPrice_TextChanged;
            txtOrderPrice.KeyPress += txtOrderPrice_KeyPress;
            txtOrderPrice.IsMouseWheelUpDown = false;
            txtOrderVolume = InitTradeTextbox(3);
            this.txtOrderVolume.KeyPress += txtOrderVolume_KeyPress;
            // A limit of three characters keeps typed volumes at 999 or below.
            this.txtOrderVolume.MaxLength = 3;
            this.TxtOrderVolume.TextChanged += TxtOrderVolume_TextChanged;

            txtOrderVolume.IsMouseWheelUpDown = true;
            control.KeyDown += FrmL2_KeyDown;
        }

        /// <summary>
        /// 这里控制L2里输入框，只能输入正整数
        /// </summary>
        private void txtOrderPrice_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Control keys such as Backspace always pass. Any other key is blocked when
            // CheckDigit.CheckIsDigit rejects it or when it is a minus sign.
            if (Char.IsControl(e.KeyChar)) // 若为Backspace键，则允许输入
            {
                return;
            }
            else
            {
                if (!CheckDigit.CheckIsDigit(e.KeyChar.ToString()) || e.KeyChar.ToString().Equals("-"))
                {
                    e.Handled = true;
                }
            }
        }

        private void txtOrderVolume_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (Char.IsControl(e.KeyChar)) //判断是否为Backspace键
            {
                return;
            }
            else
            {
                // Dot and minus are blocked explicitly, then any key CheckIsDigit rejects, so only
                // digits and control keys reach the box.
                if (e.KeyChar.ToString().Equals(".") || e.KeyChar.ToString().Equals("-"))
                {
                    e.Handled = true;
                }

                if (!CheckDigit.CheckIsDigit(e.KeyChar.ToString()))
                {
                    e.Handled = true;
                }
            }
        }

        public void RemoveAddTextbox()
        {
            // Hides both boxes without changing isOrder, so a later IsOrder set can show them
            // again.
            this.txtOrderPrice.Visible = false;
            this.txtOrderVolume.Visible = false;
        }

        public void AddAddTextbox()
        {
            this.txtOrderPrice.Visible = true;
            this.txtOrderVolume.Visible = true;
        }

        private void txtOrderPrice_TextChanged(object sender, EventArgs e)
        {
            // Fires on typing and on every Text write except the one made through
            // RegisterTxtSellPriceTextChanged; unparsable text leaves the volume box alone.
            if (decimal.TryParse(txtOrderPrice.Text, out curPrice))
            {
                UpdateTxtOrderVolumeByPrice(curPrice);
            }
        }

        private void FrmL2_KeyDown(object sender, KeyEventArgs e)
        {
            var msg = e.KeyData.ToString();
        }

        /// <summary>
        /// obj2 must be a bool. When it is false, obj's text is shown in a modal error dialog.
        /// </summary>
        private void UnOrderResoult(object obj, object obj2)
        {
            OrderSoundFeedback(obj, obj2);
            if (!(bool)obj2)
            {
                ShowErrorForm(obj.ToString());
            }
        }

        private void ShowErrorForm(string ResoultMessage)
        {
            // The dialog is placed at the host control's Bounds location and blocks until it is
            // dismissed.
            FrmMsg form = new FrmMsg()
            {
                Location = this.control.Bounds.Location,
                Desc = "错误消息",
                Message = ResoultMessage,
                IsOk = true
            };
            form.ShowDialog();
        }

        private void OrderResoult(object obj, object obj2)
        {
            OrderSoundFeedback(obj, obj2);
            if (!(bool)obj2)
            {
                ShowErrorForm(obj.ToString());
            }
        }

        /// <summary>
        /// 声音反馈
        /// </summary>
        public void OrderSoundFeedback(object msg, object sucess)
        {
        }

        private CmptAddTextbox InitTradeTextbox(int tabIndex)
        {
            // Both boxes get all four button handlers: Add/Sub step the price and Up/Down step the
            // volume, whichever box was clicked. Each box starts hidden, with the current lotSize
            // as its text.
            CmptAddTextbox textBox = new CmptAddTextbox
            {
                BorderPositon = BorderPos.All,
                Text = lotSize.ToString(),
                Font = FontCommon.TextFont,
                Size = new System.Drawing.Size(50, 20),
                PaddingEx = new Padding(5, 3, 4, 0),
                BackColor = ColorCommon.CrPanelBack,
                TabIndex = tabIndex,
                BorderColor = ColorCommon.CrPanelBack,
                FocusBorderColor = ColorCommon.CrComboBorder1,
                Visible = false
            };
            textBox.AddMouseClick += addPrice;
            textBox.SubMouseClick += subPrice;
            textBox.UpMouseClick += addVol;
            textBox.DownMouseClick += subVol;
            control.Controls.Add(textBox);

            return textBox;
        }

        public void MouseWheel(object sender, MouseEventArgs e)
        {
            // Acts only when one of the boxes has focus. A positive delta steps up; zero or
            // negative steps down.
            if (txtOrderPrice.Focused)
            {
                if (e.Delta > 0)
                {
                    addPrice(null, null);
                }
                else
                {
                    subPrice(null, null);
                }

                return;
            }
            if (txtOrderVolume.Focused)
            {
                if (e.Delta > 0)
                {
                    addVol(null, null);
                }
                else
                {
                    subVol(null, null);
                }
            }
        }

        private void addPrice(object sender, MouseEventArgs e)
        {
            decimal.TryParse(txtOrderPrice.Text, out curPrice);
            // A price under 0.001, including unparsable text, is reset to 0.001 rather than
            // stepped. That write still recounts the volume through TextChanged.
            if (curPrice >= 0.001m)
            {
                if (PriceUnitInfos != null)
                {
                    // The upward lookup treats a price on a band's lower edge as part of that
                    // band, so it steps by that band's unit.
                    var priceUnitInfo = PriceUnitInfos.Where(a => (a.HightPrice > curPrice && a.LowPrice <= curPrice) && a.codeType == codeType).FirstOrDefault();
                    if (priceUnitInfo == null)
                    {
                        spreadLevel = 0.001m;
                    }
                    // Snaps the price up to the unit grid before one unit is added: with unit
                    // 0.05, 10.03 becomes ceiling(200.6) * 0.05 = 10.05, then 10.10.
                    UpDataUnitPrice(priceUnitInfo);
                }
                // If PriceUnitInfos is null, the previous spreadLevel is used unchanged.
                curPrice += this.spreadLevel;
                if (curPrice > 0)
                {
                    txtOrderPrice.Text = curPrice.ToString();
                    // The Text write above has already recounted the volume through TextChanged;
                    // this call repeats it with the same price.
                    UpdateTxtOrderVolumeByPrice(curPrice);
                }
            }
            else
            {
                txtOrderPrice.Text = "0.001";
            }
        }

        private void subPrice(object sender, MouseEventArgs e)
        {
            decimal.TryParse(txtOrderPrice.Text, out curPrice);

            if (PriceUnitInfos != null)
            {
                // The downward lookup puts a boundary price in the lower band, so stepping down
                // from exactly 10 uses the unit of the band whose HightPrice is 10.
                var priceUnitInfo = PriceUnitInfos.Where(a => (a.HightPrice >= curPrice && a.LowPrice < curPrice) && a.codeType == codeType).FirstOrDefault();
                spreadLevel = priceUnitInfo == null ? 0.001m : priceUnitInfo.UnitPrice;
                UpDataUnitPrice(priceUnitInfo);
            }

            curPrice -= this.spreadLevel;
            // Results at or below zero are dropped, leaving the box unchanged.
            if (curPrice > 0)
            {
                txtOrderPrice.Text = curPrice.ToString();

                UpdateTxtOrderVolumeByPrice(curPrice);
            }
        }
        /// <summary>
        /// Sets the step from the band and rounds curPrice up to a multiple of it. A null band
        /// leaves both untouched, so an off-grid price then moves by the unrounded step.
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
        /// Adds one lotSize. A positive result is written, which already recomputes the price
        /// through TextChanged; the price is then computed once more here.
        /// </summary>
        private void addVol(object sender, MouseEventArgs e)
        {
            int volume = GetTxtOrderVolume();
            volume += lotSize;
            if (volume > 0)
            {
                txtOrderVolume.Text = volume.ToString();
                lastVolume = volume;
            }
            UpdateTxtSellPriceByVolume(volume);
        }

        private void subVol(object sender, MouseEventArgs e)
        {
            int volume = GetTxtOrderVolume();
            volume -= lotSize;
            // A result of zero or below isn't written. At zero, UpdateTxtSellPriceByVolume reads
            // the unchanged box instead. Below zero its loop runs no steps and the price becomes
            // buyPrice; for example, lotSize 100 and a box showing 50 give buyPrice.
            if (volume > 0)
            {
                txtOrderVolume.Text = volume.ToString();
                lastVolume = volume;
            }
            UpdateTxtSellPriceByVolume(volume);
        }

        /// <summary>
        /// Counts steps from buyPrice until the price is reached or passed, using each step's band
        /// or 0.001. An off-grid price therefore rounds the count up: buyPrice 10.00, unit 0.01 and
        /// price 10.055 give 6.
        /// </summary>
        void UpdateTxtOrderVolumeByPrice(decimal curPrice)
        {
            if (curPrice <= this.buyPrice)
            {
                // At or below buyPrice the volume box shows 0; the price box is not touched.
                RegisterTxtOrderVolumeTextChanged("0");
                return;
            }
            if (curPrice > this.buyPrice)
            {
                var startSellPrice = this.buyPrice;
                int unitCount = 0;
                while (startSellPrice < curPrice)
                {
                    var priceUnitInfo = PriceUnitInfos.Where(a => (a.HightPrice > startSellPrice && a.LowPrice <= startSellPrice) && a.codeType == codeType).FirstOrDefault();
                    if (priceUnitInfo != null)
                    {
                        startSellPrice += priceUnitInfo.UnitPrice;
                        unitCount++;
                    }
                    else
                    {
                        startSellPrice += 0.001m;
                        unitCount++;
                    }
                }
                RegisterTxtOrderVolumeTextChanged(unitCount.ToString());
            }
        }
        void RegisterTxtOrderVolumeTextChanged(string text)
        {
            // Detaching the volume handler keeps this write from recomputing the price and
            // overwriting the price box being edited.
            TxtOrderVolume.TextChanged -= this.TxtOrderVolume_TextChanged;
            TxtOrderVolume.Text = text;
            TxtOrderVolume.TextChanged += this.TxtOrderVolume_TextChanged;
        }
        void RegisterTxtSellPriceTextChanged(string text)
        {
            // Detaching the price handler keeps this write from recounting the volume box the
            // value came from.
            txtOrderPrice.TextChanged -= this.txtOrderPrice_TextChanged;
            txtOrderPrice.Text = text;
            txtOrderPrice.TextChanged += this.txtOrderPrice_TextChanged;
        }
        /// <summary>
        /// A count of 0 means the volume box is read. The price is then walked unitCount bands up
        /// from buyPrice; PriceUnitInfos must be non-null whenever the count is positive.
        /// </summary>
        public void UpdateTxtSellPriceByVolume(int unitCount = 0)
        {
            if (unitCount == 0)
            {
                unitCount = GetTxtOrderVolume();
            }
            var startSellPrice = this.buyPrice;
            for (int i = 0; i < unitCount; i++)
            {
                var priceUnitInfo = PriceUnitInfos.Where(a => (a.HightPrice > startSellPrice && a.LowPrice <= startSellPrice) && a.codeType == codeType).FirstOrDefault();
                if (priceUnitInfo != null)
                {
                    // Formatting with 0.### rounds the unit to three decimals and drops trailing
                    // zeros. A unit stored as 0.0100 therefore adds as 0.01, so 10.00 becomes
                    // 10.01 rather than 10.0100.
                    var uniPrice = Decimal.Parse(priceUnitInfo.UnitPrice.ToString("0.###"));
                    startSellPrice += uniPrice;
                }
                else
                {
                    startSellPrice += 0.001m;
                }
            }
            RegisterTxtSellPriceTextChanged(startSellPrice.ToString());
        }


        /// <summary>
        /// Returns lotSize for empty or non-integer text; "0" parses as 0.
        /// </summary>
        public int GetTxtOrderVolume()
        {
            int txtNum;
            if (int.TryParse(TxtOrderVolume.Text.Trim(), out txtNum))
            {
                return txtNum;
            }
            return lotSize;

        }

        private void TxtOrderVolume_TextChanged(object sender, EventArgs e)
        {
            // All-digit text resets the border colour, remembers a positive volume and walks the
            // price up from buyPrice. A volume of 0 leaves the price at buyPrice.
            bool isDigit = System.Text.RegularExpressions.Regex.IsMatch(TxtOrderVolume.Text, @"^\d+$");
            if (isDigit)
            {
                TxtOrderVolume.BorderColor = TxtOrderVolume.FocusBorderColor = Style.TxtBorderColorCommon;
                int txtNum = GetTxtOrderVolume();
                lastVolume = txtNum > 0 ? txtNum : lastVolume;
                TxtOrderVolume.Invalidate();
                UpdateTxtSellPriceByVolume(txtNum);
                return;
            }
            // Any other non-empty text is replaced by "1". That write fires this handler again
            // through the digit path. Empty text is left as it is.
            if (!string.IsNullOrEmpty(TxtOrderVolume.Text))
            {
                TxtOrderVolume.Text = "1";
            }
        }

        /// <summary>
        /// The volume box sits 8 px into the area and the price box 24 px below it.
        /// </summary>
        public override void Draw(Graphics g, Rectangle rect)
        {
            this.txtOrderVolume.Location = new Point(rect.X + 8, rect.Y + 8);
            this.txtOrderPrice.Location = new Point(rect.X + 8, rect.Y + 32);
        }
    }
}
