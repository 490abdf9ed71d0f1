/*
 * Builds a borderless settings dialog for alerts of the AhSpeedUp quant type, drawing most of its
 * content by hand. The constructor loads the current account's settings through the injected
 * service, creates the text boxes and radio pair in Init, then fills them in InitData.
 * AddBackground paints the radios, labels, help icons and text boxes at fixed coordinates on each
 * repaint. Mouse movement over a help icon swaps its text box for an explanation overlay, and
 * Confirm_Click writes a new QuantWarnSet back through the service before closing.
 */
using GALMEZA.Service.Market.StockMarket;
using GALMEZA.Service.Storage.Quant;
using GALMEZA.Service.QuantModel;
using System;
using System.Drawing;
using System.Windows.Forms;
using GALMEZA.UI.Core.Controls;
using GALMEZA.UI.Core.Forms;
using GALMEZA.UI.Core.Resources;
using GALMEZA.UI.Core;
using GALMEZA.Common.Logs;
using GALMEZA.Common;
using VTradePro.App_Code.Resources;
using UI.Style.Common;

namespace VTradePro.FrmQuant
{
    /// <summary>
    /// 异动设置弹窗
    /// </summary>
    public class FrmQuantSet:NoBorderForm
    {
        /// <summary>
        /// Minutes after market open before monitoring starts; the constructor's InitData fills it
        /// from the stored startShowQuantWarnMin.
        /// </summary>
        public DefTextBox txtStartShowQuantWarnMin;
        /// <summary>
        /// Value stored as showQuantFrmPeriodMin; the help text says 0 means the alert popup must
        /// be closed by hand.
        /// </summary>
        public DefTextBox txtCloseFrm;

        public DrwButton button;
        /// <summary>
        /// 开启异动弹窗选择按钮
        /// </summary>
        private DrwRadio[] openQuantWarnRadio;

        private readonly IQuantFrmSetService quantFrmSetService;

        public FrmQuantSet(IQuantFrmSetService quantFrmSetService)
        {
            this.quantFrmSetService = quantFrmSetService;

            InitializeComponent();

            this.quantFrmSetService = quantFrmSetService;

            StartPosition = FormStartPosition.CenterParent;
            // The window icon and the icon painted in the title area come from the same
            // CoreRes.icon_popFrm bitmap.
            Icon = Icon.FromHandle(CoreRes.icon_popFrm.GetHicon());
            IConImage = CoreRes.icon_popFrm;
            Desc = "异动设置";
            Text = "异动设置";
            MinimizeBox = false;
            this.ClientSize = new System.Drawing.Size(224, 255);

            //纠正启动位置
            StartPosition = FormStartPosition.CenterParent;

            // 初始化异动查询设置数据
            quantFrmSetService.InitData(HsLogin.Instance.Account);

            MinimizeBox = true; //保证双击标题栏窗口最大化和还原
            MaximizeBox = false;
            // Adds WS_POPUP to the window's existing style bits, keeping the other bits as they
            // are.
            Win32.SetWindowLong(this.Handle, Win32.GWL_STYLE, Win32.GetWindowLong(this.Handle, Win32.GWL_STYLE) | Win32.WS_POPUP);

            base.DescBackColor = Color.Empty;
            // Init must run before InitData because InitData writes into the text boxes and radios
            // that Init creates.
            Init();
            InitData();

            // These hover areas last only until the first paint, because AddBackground reassigns
            // both rectangles to where it draws the help icons.
            this.txtStartShowQuantWarnMinExpRct = new System.Drawing.Rectangle(this.ClientRectangle.X + 95, this.ClientRectangle.Y + 110, 20, 20);
            this.txtCloseFrmExpRct = new System.Drawing.Rectangle
                (this.ClientRectangle.X + 95 + 20, this.ClientRectangle.Y + 135, 20, 20);
            this.MouseMove += new MouseEventHandler(this.Frm_MouseMove);
        }
        /// <summary>
        /// Hover areas for the two help icons. Frm_MouseMove tests the cursor against them.
        /// </summary>
        Rectangle txtStartShowQuantWarnMinExpRct;
        Rectangle txtCloseFrmExpRct;
        bool isShowStartShowQuantWarnMinExp = false;
        bool isShowCloseFrmExp = false;
        /// <summary>
        /// The Pre flags keep the hover state from the previous mouse move, so the form repaints
        /// only when the hover state changes.
        /// </summary>
        bool isShowCloseFrmExpPre = false;

        bool isShowStartShowQuantWarnMinExpPre = false;
        private void Frm_MouseMove(object sender, MouseEventArgs e)
        {
            // While the cursor is over a help icon, the real text box is hidden so the painted
            // explanation overlay is not covered by the child control.
            this.isShowStartShowQuantWarnMinExp = this.txtStartShowQuantWarnMinExpRct.Contains(e.Location) ? true : false;
            if (isShowStartShowQuantWarnMinExp)
            {
                this.txtStartShowQuantWarnMin.Visible = false;
            }
            else { this.txtStartShowQuantWarnMin.Visible = true; }

            this.isShowCloseFrmExp = this.txtCloseFrmExpRct.Contains(e.Location) ? true : false;
            if (isShowCloseFrmExp)
            {
                this.txtCloseFrm.Visible = false;
            }
            else { txtCloseFrm.Visible = true; }

            // Example: moving inside one icon area keeps both flags equal to their Pre values, so
            // no repaint happens. Entering or leaving an area flips one flag and causes one
            // Invalidate.
            if (isShowCloseFrmExpPre != isShowCloseFrmExp || isShowStartShowQuantWarnMinExpPre != isShowStartShowQuantWarnMinExp)
            {
                this.Invalidate();
            }
            isShowCloseFrmExpPre = isShowCloseFrmExp;
            isShowStartShowQuantWarnMinExpPre = isShowStartShowQuantWarnMinExp;
        }

        /// <summary>
        /// 初始化异动设置数据
        /// </summary>
        private void InitData()
        {
            try
            {
                // When a stored setting exists, the radio pair mirrors isShowQuantWarn and both
                // boxes show the stored numbers. The Enabled state of the boxes is left as it is.
                if (quantFrmSetService.GetQuantWarnSetByQuantType(QuantType.AhSpeedUp, out QuantWarnSet quantWarnSet))
                {
                    openQuantWarnRadio[0].Checked = quantWarnSet.isShowQuantWarn;
                    openQuantWarnRadio[1].Checked = !quantWarnSet.isShowQuantWarn;
                    this.txtStartShowQuantWarnMin.Text = quantWarnSet.startShowQuantWarnMin.ToString();
                    this.txtCloseFrm.Text = quantWarnSet.showQuantFrmPeriodMin.ToString();
                }
                else
                {
                    // No stored setting means the defaults are 10 minutes, the off radio is
                    // selected and both inputs are disabled. txtCloseFrm keeps its empty text.
                    this.txtStartShowQuantWarnMin.Text = "10";
                    openQuantWarnRadio[0].Checked = false;
                    openQuantWarnRadio[1].Checked = true;
                    this.txtStartShowQuantWarnMin.Enabled = false;
                    this.txtCloseFrm.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                // Any exception is only logged, so the dialog still opens with whatever values
                // were set before the failure.
                Logger.Singleton.Error(string.Format("初始化量化弹窗设置数据异常:{0}", ex));
            }
        }
        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            txtStartShowQuantWarnMin = new DefTextBox();
            txtStartShowQuantWarnMin.KeyPress += new KeyPressEventHandler(txt_KeyPress);
            // Both boxes share the same key filter and styling. They are added as child controls,
            // but AddBackground positions them through Draw.
            InitTextBox(txtStartShowQuantWarnMin);
            this.Controls.Add(txtStartShowQuantWarnMin);
            txtCloseFrm = new DefTextBox();
            txtCloseFrm.KeyPress += new KeyPressEventHandler(txt_KeyPress);
            InitTextBox(txtCloseFrm);
            base.Controls.Add(txtCloseFrm);

            // The off radio is created checked, matching InitData's default when no setting is
            // stored.
            openQuantWarnRadio = new DrwRadio[]
            {

                CreateRadio(0, "开启",false),
                CreateRadio(1, "关闭",true),
            };
            foreach (DrwRadio item in openQuantWarnRadio)
            {
                // Both radios share one handler, which keeps them mutually exclusive.
                item.Click += new EventHandler<EventArgs>(btnOrderTypes_Click);
            }
            // The button is drawn by Style.DrawButtonsForMessage in AddBackground and is not added
            // to Controls.
            button = new DrwButton(this) { Text = "确认" };
            button.Click += new EventHandler<EventArgs>(Confirm_Click);
        }

        void txt_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only digits and backspace (char 8) are accepted. Every other key is marked handled
            // and dropped.
            if (!char.IsDigit(e.KeyChar) && e.KeyChar != 8)
                e.Handled = true;

            //首位不能输入0
            if (e.KeyChar == '0' && (sender as TextBox).Text.Length == 0)
            {
                e.Handled = true;
            }
        }


        /// <summary>
        /// 确认
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Confirm_Click(object sender, EventArgs e)
        {
            QuantWarnSet model = new QuantWarnSet();
            model.quantType = QuantType.AhSpeedUp;
            model.isShowQuantWarn = openQuantWarnRadio[0].Checked;
            // Empty or whitespace-only boxes are written back as "0" before validation, so the
            // user also sees the saved value.
            if (string.IsNullOrEmpty(this.txtStartShowQuantWarnMin.Text.Trim()))
            {
                this.txtStartShowQuantWarnMin.Text = "0";
            }
            if (string.IsNullOrEmpty(this.txtCloseFrm.Text.Trim()))
            {
                this.txtCloseFrm.Text = "0";
            }
            // If either value fails CheckDigit.CheckIsDigit, nothing is saved and the dialog stays
            // open.
            if (CheckDigit.CheckIsDigit(this.txtStartShowQuantWarnMin.Text.Trim()) && CheckDigit.CheckIsDigit(this.txtCloseFrm.Text.Trim()))
            {
                // The untrimmed text is parsed here. The key filter normally keeps the boxes to
                // digits only.
                model.startShowQuantWarnMin = int.Parse(this.txtStartShowQuantWarnMin.Text);
                model.showQuantFrmPeriodMin = int.Parse(this.txtCloseFrm.Text);
                model.isShowQuantWarn = openQuantWarnRadio[0].Checked;
                // The setting is persisted through the service, and the dialog is closed only
                // afterwards.
                quantFrmSetService.AddOrUpdateQuantWarnSet(model);
                this.Close();
            }
        }

        #region 样式
        /// <summary>
        /// 开启关闭 创建单选按钮
        /// </summary>
        /// <param name="type"></param>
        /// <param name="txt"></param>
        /// <param name="selected"></param>
        /// <returns></returns>
        private DrwRadio CreateRadio(int type, string txt, bool selected)
        {
            DrwRadio btn = new DrwRadio(this);
            // The Value is the radio's array index, 0 for on and 1 for off.
            btn.Value = type;
            btn.BoxColor = ColorCommon.CrComboBorder1;
            btn.CheckedColor = ColorCommon.CrComboBorder1;
            btn.Text = txt;
            btn.Checked = selected;
            // A checked radio uses CrLableText3 and an unchecked one CrLableText2, the same scheme
            // btnOrderTypes_Click applies.
            btn.ForeColor = selected ? FontColorCommon.CrLableText3 : FontColorCommon.CrLableText2;

            return btn;
        }
        private void btnOrderTypes_Click(object sender, EventArgs e)
        {
            // First clears both radios, then checks the clicked one, so exactly one stays selected
            // whichever radio was clicked.
            foreach (var item in openQuantWarnRadio)
            {
                item.Checked = false;
                item.ForeColor = FontColorCommon.CrLableText2;
            }

            (sender as DrwRadio).Checked = true;
            (sender as DrwRadio).ForeColor = FontColorCommon.CrLableText3;
            // The numeric inputs are editable only while the on radio is selected.
            if (openQuantWarnRadio[0].Checked)
            {
                this.txtStartShowQuantWarnMin.Enabled = true;
                this.txtCloseFrm.Enabled = true;
            }
            else
            {
                this.txtStartShowQuantWarnMin.Enabled = false;
                this.txtCloseFrm.Enabled = false;
            }
            openQuantWarnRadio[0].Invalidate();
            openQuantWarnRadio[1].Invalidate();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // A press inside the rectangles reported by the drawn button or either radio skips the
            // base form's mouse-down handling. Presses elsewhere reach it normally.
            if (!button.ClientRectangle.Contains(e.Location) &&
                !openQuantWarnRadio[0].ClientRectangle.Contains(e.Location) &&
                !openQuantWarnRadio[1].ClientRectangle.Contains(e.Location))
            {
                base.OnMouseDown(e);
            }
        }

        private void InitTextBox(DefTextBox txt)
        {
            txt.BackColor = Color.White;
            txt.PaddingEx = new Padding(5, 4, 5, 1);
            txt.BorderPositon = DefTextBox.BorderPos.All;
            // This second BackColor assignment replaces the White set above, so CrPanelBack is
            // what stays.
            txt.BackColor = ColorCommon.CrPanelBack;
            txt.BorderColor = ColorCommon.CrComboBorder2;
            txt.PlaceHolder = "";
            txt.Font = FontCommon.DefTextBoxFont;
            txt.TabIndex = 2;
        }

        private readonly Image imgIcon_Asn = ProRes.icon_Asn;
        protected override void AddBackground(Graphics g)
        {
            // The length checks guard the fixed indexes. Init always creates two radios.
            if (openQuantWarnRadio.Length > 0)
            {
                openQuantWarnRadio[0].Draw(g, new Rectangle(48, 49, 65, 16));
            }
            if (openQuantWarnRadio.Length > 1)
            {
                openQuantWarnRadio[1].Draw(g, new Rectangle(126, 49, 65, 16));
            }

            // Each paint resets the hover rectangle to the drawn icon's position, which replaces
            // the value set in the constructor.
            this.txtStartShowQuantWarnMinExpRct = new System.Drawing.Rectangle(28, 91, 20, 20);

            Rectangle sr = new Rectangle(0, 0, 20, 20);
            g.DrawImage(imgIcon_Asn, txtStartShowQuantWarnMinExpRct, sr, GraphicsUnit.Pixel);
            using (SolidBrush brush = new SolidBrush(Style.CmptHeaderFore))
            {
                g.DrawString("开市后多久开始监控（分钟）：", this.Font, brush,
                    new RectangleF(48, 89, 160 * 2, 20), StringFormats.MiddleLeft);
            }

            Rectangle rct = new Rectangle(48, 109, 100, 22);
            // While the explanation is shown, the box is drawn into a 1x1 rectangle at the origin
            // so it does not overlap the overlay.
            if (!isShowStartShowQuantWarnMinExp)
            {
                this.txtStartShowQuantWarnMin.Draw(rct);
            }
            else { this.txtStartShowQuantWarnMin.Draw(new Rectangle(0, 0, 1, 1)); }

            this.txtCloseFrmExpRct = new System.Drawing.Rectangle(28, 151, 20, 20);

            sr = new Rectangle(0, 0, 20, 20);
            g.DrawImage(imgIcon_Asn, txtCloseFrmExpRct, sr, GraphicsUnit.Pixel);
            using (SolidBrush brush = new SolidBrush(Style.CmptHeaderFore))
            {
                g.DrawString("异动弹窗保留时长（秒）：", this.Font, brush,
                    new RectangleF(48, 149, 160 * 2, 20), StringFormats.MiddleLeft);
            }

            rct = new Rectangle(48, 169, 100, 22);
            if (!isShowCloseFrmExp)
            {
                this.txtCloseFrm.Draw(rct);
            }
            else { this.txtCloseFrm.Draw(new Rectangle(0, 0, 1, 1)); }


            // The overlay covers the first text box's row (y 109, height 22).
            int exp_x = 28;
            int exp_y = 109;
            int exp_h = 22;
            int exp_w = 170;
            if (this.isShowStartShowQuantWarnMinExp)
            {
                rct = new Rectangle(exp_x, exp_y, exp_w, exp_h);
                g.FillRectangle(BrushCommon.ExplanBackBrush, rct);
                g.DrawString("输入0代表开市就启动异动监控", FontCommon.ChartTextFont, BrushCommon.ExplanFontBrush, new PointF(exp_x + 2, exp_y + 3));
            }
            if (this.isShowCloseFrmExp)
            {
                // Moving down 60 from y 109 gives 169, the same row as the second text box.
                exp_y = exp_y + 60;
                rct = new Rectangle(exp_x, exp_y, exp_w, exp_h);
                g.FillRectangle(BrushCommon.ExplanBackBrush, rct);
                g.DrawString("输入0代表需手动关闭异动弹窗", FontCommon.ChartTextFont, BrushCommon.ExplanFontBrush, new PointF(exp_x + 2, exp_y + 3));
            }

            // The confirm button is placed 10 pixels left of the right edge at y 220, inside the
            // 255-pixel-high client area.
            Style.DrawButtonsForMessage(g, ClientRectangle.Width - 10, 220, button);
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            // Releases designer components only on explicit disposal, then lets the base form
            // dispose its own resources.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Text = "FrmTickerSet";
        }

        #endregion
    }
}
