/*
 * Manages a price box and a volume box placed on an L2 control for entering an order; each is
 * stepped on its own by buttons or the mouse wheel. Price steps follow the band units in
 * PriceUnitInfos, and volume steps follow lotSize. The volume box may hold a K suffix for
 * thousands: GetTxtOrderVolume reads it back as a plain count, and when SetOrderVolUnit is on,
 * TextChanged rewrites plain entries of 10000 or more into K form. lastVolume keeps the last
 * positive volume so IsOrder can restore it, and a change of symbol resets it to lotSize.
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
    public class CmptL2TextBox : AModule
    {
        /// <summary>
        /// Symbol from the last currentSymbol set; each new set is compared with it to detect a
        /// change.
        /// </summary>
        public string preCurrentSymbol = null;
        public string currentSymbol
        {
            set
            {
                // A new symbol resets the volume box and lastVolume to lotSize; setting the same
                // symbol again keeps the current volume.
                if (this.preCurrentSymbol != value)
                {
                    // When the setter runs off the box's UI thread, the text is written through
                    // Invoke.
                    if (this.TxtOrderVolume.InvokeRequired)
                    {
                        this.TxtOrderVolume.Invoke(new Action(() => this.TxtOrderVolume.Text = this.lotSize.ToString()));
                    }
                    else
                    {
                        this.TxtOrderVolume.Text = this.lotSize.ToString();
                    }
                    this.lastVolume = this.lotSize;
                }
                this.preCurrentSymbol = value;
            }
        }
        public CmptAddTextbox txtOrderVolume { get; set; }
        public CmptAddTextbox txtOrderPrice { get; set; }
        public IEnumerable<PriceUnitInfo> PriceUnitInfos { get; set; }
        public List<Entrust> StockCancelList { get; set; }
        private HsTradeClient hsTradePB = null;
        public CodeType codeType { get; set; }
        /// <summary>
        /// Has no initializer, so it is 0 until assigned; GetTxtOrderVolume falls back to it.
        /// </summary>
        public int lotSize { get; set; }// 交易单位
        /// <summary>
        /// Last positive volume; IsOrder restores it into the volume box.
        /// </summary>
        private float lastVolume { get; set; }
        /// <summary>
        /// Scratch price shared by the step handlers; each one overwrites it by parsing the price
        /// box first.
        /// </summary>
        private decimal curPrice = 0;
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

                // Writes the price through the box's Text(...) call; nothing here recounts the
                // volume.
                this.txtOrderPrice.Text(price.ToString());
                Logger.Singleton.Info("鼠标点击L2对应价格：" + price.ToString());
                txtOrderPrice.Invalidate();
            }
        }
        private decimal price = 0;

        private bool isOrder = false;
        public bool IsOrder
        {
            get { return isOrder; }
            set
            {
                this.isOrder = value;
                // Turning on shows both boxes, restores the last positive volume (or lotSize) and
                // moves focus to the volume box. Turning off hides them only when
                // SetAutoHideOrderPanel is on.
                if (isOrder)
                {
                    hsTradePB = HsTradeClient.Instance;
                    txtOrderPrice.Visible = true;
                    txtOrderVolume.Visible = true;

                    //保留最近交易量
                    int txtVol = GetTxtOrderVolume();
                    if (txtVol > 0)
                    {
                        lastVolume = txtVol;
                    }
                    txtOrderVolume.Text = (lastVolume <= 0 ? lotSize : lastVolume).ToString();
                    txtOrderVolume.Focus();
                }
                else
                {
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
        public CmptL2TextBox(Control L2Control)
            : base(L2Control)
        {
            // control must be stored before InitTradeTextbox runs, because that method adds each
            // box to control.Controls.
            this.control = L2Control;

            txtOrderPrice = InitTradeTextbox(2);
            txtOrderPrice.IsMouseWheelUpDown = false;

            txtOrderVolume = InitTradeTextbox(3);
            // Only the volume box gets a TextChanged handler. No KeyPress filter or length limit
            // is attached, so the price box reacts to no edits.
            this.TxtOrderVolume.TextChanged += TxtOrderVolume_TextChanged;
            txtOrderVolume.IsMouseWheelUpDown = true;
            control.KeyDown += FrmL2_KeyDown;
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
            var form = new FrmMsg()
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
            // Both boxes start hidden and empty, and both get all four button handlers: Add/Sub
            // step the price and Up/Down step the volume, whichever box was clicked.
            CmptAddTextbox textBox = new CmptAddTextbox
            {
                BorderPositon = BorderPos.All,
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
            // When the price box has focus, the wheel steps the price. Otherwise it steps the
            // volume, whether or not the volume box has focus.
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
            if (e.Delta > 0)
            {
                addVol(null, null);
            }
            else
            {
                subVol(null, null);
            }
        }

        private void addPrice(object sender, MouseEventArgs e)
        {
            // Unparsable text steps from 0. Without a matching band, spreadLevel keeps its
            // previous value (0 until set) and the price isn't snapped. With a band, the price
            // snaps up first: unit 0.01 turns 5.004 into 5.01, then 5.02.
            decimal.TryParse(txtOrderPrice.Text, out curPrice);
            if (PriceUnitInfos != null)
            {
                var priceUnitInfo = PriceUnitInfos.Where(a => (a.HightPrice > curPrice && a.LowPrice <= curPrice) && a.codeType == codeType).FirstOrDefault();
                UpDataUnitPrice(priceUnitInfo);
            }
            curPrice += this.spreadLevel;
            if (curPrice > 0)
            {
                txtOrderPrice.Text = curPrice.ToString();
            }
        }

        private void subPrice(object sender, MouseEventArgs e)
        {
            decimal.TryParse(txtOrderPrice.Text, out curPrice);

            if (PriceUnitInfos != null)
            {
                // A price on a band boundary uses the lower band's unit when stepping down,
                // because this match excludes LowPrice and includes HightPrice.
                var priceUnitInfo = PriceUnitInfos.Where(a => (a.HightPrice >= curPrice && a.LowPrice < curPrice) && a.codeType == codeType).FirstOrDefault();
                UpDataUnitPrice(priceUnitInfo);
            }
            curPrice -= this.spreadLevel;
            // Non-positive results are discarded, so the price can't be stepped to zero or below.
            if (curPrice > 0)
            {
                txtOrderPrice.Text = curPrice.ToString();
            }
        }

        /// <summary>
        /// Sets the step from the band and rounds curPrice up to a multiple of it. A null band
        /// leaves both untouched.
        /// </summary>
        private void UpDataUnitPrice(PriceUnitInfo priceUnitInfo)
        {
            if (priceUnitInfo != null)
            {
                spreadLevel = priceUnitInfo.UnitPrice;
                curPrice = Math.Ceiling(curPrice / spreadLevel) * spreadLevel;
            }
        }

        private void addVol(object sender, MouseEventArgs e)
        {
            // Steps by lotSize. Writing fires TxtOrderVolume_TextChanged; for example, with
            // lotSize 100, 9900 becomes 10000 and is shown as 10K when SetOrderVolUnit is on.
            int volume = GetTxtOrderVolume();
            volume += lotSize;
            if (volume > 0)
            {
                txtOrderVolume.Text = volume.ToString();
                lastVolume = volume;
            }
        }

        private void subVol(object sender, MouseEventArgs e)
        {
            int volume = GetTxtOrderVolume();
            volume -= lotSize;
            // A result of zero or below isn't written, so the box keeps its last positive count.
            if (volume > 0)
            {
                txtOrderVolume.Text = volume.ToString();
                lastVolume = volume;
            }
        }

        /// <summary>
        /// Builds a number from the characters CheckDigit.CheckIsDigit accepts and stops after the
        /// first K or k, so "5K" gives 5000 and "3K7" gives 3000. Empty text, a lone "K" or a value
        /// too big for int falls back to lotSize.
        /// </summary>
        private int GetTxtOrderVolume()
        {
            string numText = "";
            if (TxtOrderVolume.Text.Length > 0)
            {
                for (int i = 0; i < TxtOrderVolume.Text.Length; i++)
                {
                    string a = TxtOrderVolume.Text.Substring(i, 1);
                    // 如果字符为“k”或“K”， 字符串拼接暂停
                    if (a.Equals("K") || a.Equals("k"))
                    {
                        numText += TxtOrderVolume.Text.Substring(i, 1);
                        break;
                    }
                    if (CheckDigit.CheckIsDigit(TxtOrderVolume.Text.Substring(i, 1)))
                    {
                        numText += TxtOrderVolume.Text.Substring(i, 1);
                    }
                }
            }
            decimal txtNum;
            // 如果读取的字符以k结尾， 则字符串 X 1000
            if (numText.EndsWith("K") || numText.EndsWith("k"))
            {
                numText = numText.Substring(0, numText.Length - 1);
                if (decimal.TryParse(numText, out txtNum))
                {
                    // The prefix times 1000 goes through Convert.ToInt32, which rounds any
                    // fraction to the nearest integer.
                    return Convert.ToInt32(1000 * txtNum);
                }
                return lotSize;
            }
            // 如果读取为纯数字 则 转换为整型
            int outNumb;
            if (int.TryParse(numText, out outNumb))
            {
                return outNumb;
            }
            return lotSize;
        }

        private void TxtOrderVolume_TextChanged(object sender, EventArgs e)
        {
            // The border colour is reset on every change. The K formatting and the lastVolume
            // update run only when SetOrderVolUnit is on.
            TxtOrderVolume.BorderColor = TxtOrderVolume.FocusBorderColor = Style.TxtBorderColorCommon;
            string numtext = TxtOrderVolume.Text;
            #region k单位格式化
            // 判断输入是否k格式
            if (CfgWholeSet.Current.Trade.SetOrderVolUnit)
            {
                // K-suffixed text is only validated: a prefix that isn't a decimal turns the
                // border red.
                if (numtext.EndsWith("k") || numtext.EndsWith("K"))
                {
                    decimal txtValue;
                    if (!decimal.TryParse(numtext.Substring(0, numtext.Length - 1), out txtValue))
                    {
                        TxtOrderVolume.BorderColor = TxtOrderVolume.FocusBorderColor = Color.Red;
                        TxtOrderVolume.Invalidate();
                    }
                    TxtOrderVolume.Invalidate();
                }
                // 判断输入是否普通格式
                else if (decimal.TryParse(numtext, out decimal txtValue))
                {
                    int n;
                    // n stays 0 for entries with a fraction such as 12.5, so those are never
                    // converted.
                    int.TryParse(numtext, out n);

                    // Values of 10000 and above are rewritten in thousands. Remainder digits are
                    // appended only until the remainder is used up, so trailing zeros drop: 12345
                    // gives 12.345K, 12050 gives 12.05K and 20000 gives 20K.
                    if (n >= 10000)
                    {
                        string kText = (n / 1000).ToString();
                        int m = n % 1000; //的到整数除余
                        int count = 100;
                        while (m > 0)
                        {
                            kText = count == 100 ? string.Format("{0}.{1}", kText, m / count) : string.Format("{0}{1}", kText, m / count);
                            m = m % count;
                            count = count / 10;
                        }
                        // This write fires the handler again, which then takes the K branch; the
                        // caret is placed just before the K.
                        TxtOrderVolume.Text = kText + "K";
                        TxtOrderVolume.Select(kText.Length, 0);
                    }
                }
                else
                {
                    // Empty or non-numeric text turns the border red.
                    TxtOrderVolume.BorderColor = TxtOrderVolume.FocusBorderColor = Color.Red;
                    TxtOrderVolume.Invalidate();
                }
                int t = GetTxtOrderVolume();
                // Only a positive parsed volume replaces lastVolume.
                lastVolume = t > 0 ? t : lastVolume;
            }
            #endregion
            TxtOrderVolume.Invalidate();
        }

        public override void Draw(Graphics g, Rectangle rect)
        {
            // The price box sits 8 px into the area and the volume box 24 px below it.
            this.txtOrderPrice.Location = new Point(rect.X + 8, rect.Y + 8);
            this.txtOrderVolume.Location = new Point(rect.X + 8, rect.Y + 32);
        }
    }
}
