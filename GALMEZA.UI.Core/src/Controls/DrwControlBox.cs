/*
 * Draws the form's close, maximize and minimize buttons right-aligned along the top of a region of
 * a host control, and acts on clicks over them. Draw lays the buttons out from right to left and
 * stores their rectangles in CloseBox, MaxBox and MinBox. The mouse handlers hit-test against
 * those stored rectangles, so a button responds only after it has been painted once. Hover is
 * tracked in FocusRect: Draw compares it with each button to choose the highlighted image, and its
 * setter repaints only when the hovered button changes.
 */
using GALMEZA.UI.Core.Forms;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace GALMEZA.UI.Core.Controls
{
    internal class DrwControlBox : AModule
    {
        /// <summary>
        /// Horizontal gap in pixels between neighbouring buttons.
        /// </summary>
        public static readonly int SpaceX = 6;

        public DrwControlBox(Control control) : base(control)
        {
            this.BoxSize = new Size(13, 13);
            this.Init();
        }

        private void Init()
        {
            this.Control.MouseMove += Control_MouseMove;
            this.Control.MouseClick += Control_MouseClick;
            this.Control.MouseLeave += Control_MouseLeave;
        }

        private Rectangle focusRect = new Rectangle();
        private Rectangle FocusRect
        {
            get { return this.focusRect; }
            set
            {
                // Comparing before assigning keeps every mouse move from forcing a repaint.
                if (this.focusRect != value)
                {
                    this.focusRect = value;
                    this.Invalidate();
                }
            }
        }

        public Size BoxSize { get; set; }

        private Rectangle MinBox { get; set; }

        private Rectangle MaxBox { get; set; }

        private Rectangle CloseBox { get; set; }

        private void Control_MouseClick(object sender, MouseEventArgs e)
        {
            Form form = this.Control.FindForm();
            // Clicks are ignored when the form hides its control box. Close is tested first, then
            // maximize, then minimize.
            if (this.ClientRectangle.Contains(e.Location) &&
                form.ControlBox)
            {
                if (this.CloseBox.Contains(e.Location))
                {
                    form.Close();
                }
                else
                {
                    if (this.MaxBox.Contains(e.Location))
                    {
                        if (form is DefForm)
                        {
                            // For a DefForm, the maximum size is widened to the screen working
                            // area plus the form's horizontal and vertical padding before
                            // toggling. This keeps Maximized from being capped below that size.
                            var size = Screen.FromHandle(form.Handle).WorkingArea.Size;
                            size.Width += ((DefForm)form).HorizontalPadding;
                            size.Height += ((DefForm)form).VerticalPadding;
                            form.MaximumSize = size;
                        }
                        // The maximize button toggles between Maximized and Normal.
                        form.WindowState = (FormWindowState.Maximized == form.WindowState) ? FormWindowState.Normal : FormWindowState.Maximized;
                    }
                    else
                    {
                        if (this.MinBox.Contains(e.Location))
                        {
                            form.WindowState = FormWindowState.Minimized;
                        }
                    }
                }
            }
        }

        private void Control_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.ClientRectangle.Contains(e.Location))
            {
                if (this.CloseBox.Contains(e.Location))
                {
                    this.FocusRect = this.CloseBox;
                }
                else
                {
                    if (this.MaxBox.Contains(e.Location))
                    {
                        this.FocusRect = this.MaxBox;
                    }
                    else
                    {
                        if (this.MinBox.Contains(e.Location))
                        {
                            this.FocusRect = this.MinBox;
                        }
                        else
                        {
                            // An empty rectangle matches no laid-out button, so Draw shows every
                            // button with its normal image.
                            this.FocusRect = new Rectangle();
                        }
                    }
                }
            }
            else
            {
                this.FocusRect = new Rectangle();
            }
        }

        private void Control_MouseLeave(object sender, EventArgs e)
        {
            // MouseMove stops firing once the pointer leaves the host, so hover is cleared here
            // instead.
            this.FocusRect = new Rectangle();
        }

        public override void Draw(Graphics g, Rectangle rect)
        {
            this.ClientRectangle = rect;
            Form form = this.Control.FindForm();
            // With ControlBox off, nothing is drawn and the stored button rectangles keep their
            // last values.
            if (form.ControlBox)
            {
                using (var brush = new SolidBrush(Color.FromArgb(50, BackColor.R, BackColor.G, BackColor.B)))
                {
                    // Layout runs leftwards from the right edge. With right edge 200 and 13x13
                    // boxes, close sits at x 187, maximize at 168 and minimize at 149; without a
                    // maximize button, minimize moves to 168.
                    int x = this.ClientRectangle.Right;
                    x -= this.BoxSize.Width;
                    this.CloseBox = new Rectangle(new Point(x, this.ClientRectangle.Top), this.BoxSize);
                    // Hover is detected by equality with the rectangle just computed, so FocusRect
                    // must come from the previous layout at the same position.
                    if (this.FocusRect == this.CloseBox)
                    {
                        g.DrawImage(Resources.CoreRes.icon_32_close_mo, this.CloseBox);
                    }
                    else
                    {
                        g.DrawImage(Resources.CoreRes.icon_32_close, this.CloseBox);
                    }
                    if (form.MaximizeBox)
                    {
                        x -= this.BoxSize.Width;
                        x -= SpaceX;
                        this.MaxBox = new Rectangle(new Point(x, this.ClientRectangle.Top), this.BoxSize);
                        if (this.FocusRect == this.MaxBox)
                        {
                            g.DrawImage(Resources.CoreRes.icon_32_maximize_mo, this.MaxBox);
                        }
                        else
                        {
                            g.DrawImage(Resources.CoreRes.icon_32_maximize, this.MaxBox);
                        }
                    }
                    if (form.MinimizeBox)
                    {
                        x -= this.BoxSize.Width;
                        x -= SpaceX;
                        this.MinBox = new Rectangle(new Point(x, this.ClientRectangle.Top), this.BoxSize);
                        if (this.FocusRect == this.MinBox)
                        {
                            // Unlike the other buttons, the minimize image is not stretched into
                            // MinBox. It is drawn at its own size from a point half a box height
                            // down.
                            g.DrawImage(Resources.CoreRes.icon_32_minimize_mo, new PointF(this.MinBox.X, this.MinBox.Y + this.MinBox.Height / 2));
                        }
                        else
                        {
                            g.DrawImage(Resources.CoreRes.icon_32_minimize, new PointF(this.MinBox.X, this.MinBox.Y + this.MinBox.Height / 2));
                        }
                    }
                }
            }
        }
    }
}
