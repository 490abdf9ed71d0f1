using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace GALMEZA.UI.Core
{
    public abstract class AModule : IModule
    {
        public Color BackColor { get; set; }
        
        public Control Control { get; set; }

        public Rectangle ClientRectangle { get; set; }

        /// <summary>
        /// 显示中的弹出菜单：画在宿主控件最上层，落在其区域内的鼠标只归菜单
        /// </summary>
        internal static readonly List<AModule> Popups = new List<AModule>();

        /// <summary>
        /// p 落在同一宿主控件上另一个显示中的弹出菜单里
        /// </summary>
        protected bool IsUnderPopup(Point p)
        {
            return Popups.Exists(m => m != this && m.Control == Control && m.ClientRectangle.Contains(p));
        }

        public AModule(Control control)
        {
            Control = control;
            BackColor = control.BackColor;
        }

        /// <summary>
        /// 绘制
        /// </summary>
        /// <param name="g"></param>
        /// <param name="rect"></param>
        public void DoubleBufferDraw(Graphics g, Rectangle rect)
        {
            if (rect.Width <= 0 || rect.Height <= 0)
            {
                return;
            }
            // The background is filled before Draw so the subclass paints over this module's
            // BackColor. The buffer's origin is rect's top-left corner, so Draw works in the
            // control's coordinates (Mono's BufferedGraphics leaves that shift out, and what it
            // drew landed rect.Location further on than the clicks do).
            using (SolidBrush brush = new SolidBrush(BackColor))
            using (Bitmap buffer = new Bitmap(rect.Width, rect.Height))
            using (Graphics gg = Graphics.FromImage(buffer))
            {
                gg.TranslateTransform(-rect.X, -rect.Y);
                gg.FillRectangle(brush, rect);
                Draw(gg, rect);
                g.DrawImage(buffer, rect);
            }
        }

        /// <summary>
        /// 绘制
        /// </summary>
        /// <param name="g"></param>
        /// <param name="rect"></param>
        public abstract void Draw(Graphics g, Rectangle rect);

        /// <summary>
        ///  绘制背景的函数
        /// </summary>
        /// <param name="g"></param>
        public virtual void DrawBackground(Graphics g)
        {

        }

        protected void Invalidate(Rectangle rect)
        {
            if (!Control.IsHandleCreated)
            {
                return;
            }
            if (Control.InvokeRequired)
            {
                Control.BeginInvoke(new MethodInvoker(() => Control.Invalidate(rect)));
                return;
            }
            Control.Invalidate(rect);
        }

        public void Invalidate()
        {
            // Market pushes call this from worker threads; under Mono a repaint asked from another
            // thread corrupts the GDI+ regions of the control, so it is asked on the UI thread.
            // A closed (disposed) or not yet shown control has no window to invoke on or repaint.
            if (!Control.IsHandleCreated)
            {
                return;
            }
            if (Control.InvokeRequired)
            {
                Control.BeginInvoke(new MethodInvoker(Invalidate));
                return;
            }
            // This invalidates only the area from the last layout; it stays empty until
            // ClientRectangle is set.
            Control.Invalidate(ClientRectangle);
        }
    }
}
