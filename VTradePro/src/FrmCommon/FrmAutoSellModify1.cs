/*
 * A modal dialog for editing an automatic-sell price that can also step the price by tick size.
 * The Left and Right keys and the mouse wheel call addPrice or subPrice while the text box has
 * focus. Each step parses the text into curPrice and looks up the matching price band from the
 * service's PriceUnitInfos for the fixed codeType. UpDataUnitPrice then takes that band's unit as
 * spreadLevel and snaps curPrice up to a multiple of it before the step is added or subtracted.
 * Writing the result back raises TextChanged, which reruns the same validation flag and message
 * used by the Modify click. DialogResult Yes or Abort reports the outcome to the caller.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GALMEZA.Common;
using UI.Style.Common;
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Controls;
using GALMEZA.UI.Core.Forms;
using VTradePro.App_Code.Resources;
using GALMEZA.Service.Storage.Model;
using VTradePro.App_Code.UI.Component;
using GALMEZA.Service.Storage;
using System.Linq;
using System.Data;
using System.Collections;
using System.Data.Common;
namespace VTradePro.FrmCommon
{
    public class FrmAutoSellModify1 : NoBorderForm
    {
        readonly DrwButton btnCloseAutoSell;
        public Color MessageColor { get; set; }
        public DefTextBox txtAutoPrice { get; set; }
        /// <summary>
        /// The step used by the arrows and the wheel. It starts at 0, so stepping leaves the price
        /// unchanged until a band matches. Each match overwrites it with that band's UnitPrice, and
        /// it keeps that value when a later lookup finds nothing.
        /// </summary>
        public decimal spreadLevel { get; set; }

        IEnumerable<PriceUnitInfo> PriceUnitInfos { get; set; }
        //自动勾选服务条款
        Image ckbRemember = ProRes.ckb_nochecked2;
        Image ckbRemember_checked = ProRes.ckb_checked2;
        ShadeTips shadeRiskTip;
        DrwLabel modifyAutoSellLabel;
        DrwLabel errorLabel;
        bool isShowErrorLabel = false;
        FormProvision1 formProvision;

        /// <summary>
        /// Working value shared by addPrice, subPrice and UpDataUnitPrice. It is reparsed from the
        /// text at the start of each step.
        /// </summary>
        decimal curPrice=0;

        /// <summary>
        /// Fixed to stock, so only bands of this code type are used for stepping.
        /// </summary>
        CodeType codeType = CodeType.stock;
        private readonly ISymbolDataService symbolDataService;
        private System.ComponentModel.IContainer components;
        public FrmAutoSellModify1(ISymbolDataService symbolDataService)
        {
            this.symbolDataService = symbolDataService;
            // Read from the service once, here in the constructor. A null service throws at this
            // line.
            PriceUnitInfos = symbolDataService.PriceUnitInfos;

            Icon = Icon.FromHandle(GALMEZA.UI.Core.Resources.CoreRes.icon_popFrm.GetHicon());
            Desc = "开启自动卖出";
            ClientSize = new System.Drawing.Size(280, 185);
            Margin = new Padding(4, 5, 4, 5);
            MinimizeBox = false;
            TopMost = true;

            BackColor = Color.White;

            StartPosition = FormStartPosition.CenterScreen;
            MessageColor = Style.FrmTitleDescFore;
            DescBackColor = Style.FrmTitleBack;


            btnCloseAutoSell = new DrwButton(this)
            {
                Text = "关闭自动卖出"
            };
            btnCloseAutoSell.Click += (s, e) =>
            {
                DialogResult = DialogResult.Abort;
            };

            //点击修改，只有当 输入的价格大于0时 才可以关闭
            modifyAutoSellLabel = new DrwLabel(this)
            {
                Text = "修改",
                EnabelClick = true,
                ForeColor = ColorTranslator.FromHtml("#22A2FA"),
                EnterColor = ColorTranslator.FromHtml("#22A2FA"),
            };
            modifyAutoSellLabel.Click += ModifyAutoSellLabel_Click;

            errorLabel = new DrwLabel(this)
            {
                Text = "",
                ForeColor = Color.Red,
                EnterColor = Color.Red,
            };

            InitTxtStockAccount();

            this.Controls.Add(txtAutoPrice);

            // The wheel handler is wired on both the form and the text box, but it acts only while
            // the text box has focus.
            this.MouseWheel += new MouseEventHandler(txtAutoSell_MouseWheel);
        }

        private void InitTxtStockAccount()
        {
            txtAutoPrice = new DefTextBox();
            txtAutoPrice.BackColor = Color.White;
            txtAutoPrice.Height = 40;
            txtAutoPrice.BorderPositon =
                DefTextBox.BorderPos.Top | DefTextBox.BorderPos.Bottom
                        | DefTextBox.BorderPos.Left | DefTextBox.BorderPos.Right;
            txtAutoPrice.BorderColor = ColorCommon.CrPanelBack;
            txtAutoPrice.Enabled = true;
            txtAutoPrice.ForeColor = Color.Black;
            txtAutoPrice.FocusBorderColor = Color.Black;
            txtAutoPrice.Font = new Font("微软雅黑", 14, FontStyle.Regular, GraphicsUnit.Pixel);
            txtAutoPrice.IsRoundBorder = true;
            txtAutoPrice.Location = new Point(83, 50);
            txtAutoPrice.Name = "txtAutoPrice";
            txtAutoPrice.PlaceHolder = "输入价格";
            txtAutoPrice.Size = new Size(120, 40);
            txtAutoPrice.TabIndex = 0;
            txtAutoPrice.WordWrap = false;
            txtAutoPrice.PaddingEx = new Padding(10, 10, 20, 0);
            txtAutoPrice.BorderPositon =
                    DefTextBox.BorderPos.Left | DefTextBox.BorderPos.Right
                    | DefTextBox.BorderPos.Top | DefTextBox.BorderPos.Bottom;
            txtAutoPrice.BorderColor = Color.FromArgb(196, 196, 201);
            txtAutoPrice.FocusBorderColor = Color.FromArgb(100, 100, 105);
            txtAutoPrice.TextChanged += txtAutoPrice_TextChanged;
            txtAutoPrice.MouseWheel += new MouseEventHandler(txtAutoSell_MouseWheel);
            txtAutoPrice.KeyDown += new KeyEventHandler(txtAutoSell_KeyDown);
        }

        private void txtAutoSell_MouseWheel(object sender, MouseEventArgs e)
        {
            if (txtAutoPrice.Focused)
            {
                // Marking a HandledMouseEventArgs as handled stops the default wheel processing,
                // so the wheel only steps the price.
                if (e is HandledMouseEventArgs handledArgs)
                {
                    handledArgs.Handled = true;
                }
                if (e.Delta > 0)
                {
                    addPrice(null, null);
                }
                else
                {
                    subPrice(null, null);
                }
            }
        }

        private void txtAutoSell_KeyDown(object sender, KeyEventArgs e)
        {
            if (!txtAutoPrice.Focused)
            {
                return;
            }

            Keys tmpKey = e.KeyData;

            // KeyData includes modifier keys, so only a bare Left or Right matches. Shift+Left,
            // for example, falls through.
            switch (tmpKey)
            {
                case Keys.Left:
                    {
                        subPrice(null, null);
                        e.Handled = true;
                        break;
                    }
                case Keys.Right:
                    {
                        addPrice(null, null);
                        e.Handled = true;
                        break;
                    }
            }
            // The event is then also passed to the form's own OnKeyDown.
            base.OnKeyDown(e);
        }

        private void addPrice(object sender, MouseEventArgs e)
        {
            // When parsing fails, TryParse sets curPrice to 0.
            decimal.TryParse(txtAutoPrice.Text, out curPrice);
            if (PriceUnitInfos != null)
            {
                // Stepping up picks the band where LowPrice <= price < HightPrice. For example,
                // with bands 0-10 (unit 0.01) and 10-20 (unit 0.05), "10" uses 0.05 and becomes
                // 10.05.
                PriceUnitInfo temp = PriceUnitInfos.Where((a) => (a.HightPrice > curPrice) && (a.LowPrice <= curPrice) && (a.codeType == codeType)).FirstOrDefault();
                UpDataUnitPrice(temp);
            }
            curPrice += spreadLevel;
            // A result of zero or less is not written back. Writing Text raises TextChanged, so
            // the new value gets validated.
            if (curPrice > 0)
            {
                txtAutoPrice.Text = curPrice.ToString();
            }      
        }

        private void subPrice(object sender, MouseEventArgs e)
        {
            decimal.TryParse(txtAutoPrice.Text, out curPrice);
            if (PriceUnitInfos != null)
            {
                // Stepping down picks the band where LowPrice < price <= HightPrice, so a boundary
                // price uses the lower band. With the bands above, "10" uses 0.01 and becomes
                // 9.99.
                PriceUnitInfo temp = PriceUnitInfos.Where((a) => (a.HightPrice >= curPrice) && (a.LowPrice < curPrice) && (a.codeType == codeType)).FirstOrDefault();
                UpDataUnitPrice(temp);
            }
            curPrice -= spreadLevel;
            if (curPrice > 0)
            {
                txtAutoPrice.Text = curPrice.ToString();
            }
        }

        /// <summary>
        /// Snaps curPrice up to a multiple of the band's UnitPrice before the step is applied. For
        /// example, 12.32 with unit 0.05 gives ceiling(246.4) = 247, which is 12.35; addPrice turns
        /// that into 12.40 and subPrice into 12.30. A null band leaves spreadLevel and curPrice
        /// unchanged.
        /// </summary>
        private void UpDataUnitPrice(PriceUnitInfo priceUnitInfo)
        {
            if (priceUnitInfo != null)
            {
                spreadLevel = priceUnitInfo.UnitPrice;
                curPrice = Math.Ceiling(curPrice / spreadLevel) * spreadLevel;
            }
        }

        private void txtAutoPrice_TextChanged(object sender, EventArgs e)
        {
            if (txtAutoPrice.Text.Contains("."))
            {
                // For example, "1.2345" gets the decimal-places message, and the method returns
                // before the later checks.
                if (System.Text.RegularExpressions.Regex.IsMatch(txtAutoPrice.Text.ToString(), @"\.\d{4,}$"))
                {
                    isShowErrorLabel = true;
                    errorLabel.Text = "小数位数大于三位";
                    return;
                }
                else
                {
                    isShowErrorLabel = false;
                    errorLabel.Text = "";
                }
            }
            if (!CheckDigit.CheckIsDigit(txtAutoPrice.Text.Trim()))
            {
                isShowErrorLabel = true;
                errorLabel.Text = "价格请输入数字";
                return;
            }

            if (decimal.TryParse(txtAutoPrice.Text.Trim(), out decimal result))
            {
                if (result <= 0)
                {
                    isShowErrorLabel = true;
                    errorLabel.Text = "价格必须大于0";
                    return;
                }
                else
                {
                    isShowErrorLabel = false;
                    errorLabel.Text = "";
                }
            }
            else
            {
                isShowErrorLabel = false;
                errorLabel.Text = "";
            }

            errorLabel.Invalidate();

        }
        /// <summary>
        /// 弹出 免责声明弹窗
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowProvisionLabel_Click(object sender, EventArgs e)
        {
            var location = this.Location;

            if (formProvision == null)
            {
                formProvision = new FormProvision1();
            }
            // ShowDialog blocks until the terms window closes, so by the next call it is hidden
            // and a fresh FormProvision1 is built. Each one opens at this form's location and
            // stays on top.
            if (!formProvision.Visible)
            {
                formProvision = new FormProvision1();

                formProvision.StartPosition = FormStartPosition.CenterParent;
                formProvision.Location = this.Location;
                formProvision.ControlBox = true;
                formProvision.WindowState = FormWindowState.Normal;
                formProvision.TopMost = true;
                formProvision.ShowDialog();
            }

        }

        private void ModifyAutoSellLabel_Click(object sender, EventArgs e)
        {
            // Yes, which closes the modal form, is set only when no error is flagged and the text
            // parses. A parse failure instead sets the flag and a message, with no repaint
            // requested here.
            if (!isShowErrorLabel)
            {
                if (decimal.TryParse(txtAutoPrice.Text.Trim(), out decimal result))
                {
                            DialogResult = DialogResult.Yes;
                            return;
                        

                }
                else
                {
                    isShowErrorLabel = true;
                    errorLabel.Text = "请输入数字";
                }

            }
        }

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Text = "FrmAutoSellModify1";
        }

        /// <summary>
        /// Presses on the drawn close button, Modify label or error label are kept from the base
        /// form's handling.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (!btnCloseAutoSell.ClientRectangle.Contains(e.Location))
            {
                if (!modifyAutoSellLabel.ClientRectangle.Contains(e.Location))
                {
                    if (!errorLabel.ClientRectangle.Contains(e.Location))
                    {
                        base.OnMouseDown(e);
                    }
                }
            }

        }

        /// <summary>
        /// Unlike the other dialog, this one always draws the error label, below the close button
        /// at (88,163). When no error is set, its text is empty.
        /// </summary>
        protected override void AddBackground(Graphics g)
        {
            string mustShowText = "开启自动卖出";

            g.InterpolationMode = InterpolationMode.NearestNeighbor;
            g.PixelOffsetMode = PixelOffsetMode.Half;

            g.SmoothingMode = SmoothingMode.HighQuality;

            SizeF mustShowLabelSize = g.MeasureString(mustShowText, Font);
            g.DrawString("设定价格", Font, new SolidBrush(Color.Black), new PointF(10, 62));
            // 点击修改
            Rectangle rect = new Rectangle(220, 62, 80, 36);
            modifyAutoSellLabel.Draw(g, rect);
            //关闭自动卖出
            rect = new Rectangle(100, 120, 80, 36);
            btnCloseAutoSell.Draw(g, rect);
            //输入错误信息
            errorLabel.Draw(g, new Rectangle(88, 163, 115, 16));

        }
    }
}
