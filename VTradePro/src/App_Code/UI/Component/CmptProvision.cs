/*
 * A popup panel that starts hidden and is opened by calling its own Show, which sizes the panel
 * and close-button areas from the current control size, repaints the parent and raises the panel
 * above its siblings. Painting fills the panel with the form background, draws a 35-pixel header
 * strip in the component color, hands the panel rectangle to CustomDraw, then centers Title in the
 * header. A click inside the close area hides the panel.
 */
using GALMEZA.UI.Core;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using UI.Style.Common;

namespace VTradePro.App_Code.UI.Component
{

	public class CmptProvision : UserControl
	{

		private Rectangle panleRect;

		private Rectangle closeRect;

		public string Title;

		public Font TitleFont;

		public Brush TitleBrush;

		private IContainer components;

		public Action<Graphics, Rectangle> CustomDraw
		{
			get;
			set;
		}

		public Point ShadeLocation
		{
			get
			{
				return this.Location;
			}
			set
			{
				this.Location = value;
			}
		}

		public Color ShadeColor
		{
			get;
			set;
		} = Color.FromArgb(102, 0, 0, 0);

		public float BorderRound
		{
			get;
			set;
		} = 3f;

		public CmptProvision(Size size, Point location)
		{
			base.SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			this.InitializeComponent();
			base.Visible = false;
			this.TitleFont = FontCommon.TextFontBigBold;
			this.TitleBrush = BrushCommon.LabelBrush3;
			base.BackColor = Style.FrmBack;
			base.Size = size;
			base.Location = location;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics graphic = e.Graphics;
			graphic.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
			System.Drawing.Drawing2D.GraphicsPath graphicsPath = (this.BorderRound <= 0f ? DrawUtil.DrawRoundRect((float)(this.panleRect.X + 1), (float)(this.panleRect.Y + 1), (float)(this.panleRect.Width - 2), (float)(this.panleRect.Height - 2), 3f, DrawUtil.RoundPos.Null) : DrawUtil.DrawRoundRect((float)(this.panleRect.X + 1), (float)(this.panleRect.Y + 1), (float)(this.panleRect.Width - 2), (float)(this.panleRect.Height - 2), 3f));
			using (SolidBrush solidBrush = new SolidBrush(base.BackColor))
			{
				using (SolidBrush solidBrush1 = new SolidBrush(Style.CmptBack))
				{
					graphic.FillRectangle(solidBrush, base.ClientRectangle);
					graphic.FillPath(solidBrush, graphicsPath);
					graphic.FillRectangle(solidBrush1, new RectangleF(0f, 0f, (float)base.ClientRectangle.Width, 35f));
				}
			}
			// CustomDraw runs after the backgrounds and before the title, so the title is drawn
			// over anything it paints in the header.
			if (this.CustomDraw != null)
			{
				this.CustomDraw(e.Graphics, this.panleRect);
			}
			// Centers the title horizontally: with a client width of 300 and a title 100 wide, x =
			// 0 + (300 - 100) / 2 = 100.
			float width = graphic.MeasureString(this.Title, this.TitleFont).Width;
			graphic.DrawString(this.Title, this.TitleFont, this.TitleBrush, (float)base.ClientRectangle.Left + (((float)base.ClientRectangle.Width - width) / 2f), 8f);
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			Point location = e.Location;
			// closeRect stays empty until Show runs, so before then no click hides the panel.
			if (this.closeRect.Contains(location))
			{
				base.Hide();
			}
		}

		public new void Show()
		{
			this.panleRect = new Rectangle(Point.Empty, this.Size);
			// A 14-by-14 box 22 pixels in from the right edge, inside the 35-pixel header; a width
			// of 400 gives x from 378 to 392.
			this.closeRect = new Rectangle(base.ClientRectangle.Right - 22, base.ClientRectangle.Top + 13, 14, 14);
			this.Parent.Invalidate();
			base.Show();
			base.BringToFront();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new Container();
			this.AutoScaleMode = AutoScaleMode.Font;
		}
	}
}
