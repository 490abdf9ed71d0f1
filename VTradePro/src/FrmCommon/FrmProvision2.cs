/*
 * Shows an agreement dialog: a bordered panel hosts an embedded browser that loads autoSell.html
 * from the application folder, and below it the form paints its own agree button. The button is
 * not a child control. AddBackground draws it each paint and records its rectangle, OnMouseDown
 * keeps presses inside that rectangle away from the base form, and btnYes_Click ends the dialog
 * with DialogResult.Yes. A press in the panel's top-right corner closes the form without a result.
 */
using GALMEZA.UI.Core.Controls;
using GALMEZA.UI.Core.Forms;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VTradePro.App_Code.UI.Component;


namespace VTradePro.FrmCommon
{
    public class FrmProvision2 : NoBorderForm
    {

        private CmptProvision cmptProvision;

        private DrwButton btnYes;

        /// <summary>
        /// Hit area of the painted agree button, assigned in AddBackground; it stays an empty
        /// rectangle until the first paint, so OnMouseDown excludes nothing before then.
        /// </summary>
        private Rectangle rctBtnYes;

        protected override bool IsNeedDescICon
        {
            get { return false; }
        }


        private IContainer components;

        public FrmProvision2()
        {
            InitializeComponent();
            // Set after InitializeComponent so these values replace its 800x450 default size and
            // its text.
            this.ClientSize = new System.Drawing.Size(244, 376);
            this.BackColor = Color.FromArgb(26, 27, 26);
            this.Text = "软件使用条款";
            this.Icon = null;
            this.ShowIcon = false;


            // Panel spans y 28 to 308 in the 376-high client, which leaves room for the button
            // drawn at y 320.
            this.cmptProvision = new CmptProvision(new Size(240, 280), new Point(3, 28))
            {
                Parent = this,
                Title = "自动卖出免责声明"
            };
            this.cmptProvision.BackColor = GALMEZA.UI.Core.Style.FrmBack;

            // The handler sits on the panel, so e.Location arrives in panel coordinates, not form
            // coordinates.
            cmptProvision.MouseDown += ShadeRiskTip_MouseDown;

            this.btnYes = new DrwButton(this)
            {
                Text = "已知晓,并同意",
            };
            this.btnYes.Click += btnYes_Click;

            // Inset 4 px left and 35 px down inside the panel: 240-8 = 232 wide and 280-37 = 243
            // high, so the panel's top strip stays visible.
            WebBrowser wb = new WebBrowser()
            {
                Parent = cmptProvision,
                Location = new System.Drawing.Point(4, 35),
                Size = new System.Drawing.Size(cmptProvision.Size.Width - 8, cmptProvision.Size.Height - 37)
            };

            wb.ScriptErrorsSuppressed = true;
            wb.IsWebBrowserContextMenuEnabled = false;
            wb.WebBrowserShortcutsEnabled = false;
            wb.ScrollBarsEnabled = false;
            wb.AllowWebBrowserDrop = false;
            wb.AllowNavigation = false;
            wb.Dock = DockStyle.None;
    
            wb.Navigate("file:///" + AppDomain.CurrentDomain.BaseDirectory + "autoSell.html");
            this.cmptProvision.Show();
        }

        void btnYes_Click(object sender, EventArgs e)
        {
            // Assigning DialogResult on a modally shown form closes it, and ShowDialog returns
            // Yes.
            this.DialogResult = DialogResult.Yes;
        }



        //鼠标点击事件
        void ShadeRiskTip_MouseDown(object sender, MouseEventArgs e)
        {

            // 25x25 zone at panel x 215–239, y 5–29, which is the right end of the 240-wide
            // panel's top strip.
            var closeRctRef = new Rectangle(215, 5, 25, 25);
            if (closeRctRef.Contains(e.Location))
            {
                Close();
            }

        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Presses inside the drawn agree button skip the base form's mouse-down handling;
            // presses anywhere else reach it unchanged.
            if (!rctBtnYes.Contains(e.Location))
                base.OnMouseDown(e);
        }

        protected override void AddBackground(Graphics g)
        {
            // Button x 60–179 and y 320–355 in the 244x376 client, below the panel's bottom edge
            // at y 308.
            rctBtnYes = new Rectangle(60, 320, 120, 36);
            this.btnYes.Draw(g, rctBtnYes);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Text = "FrmProvision2";
        }
    }
}
