/*
 * Shows a small dark, borderless window that displays a local HTML page, autoSell.html from the
 * application base directory, in a WebBrowser inside a CmptProvision panel. The constructor runs
 * the designer setup first and then replaces its size and title. A mouse press on the panel closes
 * the form only when it lands in the panel's top-right corner.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Linq;
using System.Windows.Forms;
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Forms;
using VTradePro.App_Code.UI.Component;

namespace VTradePro.FrmCommon
{
    public class FormProvision1 : NoBorderForm
    {
        CmptProvision cmptProvision;
        private System.ComponentModel.IContainer components;
        protected override bool IsNeedDescICon => false;
        public FormProvision1()
        {
            InitializeComponent();
            // InitializeComponent has just set an 800x450 client area and its own title. These
            // assignments come after it, so they are the values the form keeps.
            ClientSize = new System.Drawing.Size(244, 320);
            BackColor = System.Drawing.Color.FromArgb(26, 27, 26);
            Text = "软件使用条款";
            this.Icon = null;
            Size = new System.Drawing.Size(244, 320);
            this.ShowIcon = false;
            // The panel sits 3 px in from the left and 28 px down. Its MouseDown handler, not the
            // form's, is what closes the window.
            cmptProvision = new CmptProvision(new System.Drawing.Size(240, 280), new System.Drawing.Point(3, 28)) { Parent = this, Title = "自动卖出免责声明" };
            cmptProvision.BackColor = Style.FrmBack;
            cmptProvision.MouseDown += new MouseEventHandler(ShadeRiskTip_MouseDown);

            // The browser fills the panel below a 35-pixel top strip, with 4 pixels on each side:
            // (240-8) by (280-37), that is 232 by 243. The context menu, shortcuts, scroll bars
            // and drag-drop are switched off.
            WebBrowser wb = new WebBrowser()
            {
                Parent = cmptProvision,
                Location = new System.Drawing.Point(4, 35),
                Size = new System.Drawing.Size(cmptProvision.Size.Width - 8, cmptProvision.Size.Height - 37),
                ScriptErrorsSuppressed = true,
                IsWebBrowserContextMenuEnabled = false,
                WebBrowserShortcutsEnabled = false,
                ScrollBarsEnabled = false,
                AllowWebBrowserDrop = false,
                AllowNavigation = false,
                Dock = DockStyle.None
            };
            // The path is built from the application base directory, so autoSell.html has to sit
            // beside the executable.
            wb.Navigate("file:///" + AppDomain.CurrentDomain.BaseDirectory + "autoSell.html");
            cmptProvision.Show();
        }
        private void ShadeRiskTip_MouseDown(object sender, MouseEventArgs e)
        {
            //判断关闭按钮的区域
            Rectangle closeBound = new Rectangle(215, 5, 25, 25);
            // e.Location is relative to the panel, so the close area is x 215-239, y 5-29 of the
            // panel.
            if (closeBound.Contains(e.Location))
            {

                Close();




            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
        }

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // FormProvision1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Name = "FormProvision1";
            this.Text = "FormProvision1";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
