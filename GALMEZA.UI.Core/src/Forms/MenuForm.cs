using System;
using System.Drawing;
using System.Windows.Forms;

namespace GALMEZA.UI.Core.Forms
{
    /// <summary>
    /// 弹出菜单窗体：无边框、不在任务栏显示，内容由 AddBackground 绘制，外框 1 像素，失去激活时隐藏。
    /// </summary>
    public class MenuForm : Form
    {
        public MenuForm()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            BackColor = Style.BackColorProperty.GetValue<Color>(typeof(Control));
        }

        /// <summary>
        /// 内容绘制
        /// </summary>
        protected virtual void AddBackground(Graphics g)
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            AddBackground(e.Graphics);
            e.Graphics.DrawRectangle(Style.PenBorderSelected, 0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
            base.OnPaint(e);
        }

        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            Hide();
        }
    }
}
