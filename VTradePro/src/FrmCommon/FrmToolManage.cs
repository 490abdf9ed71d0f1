/*
 * Hosts the tool box component in a stateful form. The constructor sets the form's icon, size,
 * name and model type, then builds CmptToolManage with this form and the injected service
 * provider. Each paint hands the whole client area to that component, which draws the form's
 * content.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GALMEZA.UI.Core;
using VTradePro.App_Code.Resources;
using VTradePro.App_Code.UI.Component.CmptTools;
using VTradePro.FrmAbstract;

namespace VTradePro.FrmCommon
{
    public class FrmToolManage : StatefulFrom, IModule
    {
        private CmptToolManage cmptToolManage;

        private readonly IServiceProvider service;

        private IContainer components;


        public FrmToolManage(IServiceProvider service)
        {
            InitializeComponent();
            this.service = service;
            IConImage = ProRes.icon_Ticker;
            // The window icon is made from the same bitmap resource as IConImage, through its
            // HICON.
            this.Icon = System.Drawing.Icon.FromHandle(ProRes.icon_Ticker.GetHicon());
            this.ClientSize = new System.Drawing.Size(530, 416);
            this.Text = "工具箱";
            this.FormName = "工具箱";
            this.Model.Type = GALMEZA.UI.ViewModel.ModelEnum.FormType.ToolManageForm;
            // Created after the size is set, and given both this form and the service provider.
            cmptToolManage = new CmptToolManage(this, service);
        }

        public void Draw(Graphics g, Rectangle rect)
        {

        }

        protected override void AddBackground(Graphics g)
        {
            // The full ClientRectangle is passed on every paint, so the component's drawing
            // follows the form's current size.
            this.cmptToolManage.Draw(g, this.ClientRectangle);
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
            this.Text = "FrmToolManage";
        }
    }

}
