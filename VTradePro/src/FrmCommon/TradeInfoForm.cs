/*
 * Builds a fixed-size, borderless dialog that shows a title, a close button, a divider and four
 * label/value rows, all created in code. The constructor runs InitializeComponent and then
 * InitDialogUI, which sets the final size before reading Width to place the close button, divider
 * and value column. The mouse handlers share mouseOff and isDragging so that a left-button press
 * on the form's surface drags the window until any button is released. OnPaint rebuilds a rounded
 * clipping region and draws its border each time the form repaints.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
namespace VTradePro.FrmCommon
{
    public class TradeInfoForm : Form
    {
        private Point mouseOff;
        /// <summary>
        /// Set only by a left-button press and cleared by any mouse release.
        /// </summary>
        private bool isDragging;
        /// <summary>
        /// Created in InitializeComponent and disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;

        public TradeInfoForm()
        {
            // Must run first: its 800x450 ClientSize is replaced by InitDialogUI's 900x550 before
            // any layout reads Width.
            InitializeComponent();
            InitDialogUI();
        }

        #region 初始化UI布局 + 按钮事件
        private void InitDialogUI()
        {
            Size = new Size(900, 550);
            BackColor = Color.FromArgb(32, 39, 56);
            // Without a border there is no system title bar, so closing, moving and the visible
            // edge come from the close button, the mouse handlers and OnPaint.
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            // The owner is set only when another form is already open; otherwise the dialog shows
            // without one.
            if (Application.OpenForms.Count > 0)
            {
                Owner = Application.OpenForms[0];
            }

            // 标题栏拖动事件
            this.MouseDown += Form_MouseDown;
            this.MouseMove += Form_MouseMove;
            this.MouseUp += Form_MouseUp;

            // 标题
            Label lblTitle = new Label
            {
                Text = "王小林 · 交易员",
                Font = new Font("微软雅黑", 32F, FontStyle.Bold),
                ForeColor = Color.FromArgb(222, 228, 242),
                Location = new Point(36, 28),
                AutoSize = true
            };
            // 关闭按钮
            var btnClose = new Button
            {
                Text = "×",
                Font = new Font("微软雅黑", 28F),
                ForeColor = Color.FromArgb(138, 152, 186),
                BackColor = Color.Transparent,
                Size = new Size(52, 52),
                Location = new Point(Width - 72, 22),
                FlatStyle = FlatStyle.Flat
            };
            btnClose.FlatAppearance.BorderSize = 0;
            btnClose.Click += (s, e) => Close();
            // 分割线
            Panel divider = new Panel
            {
                BackColor = Color.FromArgb(58, 66, 90),
                Size = new Size(Width - 72, 2),
                Location = new Point(36, 108)
            };
            // 数据内容
            var dataList = new[]
            {
                new { LeftTxt = "负责策略", RightTxt = "策略-量化01", RightColor = Color.White },
                new { LeftTxt = "管理资金", RightTxt = "0.00",RightColor = Color.White },
                new { LeftTxt = "本次登录", RightTxt = "2026-05-27 08:42", RightColor = Color.White },
                new { LeftTxt = "策略状态", RightTxt = "正常", RightColor = Color.FromArgb(78, 198, 110) }
            };
            Color themeGrey = Color.FromArgb(144, 154, 190);
            int startY = 145;
            int lineSpace = 76;
            int xLeft = 38;
            // With Width 900 the value column starts at x = 590.
            int xRight = Width - 310;
            // Row i is placed at y = 145 + i * 76, giving 145, 221, 297 and 373.
            for (int i = 0; i < dataList.Length; i++)
            {
                var item = dataList[i];
                Label lblLeft = new Label
                {
                    Text = item.LeftTxt,
                    Font = new Font("微软雅黑", 24F),
                    ForeColor = themeGrey,
                    Location = new Point(xLeft, startY + i * lineSpace),
                    AutoSize = true
                };
                Label lblRight = new Label
                {
                    Text = item.RightTxt,
                    Font = new Font("微软雅黑", 24F),
                    ForeColor = item.RightColor,
                    Location = new Point(xRight, startY + i * lineSpace),
                    AutoSize = true
                };
                Controls.Add(lblLeft);
                Controls.Add(lblRight);
            }
            // 添加所有顶层控件
            Controls.Add(lblTitle);
            Controls.Add(btnClose);
            Controls.Add(divider);
        }
        #endregion

        #region 无边框标题栏拖动(原有封装逻辑)
        private void Form_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // The negated client position keeps the grabbed point under the cursor: a press at
                // (120, 30) with the cursor at screen (700, 400) gives mouseOff (-120, -30).
                mouseOff = new Point(-e.X, -e.Y);
                isDragging = true;
            }
        }

        private void Form_MouseMove(object sender, MouseEventArgs e)
        {
            if (isDragging)
            {
                // Continuing the example, the form moves to (580, 370).
                Point cursorPos = Control.MousePosition;
                cursorPos.Offset(mouseOff.X, mouseOff.Y);
                this.Location = cursorPos;
            }
        }

        private void Form_MouseUp(object sender, MouseEventArgs e)
        {
            // Any button release ends the drag, not only the left one.
            isDragging = false;
        }
        #endregion


        #region 绘制圆角边框 + 区域裁剪
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;

            // The rectangle is one pixel smaller than the form so the right and bottom edges lie
            // inside it.
            Rectangle baseRect = new Rectangle(0, 0, Width - 1, Height - 1);
            GraphicsPath path = GetRoundPath(baseRect, 18);
            // The region is rebuilt on every paint and clips the window to the rounded outline.
            this.Region = new Region(path);

            Pen borderPen = new Pen(Color.FromArgb(86, 96, 132), 2);
            // The stroke is centred on the region's own boundary, so only its inner part remains
            // visible.
            g.DrawPath(borderPen, path);
            borderPen.Dispose();
        }

        private GraphicsPath GetRoundPath(Rectangle rect, int radius)
        {
            GraphicsPath path = new GraphicsPath();
            // The radius is used as each arc's bounding box size, so corners curve with half of
            // it, 9 px for 18; arcs run clockwise from the top-left corner.
            path.AddArc(rect.X, rect.Y, radius, radius, 180, 90);
            path.AddArc(rect.Right - radius, rect.Y, radius, radius, 270, 90);
            path.AddArc(rect.Right - radius, rect.Bottom - radius, radius, radius, 0, 90);
            path.AddArc(rect.X, rect.Bottom - radius, radius, radius, 90, 90);
            // Closing the figure joins the four arcs with straight edges.
            path.CloseAllFigures();
            return path;
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            // components exists only after InitializeComponent and holds nothing else.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Its ClientSize and Text are soon superseded or unseen: InitDialogUI sets the real size,
        /// and the borderless dialog kept off the taskbar never shows this title.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(800, 450);
            this.Text = "TradeInfoForm";
        }
    }
}
