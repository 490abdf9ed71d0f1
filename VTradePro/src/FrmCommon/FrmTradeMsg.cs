/*
 * Shows a resizable message dialog whose body is painted by a CmptTradeMsg component built around
 * this form. The constructor sets a 432 by 210 client size after InitializeComponent, replacing
 * its 768 by 418. Init then loads the error icon and creates the component, and AddBackground
 * hands each paint's graphics and a panel rectangle to that component.
 */
using GALMEZA.UI.Core.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace VTradePro.FrmCommon {
    public class FrmTradeMsg : DefForm {
        private App_Code.UI.Component.CmptTradeMsg tradeMsg;
        private System.ComponentModel.IContainer components = null;

        public FrmTradeMsg() {
            InitializeComponent();
            this.ClientSize = new Size(432, 210);
            Init();
        }
        private void Init() {
            this.Icon = Icon.FromHandle(VTradePro.App_Code.Resources.ProRes.ico_error.GetHicon());
            this.MinimumSize = new Size(100, 100);
            this.Text = "消息提示";
            tradeMsg = new App_Code.UI.Component.CmptTradeMsg(this);
            GroupId = '*';
        }
        protected override void AddBackground(Graphics g) {
            var x = 2;
            // The panel starts below the 34-pixel title area with a 2-pixel margin on each side.
            // Its width follows the client area, 432 - 4 = 428 at the initial size, while its
            // height stays 182.
            Rectangle panelRect = new Rectangle(x, 34, ClientRectangle.Width - 2 * x, 182);
            tradeMsg.Draw(g, panelRect);
        }
        protected override void OnFormClosing(FormClosingEventArgs e) {
            // A user close only hides, so the same instance can be shown again; base is not called, so
            // FormClosing handlers are not raised.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                Hide();
                e.Cancel = true;
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(768, 418);
            this.Name = "FrmTradeMsg";
            this.Text = "FrmTradeMsg";
            this.ResumeLayout(false);
        }
    }
}
