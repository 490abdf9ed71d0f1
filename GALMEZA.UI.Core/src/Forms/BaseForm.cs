using GALMEZA.UI.Core.Component;
using GALMEZA.UI.Core.Resources;
using GALMEZA.UI.ViewModel;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace GALMEZA.UI.Core.Forms
{
    /// <summary>
    /// 行情、交易等主窗口的基类：窗体信息（布局保存）、分组号（标题栏右侧，点击弹出分组键盘）、
    /// 标题栏合约图标、停靠（拖动到其它窗口边缘时吸附）。
    /// </summary>
    public class BaseForm : DefForm
    {
        /// <summary>
        /// 吸附距离
        /// </summary>
        private const int DockDistance = 10;

        private Image symbolIcon;
        private bool docking;

        public BaseForm()
        {
        }

        /// <summary>
        /// 窗体信息（类型、合约），保存布局时使用
        /// </summary>
        public FormInfoModel Model { get; set; } = new FormInfoModel();

        public string FormName { get; set; }
        public string FrmSetParam1 { get; set; }
        public string FrmSetParam2 { get; set; }

        /// <summary>
        /// 当前合约的类型代码（11000 及以上为期货）
        /// </summary>
        public int SymbolTypeCode { get; set; }

        /// <summary>
        /// 可设置分组
        /// </summary>
        public virtual bool CanGroup => false;

        /// <summary>
        /// 拖动时吸附到其它窗口边缘
        /// </summary>
        protected virtual bool IsDock => false;

        /// <summary>
        /// 标题栏区域
        /// </summary>
        public Rectangle TitleRect => new Rectangle(0, 0, ClientSize.Width, ClientPadding.Top);

        /// <summary>
        /// 分组号区域（控制框左侧）
        /// </summary>
        private Rectangle GroupRect => new Rectangle(ControlBoxRectangle.Left - 24, 7, 18, 18);

        /// <summary>
        /// 保存窗体信息：位置大小写入 Model
        /// </summary>
        public virtual FormInfoModel SaveTableHead()
        {
            Model.Rect = Bounds;
            return Model;
        }

        /// <summary>
        /// 按保存的窗体信息恢复（子类实现）
        /// </summary>
        public virtual void LoadTableHeadAsync()
        {
        }

        /// <summary>
        /// 在界面线程执行
        /// </summary>
        public void InvokeControlValue(Action action)
        {
            if (InvokeRequired)
            {
                Invoke(action);
            }
            else
            {
                action();
            }
        }

        /// <summary>
        /// 按合约类型选择标题栏中合约后面的图标
        /// </summary>
        public void TitleSymbolIcon()
        {
            symbolIcon = SymbolTypeCode >= 11000 ? CoreRes.icon_title_future : CoreRes.icon_title_stock_hk;
            Invalidate(TitleRect);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            if (symbolIcon != null && !string.IsNullOrEmpty(Desc))
            {
                float x = DescLeft + g.MeasureString(Desc, DescFont).Width + 2;
                g.DrawImage(symbolIcon, new RectangleF(x, 8, 16, 16));
            }
            if (CanGroup)
            {
                Rectangle rect = GroupRect;
                g.DrawRectangle(Style.PenBorderSelected, rect);
                using (SolidBrush brush = new SolidBrush(Style.CmptFore))
                {
                    g.DrawString(GroupId.ToString(), Style.Font12, brush, rect, global::UI.Style.Common.StringFormats.MiddleCenter);
                }
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (CanGroup && e.Button == MouseButtons.Left && GroupRect.Contains(e.Location))
            {
                ShowGroupNumber();
                return;
            }
            base.OnMouseDown(e);
        }

        /// <summary>
        /// 弹出分组键盘：当前分组加框，其它窗口已用的分组标色
        /// </summary>
        private void ShowGroupNumber()
        {
            var keypad = GroupNumber.GetInstance();
            keypad.CurForm = this;
            keypad.DelBorder();
            keypad.InitBgColor();
            var used = Application.OpenForms.OfType<BaseForm>().Where(f => f != this && f.CanGroup).Select(f => f.GroupId.ToString());
            keypad.SetBgColor(string.Join(",", used), GroupId.ToString());
            keypad.SetBorder(GroupId.ToString());
            Rectangle rect = GroupRect;
            keypad.Location = PointToScreen(new Point(rect.Left, rect.Bottom));
            // 键盘只有一个，不挂在某个窗口下（换 owner 时 Mono 会把它移出桌面，owner 关闭时会连带关闭），置顶显示
            keypad.TopMost = true;
            keypad.Show();
        }

        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);
            if (!IsDock || docking || WindowState != FormWindowState.Normal)
            {
                return;
            }
            // 与其它可见窗口的边缘距离小于 DockDistance 时贴上
            Rectangle me = Bounds;
            int x = me.X, y = me.Y;
            foreach (Form other in Application.OpenForms)
            {
                if (other == this || !other.Visible || other.WindowState != FormWindowState.Normal)
                {
                    continue;
                }
                Rectangle o = other.Bounds;
                bool overlapY = me.Bottom > o.Top && me.Top < o.Bottom;
                bool overlapX = me.Right > o.Left && me.Left < o.Right;
                if (overlapY && Math.Abs(me.Left - o.Right) < DockDistance) x = o.Right;
                else if (overlapY && Math.Abs(me.Right - o.Left) < DockDistance) x = o.Left - me.Width;
                if (overlapX && Math.Abs(me.Top - o.Bottom) < DockDistance) y = o.Bottom;
                else if (overlapX && Math.Abs(me.Bottom - o.Top) < DockDistance) y = o.Top - me.Height;
            }
            if (x != me.X || y != me.Y)
            {
                docking = true;
                Location = new Point(x, y);
                docking = false;
            }
        }
    }
}
