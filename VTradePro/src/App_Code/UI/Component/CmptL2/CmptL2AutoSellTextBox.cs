/*
 * Adds an auto-sell entry to a level-2 quote panel. It uses two stepper text boxes hosted on the
 * panel control: one holds a sell price, and the other holds a count read as the number of minimum
 * price ticks between buyPrice and that sell price. Stepping the price recounts ticks from
 * buyPrice using the PriceUnitInfos bands for the current codeType, and stepping the count
 * rebuilds the price from buyPrice the same way, which keeps the two boxes in step. Both boxes
 * start hidden and appear only after IsOrder is set to true; Draw places them inside the panel's
 * rectangle. The count box also accepts a K suffix for thousands, which GetTxtOrderVolume parses
 * and the TextChanged handler can produce.
 */
using GALMEZA.Common;
using GALMEZA.Common.Logs;
using GALMEZA.Service.Model;
using GALMEZA.Service.VTrade;
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Controls.Extend;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using UI.Style.Common;
using VTradePro.FrmCommon;

using VTradePro.UI.Component;
using System.Collections.Generic;

using GALMEZA.Service.Storage.Model;
using GALMEZA.Service.Storage;
using static GALMEZA.UI.Core.Controls.DefTextBox;

namespace VTradePro.App_Code.UI.Component.CmptL2
{
    public class  CmptL2AutoSellTextBox : AModule
    {
        /// <summary>
        /// Trading client singleton, fetched only when IsOrder is switched on.
        /// </summary>
        HsTradeClient hsTradePB;

        CmptAddTextbox txtAutoSellUnit;

        CmptAddTextbox txtAutoSellPrice;

        /// <summary>
        /// Scratch price shared by addPrice, subPrice and UpDataUnitPrice. UpDataUnitPrice rewrites
        /// it, so the handlers parse it before the snap and add the step after it.
        /// </summary>
        decimal curPrice;

        /// <summary>
        /// Last symbol passed to currentSymbol; assigning the same symbol again leaves the count
        /// box untouched.
        /// </summary>
        public string preCurrentSymbol;

        Control control;

        /// <summary>
        /// 可操作的最小订单价格单位
        /// </summary>
        public IEnumerable<PriceUnitInfo> PriceUnitInfos { get; set; }


        /// <summary>
        /// 可操作的撤单 只显示不能操作
        /// </summary>
        public List<Entrust> StockCancelList { get; set; }


        /// <summary>
        /// 当前操作类别
        /// </summary>
        public CodeType codeType { get; set; }

        /// <summary>
        /// 成交价格(买入价格)
        /// </summary>
        public decimal buyPrice { get; set; }

        /// <summary>
        /// 当前操作代码
        /// </summary>
        public string currentSymbol
        {
            // Only a change of symbol resets the count box to lotSize, so lotSize must be assigned
            // before the new symbol for the new lot size to show. The text write goes through
            // Invoke when called off the box's UI thread, while lastVolume is reset on the calling
            // thread either way.
            set
            {
                if (preCurrentSymbol != value)
                {
                    if (txtAutoSellUnit.InvokeRequired)
                    {
                        txtAutoSellUnit.Invoke(new Action(() =>
                        {

                            this.txtAutoSellUnit.Text = this.lotSize.ToString();
                        }));
                    }
                    else
                    {
                        this.txtAutoSellUnit.Text = this.lotSize.ToString();
                    }
                    this.lastVolume = lotSize;
                }
                preCurrentSymbol = value;
            }
        }


        /// <summary>
        /// Step used by addVol and subVol, and the fallback count returned when the box text cannot
        /// be parsed; the constructor sets it to 1.
        /// </summary>
        public int lotSize { get; set; }

        /// <summary>
        /// 用于计算委托数量
        /// </summary>
        float lastVolume { get; set; }

        /// <summary>
        /// 档位数值
        /// </summary>
        public decimal spreadLevel { get; set; }

        /// <summary>
        /// Backing value for Price, kept apart from curPrice, which the stepping handlers use.
        /// </summary>
        private decimal price = decimal.Zero;

        public decimal Price
        {
            get => price;
            // Writing Price fills the price box and logs the value, but unlike the stepping
            // handlers it does not recount the count box.
            set
            {
                price = value;
                ExControl.Text(txtAutoSellPrice, price.ToString());
                GALMEZA.Common.Logs.Logger.Singleton.Info("鼠标点击L2对应价格：" + price.ToString());
                txtAutoSellPrice.Invalidate();
            }
        }

        private bool isOrder = false;

        public bool IsOrder
        {
            get => isOrder; set
            {
                isOrder = value;
                // Turning on keeps a positive count already in the box as lastVolume, then writes
                // back lastVolume, or lotSize if lastVolume is not positive. Turning off only
                // hides both boxes and leaves their text as it was.
                if (isOrder)
                {
                    this.hsTradePB = HsTradeClient.Instance;
                    this.txtAutoSellPrice.Visible = true;
                    this.txtAutoSellUnit.Visible = true;
                    int txtOrderVolume = GetTxtOrderVolume();
                    if (txtOrderVolume > 0)
                    {
                        this.lastVolume = txtOrderVolume;
                    }
                    this.txtAutoSellUnit.Text = (this.lastVolume <= 0f ? this.lotSize : this.lastVolume).ToString();
                }
                else
                {
                    this.txtAutoSellPrice.Visible = false;
                    this.txtAutoSellUnit.Visible = false;
                }
            }
        }

        /// <summary>
        /// 获取自动卖出价格控件
        /// </summary>
        internal CmptAddTextbox TxtAutoSellPrice { get => this.txtAutoSellPrice; }

        /// <summary>
        /// 获取自动卖出数量控件
        /// </summary>
        internal CmptAddTextbox TxtAutoSellUnit { get => this.txtAutoSellUnit; }

        /// <summary>
        /// InitTradeTextbox adds each box to the host's Controls, so control must be assigned
        /// before either box is created. The count box gets tab index 2 with wheel stepping on; the
        /// price box gets tab index 3 with it off.
        /// </summary>
        public CmptL2AutoSellTextBox(Control L2Control) : base(L2Control)
        {
            control = L2Control;
            this.lotSize = 1;
            txtAutoSellUnit = InitTradeTextbox(2);
            txtAutoSellUnit.TextChanged += TxtOrderVolume_TextChanged;
            this.txtAutoSellUnit.IsMouseWheelUpDown = true;
            txtAutoSellPrice = InitTradeTextbox(3);
            this.txtAutoSellPrice.IsMouseWheelUpDown = false;


            control.KeyDown += FrmL2_KeyDown;
        }

        private void FrmL2_KeyDown(object sender, KeyEventArgs e)
        {

            string s = e.KeyData.ToString();
        }

        /// <summary>
        /// 撤单结果返回[该函数已经没用了，保存在这里用于参考]
        /// </summary>
        /// <param name="obj">结果数据</param>
        /// <param name="obj2">是否成功</param>

        private void UnOrderResoult(object obj, object obj2)
        {
            this.OrderSoundFeedback(obj, obj2);
            // obj2 must be a boxed bool, or the cast throws. A false result opens a modal error
            // dialog carrying obj's text.
            if (!(bool)obj2)
            {
                this.ShowErrorForm(obj.ToString());
            }
        }

        /// <summary>
        ///  弹出错误窗口让用户知悉
        /// </summary>
        /// <param name="ResoultMessage"></param>
        private void ShowErrorForm(string ResoultMessage)
        {
            // The dialog is placed at the host control's Bounds location and shows as a single
            // confirm message.
            FrmMsg frmMsg = new FrmMsg
            {
                Location = this.control.Bounds.Location,
                Desc = "错误消息",
                Message = ResoultMessage,
                IsOk = true,
            };
            frmMsg.ShowDialog();
        }

        /// <summary>
        /// 下单返回
        /// </summary>
        /// <param name="obj">返回消息字符串</param>
        /// <param name="obj2">返回消息结果</param>
        private void OrderResoult(object obj, object obj2)
        {
            this.OrderSoundFeedback(obj, obj2);
            // Same contract as UnOrderResoult: obj2 must be a boxed bool, and false shows obj's
            // text in the blocking error dialog.
            if (!(bool)obj2)
            {
                this.ShowErrorForm(obj.ToString());
            }
        }

        /// <summary>
        /// 对于下单回报进行记录
        /// </summary>
        /// <param name="msg">消息字符串</param>
        /// <param name="sucess">是否成功</param>
        public void OrderSoundFeedback(object msg, object sucess)
        {
            // Only writes a log line; neither msg nor sucess is read.
            Logger.Singleton.Info("收到自动卖出回报");
        }

        /// <summary>
        /// 初始化输入框
        /// </summary>
        /// <param name="tabIndex">控件位置</param>
        /// <returns></returns>
        CmptAddTextbox InitTradeTextbox(int tabIndex)
        {
            // Both boxes come from this factory with the same style and start hidden.
            CmptAddTextbox txt_Price = new CmptAddTextbox()
            {
                BorderPositon = BorderPos.All,
                Font = FontCommon.TextFont,
                Size = new Size(50, 20),
                PaddingEx = new System.Windows.Forms.Padding(5, 3, 4, 0),
                BackColor = ColorCommon.CrPanelBack,
                TabIndex = tabIndex,
                BorderColor = ColorCommon.CrPanelBack,
                FocusBorderColor = ColorCommon.CrComboBorder1,
                Visible =false,
                };
            // Every box gets all four handlers, so the add and subtract buttons on either box step
            // the price, and the up and down buttons on either box step the count.
            txt_Price.AddMouseClick += this.addPrice;
            txt_Price.SubMouseClick += this.subPrice;
            txt_Price.UpMouseClick += this.addVol;
            txt_Price.DownMouseClick += this.subVol;
            // Boxes become children of the host control here; their position is set later by Draw.
            control.Controls.Add(txt_Price);
            return txt_Price;
        }

        /// <summary>
        /// 鼠标滚轮实现
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void MouseWheel(object sender, MouseEventArgs e)
        {
            // Price box focus wins, and the count box is checked only when the price box lacks
            // focus. A positive Delta steps up, and zero or negative steps down. The handlers
            // ignore their arguments, so null is passed.
            if (this.txtAutoSellPrice.Focused)
            {
                if (e.Delta > 0)
                {
                    this.addPrice(null, null);
                }
                else
                {
                    this.subPrice(null, null);
                }
            }
            else
            {
                if (this.txtAutoSellUnit.Focused)
                {
                    if (e.Delta > 0)
                    {
                        this.addVol(null, null);
                    }
                    else
                    {
                        this.subVol(null, null);
                    }
                }
            }
        }

        /// <summary>
        /// 增加价格
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void addPrice(object sender, MouseEventArgs e)
        {
            // A failed parse leaves curPrice at zero. This lookup takes LowPrice <= price <
            // HightPrice, so a price on a band's lower edge uses that band's tick.
            decimal.TryParse(txtAutoSellPrice.Text, out curPrice);
            if (PriceUnitInfos!=null)
            {
                var priceunitInfo = PriceUnitInfos.Where(a => a.HightPrice > curPrice && a.LowPrice <= curPrice && a.codeType == codeType).FirstOrDefault();
                // For example, 10.03 in a band with UnitPrice 0.05 snaps up to 10.05, and the step
                // below makes 10.10. If no band matches, spreadLevel keeps its previous value and
                // curPrice is not snapped.
                UpDataUnitPrice(priceunitInfo);
            }
            curPrice += spreadLevel;
            // A non-positive result is dropped, leaving both boxes as they were.
            if (curPrice > 0)
            {                
                txtAutoSellPrice.Text = curPrice.ToString();
                UpdateTxtOrderVolumeByPrice(curPrice);
            }
        }

        /// <summary>
        /// 价格变化后改变委托数量
        /// </summary>
        /// <param name="curPrice"></param>
        private void UpdateTxtOrderVolumeByPrice(decimal curPrice)
        {
            // The count is zero at buyPrice, positive above it and negative below it.
            if (curPrice == this.buyPrice)
            {
                this.txtAutoSellUnit.Text = "0";
            }
            else
            {
                if (curPrice > buyPrice)
                {
                    decimal startSellPrice = this.buyPrice;
                    int i = 0;
                    // Walks from buyPrice toward curPrice one band tick at a time, matching
                    // LowPrice < p <= HightPrice. Example: buyPrice 10.00, curPrice 10.10, tick
                    // 0.05 gives 10.05 then 10.10, so the count is 2. The walk stops at a price no
                    // band covers, and a tick that passes curPrice is still counted.
                    while (startSellPrice < curPrice)
                    {
                        var priceunitInfo = PriceUnitInfos?.Where(a => a.HightPrice >= startSellPrice && a.LowPrice < startSellPrice && a.codeType == codeType).FirstOrDefault();
                        if (priceunitInfo != null)
                        {
                            startSellPrice += priceunitInfo.UnitPrice;
                            i++;
                        }
                        else
                        {
                            break;
                        }
                    }
                    this.txtAutoSellUnit.Text = i.ToString();
                }
                else
                {
                    decimal startSellPrice = buyPrice;
                    int i = 0;
                    // Mirror walk downward that decrements the count, so the text becomes
                    // negative, such as "-2" for two ticks below buyPrice.
                    while (startSellPrice > curPrice)
                    {
                        var priceunitInfo = PriceUnitInfos?.Where(a => a.HightPrice >= startSellPrice && a.LowPrice < startSellPrice && a.codeType == codeType).FirstOrDefault();
                        if (priceunitInfo != null)
                        {
                            startSellPrice -= priceunitInfo.UnitPrice;
                            i--;
                        }
                        else
                        {
                            break;
                        }
                    }
                    this.TxtAutoSellUnit.Text = i.ToString();
                }
            }
            
        }

        /// <summary>
        /// 委托数量变化后改变下单价格
        /// </summary>
        /// <param name="unitCount"></param>
        public void UpdateTxtSellPriceByVolume(int unitCount)
        {
            // Rebuilds the price as buyPrice plus unitCount ticks, so a zero or negative count
            // gives buyPrice itself. A price no band covers adds nothing, and later iterations
            // repeat the same lookup.
            decimal startSellPrice = this.buyPrice;
            for (int i = 0; i < unitCount; i++)
            {
                var priceunitInfo = PriceUnitInfos?.Where(a => a.HightPrice >= startSellPrice && a.LowPrice < startSellPrice && a.codeType == codeType).FirstOrDefault();
                if (priceunitInfo != null)
                {
                    startSellPrice += priceunitInfo.UnitPrice;
                }
            }
            this.txtAutoSellPrice.Text = startSellPrice.ToString();
        }

        /// <summary>
        /// 减少价格
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void subPrice(object sender, MouseEventArgs e)
        {
            decimal.TryParse(txtAutoSellPrice.Text, out curPrice);
            if (PriceUnitInfos!=null)
            {
                // This lookup uses LowPrice < price <= HightPrice, the opposite edge to addPrice,
                // so a price on a band boundary takes the lower band's tick. For example, 10.03
                // with tick 0.05 snaps to 10.05 and then steps down to 10.00.
                var priceunitInfo = PriceUnitInfos.Where(a => a.HightPrice >= curPrice && a.LowPrice < curPrice && a.codeType == codeType).FirstOrDefault();
                UpDataUnitPrice(priceunitInfo);
            }
            curPrice -= spreadLevel;
            if (curPrice > 0)
            {
                txtAutoSellPrice.Text = curPrice.ToString();
                UpdateTxtOrderVolumeByPrice(curPrice);
            }
        }

        /// <summary>
        /// 根据上升/下降的两个档位更新最小操作档位和价格
        /// </summary>
        /// <param name="priceUnitInfo"></param>
        private void UpDataUnitPrice(PriceUnitInfo priceUnitInfo)
        {
            if (priceUnitInfo!=null)
            {
                // The band's tick stays in spreadLevel for later calls, including calls where no
                // band matches.
                spreadLevel = priceUnitInfo.UnitPrice;
                // Rounds up to a multiple of the tick: 10.03 / 0.05 = 200.6, which becomes 201,
                // giving 10.05. A price already on the grid is unchanged.
                curPrice = Math.Ceiling(curPrice / spreadLevel) * spreadLevel;
            }

        }

        /// <summary>
        /// 增加数量
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void addVol(object sender, MouseEventArgs e)
        {
            // The box and lastVolume update only for a positive result, but the price is rebuilt
            // from vol either way.
            int vol = this.GetTxtOrderVolume();
            vol += lotSize;
            if (vol > 0)
            {                
                this.txtAutoSellUnit.Text = vol.ToString();
                this.lastVolume = vol;
            }
            this.UpdateTxtSellPriceByVolume(vol);
        }

        /// <summary>
        /// 减少数量
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void subVol(object sender, MouseEventArgs e)
        {
            int vol = this.GetTxtOrderVolume();
            // At zero or below, the box text stays as it was, yet the price is still rebuilt and
            // falls back to buyPrice, because UpdateTxtSellPriceByVolume takes no steps for a
            // non-positive count.
            vol -= lotSize;
            if (vol > 0)
            {                
                this.txtAutoSellUnit.Text = vol.ToString();
                this.lastVolume = vol;
            }
            this.UpdateTxtSellPriceByVolume(vol);
        }

        /// <summary>
        /// 获取委托数字框中的整数
        /// </summary>
        /// <returns></returns>
        public int GetTxtOrderVolume()
        {
            // Collects digit characters, as judged by CheckDigit.CheckIsDigit, up to and including
            // the first K or k, and drops everything after it. "12K" gives 12000, and text with no
            // usable characters gives lotSize.
            string vol = "";
            if (this.txtAutoSellUnit.Text.Length > 0)
            {
                for (int i = 0; i < this.txtAutoSellUnit.Text.Length; i++)
                {
                    string Volume = this.txtAutoSellUnit.Text.Substring(i, 1);
                    if (Volume.Equals("K") || Volume.Equals("k"))
                    {
                        vol += this.txtAutoSellUnit.Text.Substring(i, 1);
                        break;
                    }
                    else if (CheckDigit.CheckIsDigit(this.txtAutoSellUnit.Text.Substring(i, 1)))
                    {
                        vol += this.txtAutoSellUnit.Text.Substring(i, 1);
                    }
                }
            }
            // For K text, the part before the K is parsed as a decimal, multiplied by 1000 and
            // converted with Convert.ToInt32. A failed parse gives lotSize.
            if (vol.EndsWith("K") || vol.EndsWith("k"))
            {
                vol = vol.Substring(0, vol.Length - 1);
                if (decimal.TryParse(vol, out decimal thousandVol))
                {
                    return Convert.ToInt32(1000 * thousandVol);
                }
                return this.lotSize;
            }
            else
            {
                if (int.TryParse(vol, out int volInt))
                {
                    return volInt;
                }
                else
                {
                    return this.lotSize;
                }
            }
        }

        /// <summary>
        /// 委托数字框如果大于一万，转化到k
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void TxtOrderVolume_TextChanged(object sender, EventArgs e)
        {
            // Each change first resets both borders to the common color; the branches below set
            // them red again when the text is invalid.
            txtAutoSellUnit.BorderColor = txtAutoSellUnit.FocusBorderColor = GALMEZA.UI.Core.Style.TxtBorderColorCommon;
            string Volume = this.txtAutoSellUnit.Text;
            // With SetOrderVolUnit off, no K conversion, validation or lastVolume update happens.
            if (!CfgWholeSet.Current.Trade.SetOrderVolUnit)
            {
                this.TxtAutoSellUnit.Invalidate();
                return;
            }
            if (Volume.EndsWith("k") || Volume.EndsWith("K"))
            {
                // The border turns red when the part before the K is not a number.
                if (!decimal.TryParse(Volume.Substring(0, Volume.Length - 1), out decimal vol))
                {
                    this.txtAutoSellUnit.BorderColor = this.txtAutoSellUnit.FocusBorderColor = Color.Red;
                    this.txtAutoSellUnit.Invalidate();
                }
                this.txtAutoSellUnit.Invalidate();
            }
            else if (decimal.TryParse(Volume, out decimal vol))
            {
                // Only whole-number text is rewritten. For decimal text such as "12.5", the int
                // parse fails, leaving volume at 0, so no K form is produced.
                _ = int.TryParse(Volume, out int volume);
                if (volume >= 10000)
                {
                    // Example: 12345 gives "12" with remainder 345, then "12.3", "12.34" and
                    // "12.345", shown as "12.345K". 10050 gives "10.0" and then "10.05K". The loop
                    // ends as soon as the remainder runs out, so trailing zeros are not written.
                    Volume = (volume / 1000).ToString();
                    int remainder = volume % 1000;
                    int f = 100;
                    while (remainder > 0)
                    {
                        Volume = f == 100 ? $"{Volume}.{remainder / f}" : $"{Volume}{remainder / f}";
                        remainder %= f;
                        f = f / 10;
                    }
                    // Setting Text raises this handler again, and the K branch then takes the new
                    // text. The caret is placed just before the K.
                    this.TxtAutoSellUnit.Text = $"{Volume}K";
                    this.TxtAutoSellUnit.Select(Volume.Length, 0);
                }
            }
            else
            {
                this.TxtAutoSellUnit.BorderColor = this.TxtAutoSellUnit.FocusBorderColor = Color.Red;
                this.TxtAutoSellUnit.Invalidate();
            }
            // lastVolume follows the parsed count only when it is positive.
            int txtAutoSellUnitVolume = this.GetTxtOrderVolume();
            this.lastVolume = txtAutoSellUnitVolume > 0 ? txtAutoSellUnitVolume : this.lastVolume;
            this.TxtAutoSellUnit.Invalidate();
        }

        public override void Draw(Graphics g, Rectangle rect)
        {
            // Draw paints nothing. It only places the count box 8 pixels in from the rectangle's
            // corner and the price box 24 pixels below it.
            this.TxtAutoSellUnit.Location = new Point(rect.X + 8, rect.Y + 8);
            this.txtAutoSellPrice.Location = new Point(rect.X + 8, rect.Y + 32);
        }

      
    }
}
