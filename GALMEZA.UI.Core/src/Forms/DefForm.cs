using GALMEZA.UI.Core.Component;
using GALMEZA.UI.Core.Controls;
using System;
using System.Drawing;
using System.Windows.Forms;
using UI.Style.Common;

namespace GALMEZA.UI.Core.Forms
{
    /// <summary>
    /// 无系统边框的窗体基类：自绘标题栏（图标、描述、控制框、分组号）、高亮边框，
    /// 内容区由 ClientPadding 留出，子类在 AddBackground 中绘制内容。
    /// 按住标题栏拖动窗体，拖动边缘调整大小。
    /// </summary>
    public class DefForm : Form
    {
        private const int IconSize = 16;
        private const int ResizeBorder = 4;

        private readonly DrwControlBox drwControlBox;
        private Point dragOffset;
        private bool dragging;
        private char groupId = '/';

        public DefForm()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            FormBorderStyle = FormBorderStyle.None;
            Type styleType = StyleType;
            BackColor = Style.BackColorProperty.GetValue<Color>(styleType);
            ClientPadding = Style.ClientPaddingProperty.GetValue<Padding>(styleType);
            DescFont = Style.FrmDescFont;
            DescForeColor = Style.FrmTitleDescFore;
            DescBackColor = Style.FrmTitleBack;
            DescFormat = StringFormats.MiddleLeft;
            Moveable = true;
            // 窗体先收到输入框里的按键（快捷键、回车下单、快捷键设置页都挂在窗体的按键事件上）
            KeyPreview = true;
            drwControlBox = new DrwControlBox(this);
            Activated += (s, e) => Invalidate();
            Deactivate += (s, e) => Invalidate();
        }

        /// <summary>
        /// 样式表按确切类型登记（DefForm、NoBorderForm），子类取最近的一个
        /// </summary>
        private Type StyleType
        {
            get
            {
                Type type = GetType();
                while (type != typeof(DefForm) && type != typeof(NoBorderForm))
                {
                    type = type.BaseType;
                }
                return type;
            }
        }

        #region 标题

        /// <summary>
        /// 标题栏显示的描述，空时显示 Text
        /// </summary>
        public string Desc { get; set; }
        public Color DescForeColor { get; set; }
        public Color DescBackColor { get; set; }
        public Font DescFont { get; set; }
        public StringFormat DescFormat { get; set; }

        /// <summary>
        /// 标题栏图标
        /// </summary>
        public Image IConImage { get; set; }

        /// <summary>
        /// 内容区与窗体边缘的距离，Top 为标题栏高度
        /// </summary>
        public Padding ClientPadding { get; set; }

        protected virtual bool IsNeedDescICon => true;
        protected virtual bool IsNeedDescBackColor => true;

        /// <summary>
        /// 窗体阴影
        /// </summary>
        protected virtual bool IsSupportAreo => true;

        /// <summary>
        /// 标题文字的起点（图标之后）
        /// </summary>
        protected int DescLeft => ClientPadding.Left + (IsNeedDescICon && IConImage != null ? IconSize + 2 : 0);

        /// <summary>
        /// 控制框（最小化、最大化、关闭）所在区域
        /// </summary>
        public Rectangle ControlBoxRectangle { get; private set; }

        /// <summary>
        /// 最大化时在工作区之外多出的宽度、高度（窗体 Padding）
        /// </summary>
        public int HorizontalPadding => Padding.Horizontal;
        public int VerticalPadding => Padding.Vertical;

        #endregion

        /// <summary>
        /// 按住标题栏可拖动
        /// </summary>
        public bool Moveable { get; set; }

        public virtual bool IsHighlightBorder { get; set; } = true;

        /// <summary>
        /// 分组号：同组窗体联动合约，'/' 表示不分组
        /// </summary>
        public char GroupId
        {
            get { return groupId; }
            set
            {
                groupId = value;
                Invalidate();
            }
        }

        /// <summary>
        /// 分组键盘选中分组
        /// </summary>
        public void TriggerSetGroup(string group)
        {
            if (!string.IsNullOrEmpty(group))
            {
                GroupId = group[0];
            }
            GroupNumber.GetInstance().Hide();
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                if (IsSupportAreo)
                {
                    cp.ClassStyle |= Win32.CS_DROPSHADOW;
                }
                return cp;
            }
        }

        /// <summary>
        /// 内容绘制
        /// </summary>
        protected virtual void AddBackground(Graphics g)
        {
        }

        /// <summary>
        /// 激活时用选中色画边框，否则用分隔线色
        /// </summary>
        public virtual void PaintHighlightBorder(Graphics g)
        {
            g.DrawRectangle(ActiveForm == this ? Style.PenBorderSelected : Style.PenSpliter, 0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            int titleHeight = ClientPadding.Top;
            if (IsNeedDescBackColor && !DescBackColor.IsEmpty)
            {
                using (SolidBrush brush = new SolidBrush(DescBackColor))
                {
                    g.FillRectangle(brush, 0, 0, ClientSize.Width, titleHeight);
                }
            }
            if (IsNeedDescICon && IConImage != null)
            {
                g.DrawImage(IConImage, new Rectangle(ClientPadding.Left, 8, IconSize, IconSize));
            }
            int boxWidth = 3 * 13 + 2 * DrwControlBox.SpaceX;
            ControlBoxRectangle = new Rectangle(ClientSize.Width - ClientPadding.Right - boxWidth, 10, boxWidth, 13);
            string title = string.IsNullOrEmpty(Desc) ? Text : Desc;
            if (!string.IsNullOrEmpty(title))
            {
                using (SolidBrush brush = new SolidBrush(DescForeColor))
                {
                    g.DrawString(title, DescFont, brush, new RectangleF(DescLeft, 4, Math.Max(0, ControlBoxRectangle.Left - DescLeft), 20), DescFormat);
                }
            }
            drwControlBox.Draw(g, ControlBoxRectangle);
            AddBackground(g);
            if (IsHighlightBorder)
            {
                PaintHighlightBorder(g);
            }
            base.OnPaint(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left && Moveable && e.Y < ClientPadding.Top && !ControlBoxRectangle.Contains(e.Location))
            {
                dragging = true;
                dragOffset = e.Location;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (dragging && e.Button == MouseButtons.Left)
            {
                Location = new Point(Location.X + e.X - dragOffset.X, Location.Y + e.Y - dragOffset.Y);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            dragging = false;
        }

        /// <summary>
        /// 无边框窗体：边缘返回调整大小的命中值
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            if (m.Msg == Win32.WM_NCHITTEST && WindowState == FormWindowState.Normal && (int)m.Result == Win32.HTCLIENT)
            {
                Point p = PointToClient(new Point((short)((long)m.LParam & 0xFFFF), (short)(((long)m.LParam >> 16) & 0xFFFF)));
                bool left = p.X < ResizeBorder, right = p.X >= ClientSize.Width - ResizeBorder;
                bool top = p.Y < ResizeBorder, bottom = p.Y >= ClientSize.Height - ResizeBorder;
                if (top && left) m.Result = (IntPtr)Win32.HTTOPLEFT;
                else if (top && right) m.Result = (IntPtr)Win32.HTTOPRIGHT;
                else if (bottom && left) m.Result = (IntPtr)Win32.HTBOTTOMLEFT;
                else if (bottom && right) m.Result = (IntPtr)Win32.HTBOTTOMRIGHT;
                else if (left) m.Result = (IntPtr)Win32.HTLEFT;
                else if (right) m.Result = (IntPtr)Win32.HTRIGHT;
                else if (top) m.Result = (IntPtr)Win32.HTTOP;
                else if (bottom) m.Result = (IntPtr)Win32.HTBOTTOM;
            }
        }
    }

    /// <summary>
    /// 对话框基类：底部留出按钮行（ClientPadding 取自样式表的 NoBorderForm 项）
    /// </summary>
    public class NoBorderForm : DefForm
    {
    }
}
