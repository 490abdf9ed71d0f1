/*
 * Shows one shared borderless form at a given screen rectangle and lets the caller paint its
 * content. A static constructor creates the instance. Show recreates it if it was disposed and
 * hides it if it is visible, then installs the caller's draw callback, moves and resizes it, and
 * shows it owned by the given window.
 */
using GALMEZA.UI.Core.Forms;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace VTradePro.FrmCommon
{
    public class FrmMenu : MenuForm
    {
        private System.ComponentModel.IContainer components = null;

        public FrmMenu()
        {
            InitializeComponent();
        }

        private static FrmMenu Instance { get; set; }
        static FrmMenu()
        {
            Instance = new FrmMenu();
        }

        public Action<Graphics, Rectangle> CustomDraw { get; set; }
        protected override void AddBackground(Graphics g)
        {
            Rectangle backRect = ClientRectangle;
            // Shrinks the area by one pixel on each side before passing it to the callback. For
            // example, a 284x284 client gives (1, 1, 282, 282).
            backRect.Inflate(-1, -1);
            CustomDraw?.Invoke(g, backRect);
        }


        public static void Show(IWin32Window window, Rectangle rect, Action<Graphics, Rectangle> draw)
        {
            if (Instance == null || Instance.IsDisposed)
            {
                Instance = new FrmMenu();
            }
            else if (Instance.Visible)
            {
                // Hiding before showing again lets the same instance reappear at the new rectangle
                // with the new callback.
                Instance.Hide();
            }
            Instance.CustomDraw = draw;

            Instance.Location = rect.Location;
            Instance.Size = rect.Size;
            Instance.Show(window);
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
            ClientSize = new Size(284, 284);
            Name = "FrmTool";
            StartPosition = FormStartPosition.Manual;
            Text = "FrmTool";
            ResumeLayout(false);
        }
    }
}
