using System.Drawing;
using System.Windows.Forms;

namespace GALMEZA.UI.Core
{
    public abstract class AModule : IModule
    {
        public Color BackColor { get; set; }
        
        public Control Control { get; set; }

        public Rectangle ClientRectangle { get; set; }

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
            // BackColor. The buffer is disposed only after Render has copied it to g.
            using (SolidBrush brush = new SolidBrush(BackColor))
            {
                BufferedGraphics bufferGraics = BufferedGraphicsManager.Current.Allocate(g, rect);
                var gg = bufferGraics.Graphics;
                gg.FillRectangle(brush, rect);
                Draw(gg, rect);
                bufferGraics.Render(g);
                bufferGraics.Dispose();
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
