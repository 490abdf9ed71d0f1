/*
 * Draws a progress bar entirely by its own code as rounded rectangles. The constructor turns on
 * user painting and double buffering so that OnPaint does all the drawing. Each paint fills a
 * full-size rounded track in BackgroundColor, then a rounded fill in a fixed colour whose width is
 * Value divided by Maximum of the control's width.
 */
using GALMEZA.UI.Core;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace GALMEZA.UI.Core.Controls.Def
{
    public class DefProgressBar : ProgressBar
    {
        #region Properties
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Color BackColor
        {
            // BackColor always reports Transparent and has no setter, so the background comes only
            // from BackgroundColor.
            get { return Color.Transparent; }
        }

        public override Size MinimumSize
        {
            // MinimumSize is fixed at 500 by 5 and cannot be changed.
            get { return new Size(500, 5); }

        }

        public Color BackgroundColor { get; set; } = SystemColors.Control;

        #endregion

        #region Constructor
        public DefProgressBar() 
        {
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
        }
        #endregion

        #region Event
        #region - OnPaint
        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
            e.Graphics.PixelOffsetMode = PixelOffsetMode.Half;
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

            SolidBrush brush = null;
            Rectangle rec = new Rectangle(0, 0, this.Width, this.Height);


            GraphicsPath path = DrawUtil.DrawRoundRect(1f, 1f, rec.Width - 1, rec.Height - 1, 3);
            e.Graphics.FillPath(new SolidBrush(this.BackgroundColor), path);
            rec.Height -= 1;
            // For example, Width 500, Value 50 and Maximum 100 give 500 × 0.5 − 4 = 246.
            rec.Width = (int)(rec.Width * (((double)this.Value) / ((double)this.Maximum))) - 4;
            brush = new SolidBrush(Color.FromArgb(255, 23, 84));
            // Below Value 3 only the track is drawn.
            if (this.Value >= 3)
            {
                path = DrawUtil.DrawRoundRect(1f, 1f, rec.Width, rec.Height, 3);
                e.Graphics.FillPath(brush, path);
            }
        }
        #endregion
        #endregion

        #region Method
        #region - InitializeComponent
        private void InitializeComponent()
        {
            this.SuspendLayout();
            //
            // DefProgressBar
            //
            this.ResumeLayout(false);
        }
        #endregion
        #endregion
    }
}
