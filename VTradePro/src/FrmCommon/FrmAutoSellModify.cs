/*
 * A modal dialog for editing an automatic-sell price, with a nested window that shows the
 * autoSell.html terms page. Each edit of txtAutoPrice reruns the validation, which sets
 * isShowErrorLabel and the error text. AddBackground reads that flag on every paint to decide
 * whether to draw the error, and the Modify click reads it to decide whether to accept. The close
 * button and the labels are drawn in AddBackground rather than added as child controls, while the
 * text box is a real child control. The caller reads the outcome from DialogResult: Yes after a
 * valid price, Abort from the close button.
 */
using System;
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
using System.Data.Common;
namespace VTradePro.FrmCommon
{
    public class FrmAutoSellModify : NoBorderForm
    {
        readonly DrwButton btnModify;
        public Color MessageColor { get; set; }
        /// <summary>
        /// Public, so after a Yes result the entered price can be read from its Text. It is created
        /// in InitTxtStockAccount.
        /// </summary>
        public DefTextBox txtAutoPrice { get; set; }
        public CodeType codeType { get; set; }
        //自动勾选服务条款
        Image ckbRemember = ProRes.ckb_nochecked2;
        Image ckbRemember_checked = ProRes.ckb_checked2;
        readonly DrwButton btnCloseAutoSell;
        DrwLabel modifyAutoSellLabel;
        ShadeTips shadeRiskTip;
        DrwLabel errorLabel;
        /// <summary>
        /// Shared state. txtAutoPrice_TextChanged sets it, ModifyAutoSellLabel_Click refuses to
        /// accept while it is true, and AddBackground draws errorLabel only while it is true.
        /// </summary>
        bool isShowErrorLabel = false;
        FormProvision formProvision;
        private System.ComponentModel.IContainer components;
        public FrmAutoSellModify()
        {

            Icon = Icon.FromHandle(GALMEZA.UI.Core.Resources.CoreRes.icon_popFrm.GetHicon());
            ClientSize = new System.Drawing.Size(280, 185);
            Margin = new Padding(4, 5, 4, 5);
            MinimizeBox = false;
            TopMost = true;

            BackColor = Color.White;

            StartPosition = FormStartPosition.CenterScreen;
            MessageColor = Style.FrmTitleDescFore;
            DescBackColor =Style.FrmTitleBack;
            codeType = CodeType.stock;


            btnCloseAutoSell = new DrwButton(this)
            {
                Text = "关闭自动卖出"
            };
            // On a form shown with ShowDialog, setting DialogResult closes it and returns Abort to
            // the caller. No price check is made on this path.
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
            // Whether the price is accepted is decided in ModifyAutoSellLabel_Click, which relies
            // on the flag kept by txtAutoPrice_TextChanged.
            modifyAutoSellLabel.Click += ModifyAutoSellLabel_Click;

            errorLabel = new DrwLabel(this)
            {
                Text = "",
                ForeColor = Color.Red,
                EnterColor = Color.Red,
            };

            // txtAutoPrice is null until this call creates it, so it has to run before the text
            // box is added to Controls.
            InitTxtStockAccount();

            this.Controls.Add(txtAutoPrice);
        }

        private void InitTxtStockAccount()
        {
            txtAutoPrice = new DefTextBox();
            txtAutoPrice.BackColor = Color.White;
            txtAutoPrice.Height = 40;
            // The border sides and colours are set twice in this method. The later assignments
            // below are the ones that stay.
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
        }

        private void txtAutoPrice_TextChanged(object sender, EventArgs e)
        {
            // Invalidate only queues a repaint. AddBackground therefore runs after this handler
            // has updated isShowErrorLabel, and shows or hides the error to match.
            Invalidate();
            if (txtAutoPrice.Text.Contains("."))
            {
                // Four or more digits after a dot at the end of the text are rejected: "1.2345"
                // matches, "1.234" does not. Returning here skips the later checks, so the flag
                // stays set.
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
            // CheckDigit.CheckIsDigit decides what counts as numeric. On a failure the method
            // returns with the flag set.
            if (!CheckDigit.CheckIsDigit(txtAutoPrice.Text.Trim()))
            {
                isShowErrorLabel = true;
                errorLabel.Text = "价格请输入数字";
                return;
            }

            // Text that parses but is zero or negative, such as "0" or "-1", is flagged. Text that
            // does not parse clears the flag here and is caught later by the Modify click.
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

        private void ModifyAutoSellLabel_Click(object sender, EventArgs e)
        {
            // If the text parses, the result is Yes, which closes the modal form. If the text
            // passed the checks above but does not parse, the flag is set and the form repaints so
            // the message appears.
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
                    Invalidate();
                }

            }
        }



        /// <summary>
        /// Presses inside the ClientRectangle of the drawn close button or the Modify label are not
        /// passed on to the base form's handling.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (!btnCloseAutoSell.ClientRectangle.Contains(e.Location))
            {
                if (!modifyAutoSellLabel.ClientRectangle.Contains(e.Location))
                {
                    base.OnMouseDown(e);
                }
            }

        }

        /// <summary>
        /// Redraws the label, button and error text on every paint using fixed rectangles. The
        /// error is placed at (83,92), just under the text box (y 50 plus height 40), and only
        /// while isShowErrorLabel is set.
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
            if (isShowErrorLabel)
            {
                rect = new Rectangle(83, 92, 190, 24);
                errorLabel.Draw(g, rect);
            }
            //关闭自动卖出
            rect = new Rectangle(100, 120, 80, 36);
            btnCloseAutoSell.Draw(g, rect);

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
            this.Text = "FrmAutoSellModify";
        }

        /// <summary>
        /// 自动卖出免责声明弹窗
        /// </summary>
        private class FormProvision : NoBorderForm
        {
            /// <summary>
            /// Builds a 240x300 window whose ShadeTips panel fills it from (0,0). The browser
            /// inside measures 232 by 263 (300-37) and loads autoSell.html from the application
            /// base directory.
            /// </summary>
            public FormProvision(Point parentLocation)
            {
                ClientSize = new System.Drawing.Size(240, 300);
                BackColor = Color.FromArgb(26, 27, 26);
                Text = "软件使用条款";
                Size = new System.Drawing.Size(240, 300);
                ShadeTips shadeTips = new ShadeTips(new System.Drawing.Size(240, 300), new Point(0, 0)) { Parent = this, Title = "自动卖出免责声明" };
                shadeTips.BackColor = Style.FrmBack;
                shadeTips.MouseDown += new MouseEventHandler(ShadeRiskTip_MouseDown);

                WebBrowser wb = new WebBrowser()
                {
                    Parent = shadeTips,
                    Location = new Point(4, 35),
                    Size = new System.Drawing.Size(shadeTips.Size.Width - 8, shadeTips.Size.Height - 37),
                    ScriptErrorsSuppressed = true,
                    IsWebBrowserContextMenuEnabled = false,
                    WebBrowserShortcutsEnabled = false,
                    AllowWebBrowserDrop = false,
                    AllowNavigation = false,
                    Dock = DockStyle.None
                };
                wb.Navigate("file:///" + AppDomain.CurrentDomain.BaseDirectory + "autoSell.html");
                shadeTips.Show();
            }

            private void ShadeRiskTip_MouseDown(object sender, MouseEventArgs e)
            {
                //判断关闭按钮的区域
                Rectangle closeBound = new Rectangle(215, 5, 25, 25);
                // Only the 25-pixel square at x 215, y 5 of the panel, its top-right corner,
                // closes the window. Presses anywhere else do nothing here.
                if (closeBound.Contains(e.Location))
                {
                    Close();
                }
            }
        }

    }
}
