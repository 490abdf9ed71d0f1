/*
 * Shows a local HTML page in a borderless window with a dark background. The constructor runs
 * InitializeComponent first, then creates a WebBrowser pointed at the page in the application's
 * base directory. The browser sits below a strip at the top of the window, which keeps the form's
 * own background colour.
 */
using GALMEZA.Common;
using GALMEZA.UI.Core.Forms;
using GALMEZA.UI.Core;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Policy;
using VTradePro.App_Code.Resources;
using static VTradePro.App_Code.Resources.ProRes;

namespace VTradePro.FrmCommon;
public class FrmPovision : NoBorderForm
{
    /// <summary>
    /// Height of the top strip the browser leaves uncovered: it is shifted down by this amount and
    /// made this much shorter.
    /// </summary>
    const int controlBoxHeight = 25;
    private WebBrowser web { set; get; }
    const string fileName = "povision.html";

    public FrmPovision()
    {
        this.InitializeComponent();
        this.StartPosition = FormStartPosition.CenterScreen;
        this.web = new WebBrowser();
        // The page path is the application's base directory with the file name appended.
        Uri u = new Uri("file:///" + AppDomain.CurrentDomain.BaseDirectory + fileName);
        this.web.Url = u;
        this.web.Dock = DockStyle.None;
        this.web.Size = new System.Drawing.Size(this.Width, this.Height - controlBoxHeight);
        this.web.Location = new System.Drawing.Point(0, controlBoxHeight);
        // Turning off the context menu and the browser shortcuts limits interaction to the page
        // content itself.
        this.web.IsWebBrowserContextMenuEnabled = false;
        this.web.WebBrowserShortcutsEnabled = false;
        this.BackColor = Color.FromArgb(26, 27, 26);
        this.Icon = Icon.FromHandle(icon_32_app.GetHicon());
        this.Controls.Add(this.web);
        this.Text = "";
        this.Size = new Size(700, 600);
    }

    /// <summary>
    /// An empty override, so this form adds no background drawing of its own.
    /// </summary>
    protected override void AddBackground(Graphics g)
    {

    }

    /// <summary>
    /// 必需的设计器变量。
    /// </summary>
    private System.ComponentModel.IContainer components;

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
    /// 设计器支持所需的方法 - 不要
    /// 使用代码编辑器修改此方法的内容。
    /// </summary>
    private void InitializeComponent()
    {
        this.SuspendLayout();
        // 
        // FrmPovision
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(700, 600);
        this.Name = "FrmPovision";
        this.Text = "FrmPovision";
        this.ResumeLayout(false);

    }

    #endregion
}
