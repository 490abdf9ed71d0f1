/*
 * Builds a fixed-size, borderless information dialog whose controls are all created in code, then
 * lets the user drag it with the left mouse button and paints it with rounded corners. The
 * constructor runs InitializeComponent and then InitFormUI, which sets the final size and lays out
 * a title, a close button, a divider and four label/value rows. The three mouse handlers share
 * mouseOff and leftFlag to move the window, and OnPaint rebuilds the rounded clipping region and
 * its border on every repaint.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
namespace VTradePro.FrmCommon
{
    public class BossUserInfoForm : Form
    {
        // 拖拽窗体：无边框下的窗口拖拽功能
        private Point mouseOff;
        /// <summary>
        /// Set by a left-button press and cleared on a left-button release; while it is set, each
        /// mouse move places the form at the cursor plus mouseOff.
        /// </summary>
        private bool leftFlag;
        /// <summary>
        /// Created in InitializeComponent and disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;

        public BossUserInfoForm()
        {
            // Must run first: it sets ClientSize to 800x450, which InitFormUI then replaces with
            // 920x560 before reading Width for its layout.
            InitializeComponent();
            InitFormUI();
        }

        private void InitFormUI()
        {
            // 主窗体基础属性
            Size = new Size(920, 560);
            BackColor = Color.FromArgb(34, 41, 59);
            // Without a border there is no system title bar, so closing, dragging and the visible
            // edge are provided by the close button, the mouse handlers and OnPaint.
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            // 标题栏鼠标拖动事件绑定（拖动窗口）
            // 标准鼠标事件绑定：按下 → 移动 → 松手
            this.MouseDown += Form_MouseDown;
            this.MouseMove += Form_MouseMove;
            this.MouseUp += Form_MouseUp;
            ShowInTaskbar = false;
            // Expects at least one form to be open already; the first one becomes the owner, so
            // this dialog stays above it.
            Owner = Application.OpenForms[0];

            // 标题控件优化
            Label lblTitle = new Label
            {
                Text = "王小林 · 运营主管",
                Font = new Font("微软雅黑", 32F, FontStyle.Bold),
                ForeColor = Color.FromArgb(220, 225, 240),
                Location = new Point(40, 30),
                AutoSize = true
            };


            // 关闭按钮  
            var btnClose = new Button()
            {
                Text = "×",
                Font = new Font("微软雅黑", 26F),
                ForeColor = Color.FromArgb(140, 155, 190),
                BackColor = Color.Transparent,
                Size = new Size(50, 50),
                Location = new Point(Width - 70, 25),
                FlatStyle = FlatStyle.Flat
            };
            btnClose.FlatAppearance.BorderSize = 0;
            btnClose.Click += (s, e) => Close();
            // 分割线
            Panel divider = new Panel
            {
                BackColor = Color.FromArgb(60, 70, 95),
                Size = new Size(Width - 80, 2),
                Location = new Point(40, 110)
            };
            // 数据列表配置
            var dataList = new[]
            {
                new { Left = "权限等级", Right = "全策略管理", RightColor = Color.White },
                new { Left = "管理策略", Right = "20个", RightColor = Color.White },
                new { Left = "本次登录", Right = "2026-05-27 08:42", RightColor = Color.White },
                new { Left = "策略状态", Right = "正常", RightColor = Color.FromArgb(82, 196, 112) }
            };
            int startY = 150;
            int rowSpace = 75;
            int xLeft = 40;
            // With Width 920 the value column starts at x = 600.
            int xRight = Width - 320;
            Color grey = Color.FromArgb(146, 156, 192);
            // Row i is placed at y = 150 + i * 75, so the four rows land at 150, 225, 300 and 375.
            for (int i = 0; i < dataList.Length; i++)
            {
                var item = dataList[i];

                Label lbl = new Label
                {
                    Text = item.Left,
                    ForeColor = grey,
                    Font = new Font("微软雅黑", 24F),
                    Location = new Point(xLeft, startY + i * rowSpace),
                    AutoSize = true
                };

                Label lblVal = new Label
                {
                    Text = item.Right,
                    ForeColor = item.RightColor,
                    Font = new Font("微软雅黑", 24F),
                    Location = new Point(xRight, startY + i * rowSpace),
                    AutoSize = true
                };

                Controls.Add(lbl);
                Controls.Add(lblVal);
            }

            // The title, close button and divider are added after the rows.
            Controls.Add(lblTitle);
            Controls.Add(btnClose);
            Controls.Add(divider);
        }

        #region 【标题栏拖动窗口功能（原有鼠标拖动逻辑）】
        private void Form_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // The offset is the negated client position of the press; a press at (100, 20)
                // with the cursor at screen (600, 300) gives mouseOff (-100, -20).
                mouseOff = new Point(-e.X, -e.Y);
                leftFlag = true;
            }
        }

        private void Form_MouseMove(object sender, MouseEventArgs e)
        {
            if (leftFlag)
            {
                // Without a border, client and window origins match, so in the example above the
                // form moves to (500, 280) and the grabbed point stays under the cursor.
                Point cursorPos = Control.MousePosition;
                cursorPos.Offset(mouseOff.X, mouseOff.Y);
                this.Location = cursorPos;
            }
        }

        private void Form_MouseUp(object sender, MouseEventArgs e)
        {
            // Only a left release ends the drag; releasing another button leaves it active.
            if (e.Button == MouseButtons.Left)
            {
                leftFlag = false;
            }
        }
        #endregion

        #region 窗体圆角描边绘制
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;

            // The rectangle is one pixel smaller than the form, so the right and bottom edges of
            // the path fall inside the window.
            Rectangle rect = new Rectangle(0, 0, Width - 1, Height - 1);
            var path = GetRoundRect(rect, 16);
            // The region is rebuilt on every paint and clips the window to the rounded shape.
            this.Region = new Region(path);

            Pen borderPen = new Pen(Color.FromArgb(90, 100, 135), 2);
            // The stroke is centred on the same path that bounds the region, so only its inner
            // part stays visible.
            g.DrawPath(borderPen, path);
            borderPen.Dispose();
        }

        private GraphicsPath GetRoundRect(Rectangle rc, int radius)
        {
            GraphicsPath path = new GraphicsPath();
            // The radius is used as the width and height of each arc's bounding box, so corners
            // curve with half that radius, 8 px for 16.
            path.AddArc(rc.X, rc.Y, radius, radius, 180, 90);
            path.AddArc(rc.Right - radius, rc.Y, radius, radius, 270, 90);
            path.AddArc(rc.Right - radius, rc.Bottom - radius, radius, radius, 0, 90);
            path.AddArc(rc.X, rc.Bottom - radius, radius, radius, 90, 90);
            // Closing the figure adds the straight edges between the four corner arcs.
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
        /// Its ClientSize and Text are soon superseded or unseen: InitFormUI sets the size, and the
        /// borderless form hidden from the taskbar never shows its title text.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(800, 450);
            this.Text = "UserInfoForm";
        }
    }
}
