/*
 * Shows a dimmed overlay over the whole client area of the owning form, with a centred dialog box
 * that the caller draws through a callback, plus one or two drawn buttons. Modal stores the button
 * layout, box size, texts and callbacks, then sizes the panel to the form and shows it. Each paint
 * recentres the box and lays out the button rectangles. A button click or Enter/Escape runs the
 * matching callback and hides the panel. Clicking outside the box or resizing also hides it unless
 * AutoSize is set.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GALMEZA.UI.Core.Controls;

namespace GALMEZA.Control.Mask;

public class PGMask : Panel
{
	private DrwButton btnYes = null;

	private DrwButton btnNo = null;

	private Action Action1;

	private Action Action2;

	private Action Action3;

	private bool MultiLine;

	public bool AutoSize;

	private MessageBoxButtons MsgBoxBtns { get; set; }

	private Rectangle ModalRectangle { get; set; }

	public Action<Graphics, Rectangle> CustomDraw { get; set; }

	public Rectangle RectYes { get; set; }

	public Rectangle RectNo { get; set; }

	public PGMask()
	{
		base.BackColor = Color.White;
		AutoSize = false;
		base.Visible = false;
		// Opaque skips background erasing, so OnPaint's translucent fill blends over whatever was
		// last drawn beneath the panel.
		SetStyle(ControlStyles.Opaque | ControlStyles.SupportsTransparentBackColor, value: true);
		Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		btnYes = new DrwButton(this)
		{
			Text = "是",
			IsFillet = false,
			MouseEnteredFont = global::UI.Style.Common.FontCommon.BtnFontSmall,
			FocusedFont = global::UI.Style.Common.FontCommon.BtnFontSmall
		};
		btnYes.Font = btnYes.MouseEnteredFont;
		btnYes.Click += BtnYes_Click;
		btnNo = new DrwButton(this)
		{
			Text = "否",
			BackColor = Color.Transparent,
			ForeColor = Color.FromArgb(18, 146, 218),
			MouseEnteredFrColor = Color.FromArgb(255, 255, 255),
			FocusedFrColor = Color.FromArgb(34, 162, 250),
			BorderColor = Color.FromArgb(34, 162, 250),
			IsDrawBorder = true,
			IsFillet = false
		};
		btnNo.Click += BtnNo_Click;
		btnNo.MouseEnteredFont = global::UI.Style.Common.FontCommon.BtnFontSmall;
		btnNo.FocusedFont = global::UI.Style.Common.FontCommon.BtnFontSmall;
		btnNo.Font = btnNo.MouseEnteredFont;
		base.MouseClick += CmptMask_MouseClick;
		base.SizeChanged += CmptMask_SizeChanged;
	}

	private void BtnNo_Click(object sender, EventArgs e)
	{
		// The handler acts only for these three layouts. It runs the callback before hiding, so
		// the callback still sees the panel as visible.
		if (MessageBoxButtons.YesNo == MsgBoxBtns || MessageBoxButtons.YesNoCancel == MsgBoxBtns || MsgBoxBtns == MessageBoxButtons.OK)
		{
			Action2?.Invoke();
			base.Visible = false;
		}
	}

	private void BtnYes_Click(object sender, EventArgs e)
	{
		if (MessageBoxButtons.YesNo == MsgBoxBtns || MessageBoxButtons.YesNoCancel == MsgBoxBtns || MsgBoxBtns == MessageBoxButtons.OK)
		{
			Action1?.Invoke();
			base.Visible = false;
		}
	}

	private void CmptMask_SizeChanged(object sender, EventArgs e)
	{
		// Modal sets Size before Visible, so this hide runs first and does not undo the show that
		// follows.
		if (!AutoSize)
		{
			base.Visible = false;
		}
	}

	private void CmptMask_MouseClick(object sender, MouseEventArgs e)
	{
		// ModalRectangle holds the position from the last paint, so clicks are tested against the
		// box as it was drawn.
		if (!ModalRectangle.Contains(e.Location) && !AutoSize)
		{
			base.Visible = false;
		}
	}

	protected override void OnPaint(PaintEventArgs e)
	{
		Graphics graphics = e.Graphics;
		// Alpha 50 gives a light black tint over the form.
		using (SolidBrush brush = new SolidBrush(Color.FromArgb(50, 0, 0, 0)))
		{
			graphics.FillRectangle(brush, ClientRectangle);
		}
		// Recentres the box each paint. For example, a client area of 800x600 with a 300x200 box
		// gives a top-left corner of (250,200).
		ModalRectangle = new Rectangle((ClientRectangle.Width - ModalRectangle.Width) / 2, (ClientRectangle.Height - ModalRectangle.Height) / 2, ModalRectangle.Width, ModalRectangle.Height);
		// The buffer covers only the box, so filling ClientRectangle below paints just the box
		// background.
		BufferedGraphics bufferedGraphics = BufferedGraphicsManager.Current.Allocate(graphics, ModalRectangle);
		Graphics bufferGraphics = bufferedGraphics.Graphics;
		using (SolidBrush backBrush = new SolidBrush(base.BackColor))
		{
			bufferGraphics.FillRectangle(backBrush, ClientRectangle);
		}
		DrawModal(bufferGraphics);
		bufferedGraphics.Render(graphics);
		bufferedGraphics.Dispose();
	}

	private void DrawModal(Graphics g)
	{
		int left = ModalRectangle.Left;
		int centerX = left + ModalRectangle.Width / 2;
		CustomDraw?.Invoke(g, ModalRectangle);
		switch (MsgBoxBtns)
		{
		case MessageBoxButtons.OK:
		{
			// The button width is the text width plus 11, with a minimum of 70. Math.Max keeps the
			// button from starting left of the box.
			int okWidth = Math.Max(70, 11 + (int)g.MeasureString(btnYes.Text, btnYes.Font).Width);
			if (MultiLine)
			{
				// A multi-line layout places the buttons 35 pixels above the bottom of the box;
				// otherwise they sit 55 pixels above it.
				RectYes = new Rectangle(Math.Max(left, centerX - okWidth / 2), ModalRectangle.Bottom - 35, okWidth, 20);
				btnYes.Draw(g, RectYes);
			}
			else
			{
				RectYes = new Rectangle(Math.Max(left, centerX - okWidth / 2), ModalRectangle.Bottom - 55, okWidth, 20);
				btnYes.Draw(g, RectYes);
			}
			break;
		}
		case MessageBoxButtons.YesNo:
		{
			int yesWidth = Math.Max(70, 11 + (int)g.MeasureString(btnYes.Text, btnYes.Font).Width);
			if (MultiLine)
			{
				// The two buttons sit a gap of Width/20 either side of centre. For example, with a
				// box 300 wide at left 250, centreX is 400 and the gap is 15, so a 70-wide yes
				// button starts at 315 and the no button at 415.
				RectYes = new Rectangle(Math.Max(left, centerX - yesWidth - ModalRectangle.Width / 20), ModalRectangle.Bottom - 35, yesWidth, 20);
				btnYes.Draw(g, RectYes);
			}
			else
			{
				RectYes = new Rectangle(Math.Max(left, centerX - yesWidth - ModalRectangle.Width / 20), ModalRectangle.Bottom - 55, yesWidth, 20);
				btnYes.Draw(g, RectYes);
			}
			int noWidth = Math.Max(70, 11 + (int)g.MeasureString(btnNo.Text, btnNo.Font).Width);
			if (MultiLine)
			{
				RectNo = new Rectangle(centerX + ModalRectangle.Width / 20, ModalRectangle.Bottom - 35, noWidth, 20);
				btnNo.Draw(g, RectNo);
			}
			else
			{
				btnNo.Draw(g, new Rectangle(centerX + ModalRectangle.Width / 20, ModalRectangle.Bottom - 55, noWidth, 20));
			}
			break;
		}
		}
	}

	public void Modal(MessageBoxButtons msgBoxBtns, Size size, Action<Graphics, Rectangle> customDraw, bool multiLine, Action action1, Action action2, Action action3, string btnText1 = null, string btnText2 = null, string btnText3 = null)
	{
		MsgBoxBtns = msgBoxBtns;
		// Only the size matters here, because the location is set on every paint.
		ModalRectangle = new Rectangle(Point.Empty, size);
		CustomDraw = customDraw;
		MultiLine = multiLine;
		switch (MsgBoxBtns)
		{
		default:
			// This throws before the callbacks are replaced, although the layout, size, drawing
			// callback and multi-line flag have already been changed.
			throw new NotSupportedException();
		case MessageBoxButtons.OK:
			if (!string.IsNullOrEmpty(btnText1))
			{
				btnYes.Text = btnText1;
			}
			else
			{
				btnYes.Text = "是";
			}
			break;
		case MessageBoxButtons.YesNo:
			if (!string.IsNullOrEmpty(btnText1))
			{
				btnYes.Text = btnText1;
			}
			else
			{
				btnYes.Text = "是";
			}
			if (!string.IsNullOrEmpty(btnText2))
			{
				btnNo.Text = btnText2;
			}
			else
			{
				btnNo.Text = "否";
			}
			break;
		}
		Action1 = action1;
		Action2 = action2;
		Action3 = action3;
		base.Location = new Point(0, 0);
		// FindForm must return a form, so the panel has to be placed on one before this call.
		base.Size = FindForm().ClientSize;
		base.Visible = true;
		// Focus lets OnKeyPress receive Enter and Escape.
		Focus();
	}

	protected override void OnKeyPress(KeyPressEventArgs e)
	{
		// Keyboard shortcuts apply only to the YesNo layout.
		if (base.Visible && MsgBoxBtns == MessageBoxButtons.YesNo)
		{
			switch (e.KeyChar)
			{
			case '\r':
				btnYes.OnClick(null);
				break;
			case '\u001b':
				btnNo.OnClick(null);
				break;
			}
		}
		base.OnKeyPress(e);
	}

	private void InitializeComponent()
	{
		SuspendLayout();
		BackColor = Color.FromArgb(251, 251, 251);
		ResumeLayout(false);
	}
}
