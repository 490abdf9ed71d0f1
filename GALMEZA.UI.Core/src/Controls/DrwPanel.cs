/*
 * Fills the region given to Draw with BackBrush through a rounded-rectangle path from DrawUtil
 * with corner value 5, after storing the region as ClientRectangle. A null path skips the fill;
 * BackBrush starts white and may be replaced.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace GALMEZA.UI.Core.Controls
{
    public class DrwPanel : AModule
    {
        public Brush BackBrush { get; set; }
        public DrwPanel(Control control) : base(control)
        {
            this.BackBrush = new SolidBrush(Color.White);
        }

        public override void Draw(Graphics g, Rectangle rect)
        {
            this.ClientRectangle = rect;
            int posX = this.ClientRectangle.Left;
            int posY = this.ClientRectangle.Top;
            GraphicsPath path = DrawUtil.DrawRoundRect(posX, posY, this.ClientRectangle.Width, this.ClientRectangle.Height, 5);
            if (path != null)
            {
                g.FillPath(this.BackBrush, path);
            }
        }
    }
}
