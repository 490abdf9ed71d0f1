/*
 * Draws a message inside a borderless popup laid over its owner form, with a yes/no button pair
 * whose labels the caller can replace. The four-argument Show places the popup over the owner's
 * client area in screen coordinates and shows it only for YesNo. AddBackground then paints the
 * message wrapped to ModalWidth.
 */
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Controls;
using GALMEZA.UI.Core.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace VTradePro.FrmCommon
{
    public class FrmModal : MenuForm
    {
        private DrwButton btnYes;

        private DrwButton btnNo;
        private Font msgFont;
        private IContainer components = null;

        private MessageBoxButtons MsgBoxBtns { get; set; }
        public string Message { get; set; }

        /// <summary>
        /// Width in pixels that the message wraps to, 100 by default; it also drives the height
        /// estimate in AddBackground.
        /// </summary>
        public int ModalWidth { get; set; }

        public FrmModal()
        {
            InitializeComponent();
            FormBorderStyle = FormBorderStyle.None;
            // Reads the current window style and ORs in the popup flag, so the other style bits
            // are kept.
            Win32.SetWindowLong(Handle, Win32.GWL_STYLE, Win32.GetWindowLong(Handle, Win32.GWL_STYLE) | Win32.WS_POPUP);
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            Init();
        }

        private void Init()
        {
            MsgBoxBtns = MessageBoxButtons.YesNo;
            btnYes = new DrwButton(this) { Text = "是" };
            btnNo = new DrwButton(this) { Text = "否" };
            msgFont = new Font("微软雅黑", 16.25f, FontStyle.Bold, GraphicsUnit.Point, 134);
            ModalWidth = 100;
        }

        protected override void AddBackground(Graphics g)
        {
            int y = 10;

            System.Drawing.SizeF sizeF = g.MeasureString(Message, msgFont);
            // Estimates the wrapped height as one line per ModalWidth of single-line width,
            // rounded down, plus one. For example, text 250 wide and 30 high at width 100 gives 3
            // lines, or 90 pixels.
            float height = sizeF.Height * (float)(1 + (int)((double)sizeF.Width / (double)ModalWidth));
            using (SolidBrush brush = new SolidBrush(Color.FromArgb((int)byte.MaxValue, 31, 40, 56)))
                g.DrawString(Message, msgFont, (Brush)brush, new Rectangle(5, y, ModalWidth, (int)height));
            if (MsgBoxBtns == MessageBoxButtons.YesNo)
            {
                btnYes.Draw(g, default(Rectangle));
            }
        }

        public void Show(IWin32Window owner, MessageBoxButtons btns, string textOK = "")
        {
            MsgBoxBtns = btns;
        }

        public void Show(IWin32Window owner, MessageBoxButtons btns, string textLeft, string textRight)
        {
            MsgBoxBtns = btns;

            // Precondition: the owner's handle must belong to a Form; otherwise form is null and
            // the next line throws.
            Form form = Control.FromHandle(owner.Handle) as Form;
            // Covers the owner's client area, using its top-left corner in screen coordinates and
            // its client size.
            Location = form.PointToScreen(form.ClientRectangle.Location);
            Size = form.ClientSize;
            switch (btns)
            {
                case MessageBoxButtons.YesNo:
                    // A null or empty text keeps the current label on that button.
                    if (!string.IsNullOrEmpty(textLeft))
                    {
                        btnYes.Text = textLeft;
                    }
                    if (!string.IsNullOrEmpty(textRight))
                    {
                        btnNo.Text = textRight;
                    }
                    break;
                default:
                    // Any other button set returns without showing the popup.
                    return;
            }
            Show(owner);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleDimensions = new SizeF(6F, 12F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.Black;
            ClientSize = new Size(284, 284);
            Name = "FrmModal";
            ShowInTaskbar = false;
            Text = "FrmModal";
            ResumeLayout(false);
        }
    }
}
