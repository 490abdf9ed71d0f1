/*
 * Hosts a settings panel in a fixed-size window that the user can hide but not close. CmptSet
 * draws the whole client area and is reset to its first tab each time the form becomes visible.
 * Because of that reset, SetSelectedIndex lasts only if it is called after the form is shown. The
 * injected services are exposed as public fields.
 */
using GALMEZA.UI.Core.Forms;
using System.Drawing;
using System.Windows.Forms;
using GALMEZA.UI.Core;
using GALMEZA.Service.DataExport;
using GALMEZA.Service.Storage;
using VTradePro.App_Code.Resources;
using VTradePro.UI.Component;
using System.ComponentModel;

namespace VTradePro.FrmCommon
{
    public class FrmSetting : DefForm
    {
        private CmptSet cmptSet;
        public ISetDataService setDataService;
        public IPriceWarnMonitorService marketMonitorService;
        public ISymbolDataService symbolDataService;
        private IContainer components = null;

        public FrmSetting(ISetDataService setDataService, IPriceWarnMonitorService marketMonitorService,
            ISymbolDataService symbolDataService)
        {
            InitializeComponent();
            this.setDataService = setDataService;
            this.marketMonitorService = marketMonitorService;
            this.symbolDataService = symbolDataService;

            Init();
        }

        public void SetSelectedIndex(int index)
        {
            cmptSet.SelectedIndex = index;
        }

        private void Init()
        {
            // Setting the minimum and maximum sizes to the same value keeps the window from being
            // resized; this replaces the designer's 504x310 client size.
            var size = new Size(696, 322);
            ClientSize = size;
            MinimumSize = size;
            MaximizeBox = false;
            MaximumSize = size;
            Icon = Icon.FromHandle(ProRes.icon_Set.GetHicon());
            IConImage = ProRes.icon_Set;
            cmptSet = new CmptSet(this);
            GroupId = '*';
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // OnClosing runs before OnFormClosing, so the pre-keys are cleared even when a user
            // close is turned into a hide.
            ShortCuts.ClearPreKeys();
            base.OnClosing(e);
        }

        protected override void OnVisibleChanged(System.EventArgs e)
        {
            if (Visible)
            {
                // Runs on every show, so an index set through SetSelectedIndex before showing is
                // overwritten with 0.
                cmptSet.SelectedIndex = 0;
            }
            base.OnVisibleChanged(e);
        }

        protected override void AddBackground(Graphics g)
        {
            cmptSet.Draw(g, new Rectangle(0, 0, ClientRectangle.Width, ClientRectangle.Height));
        }

        /// <summary>
        /// When the user closes it, cancels the close and hides instead; the base is then not called,
        /// so FormClosing subscribers are not raised.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                Hide();
                e.Cancel = true;
                return;
            }
            // Other close reasons, such as an application exit, close the form normally.
            base.OnFormClosing(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The sizes set here are replaced by Init.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleDimensions = new SizeF(8F, 19F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(504, 310);
            Font = new Font("微软雅黑", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 134);
            Margin = new Padding(4, 5, 4, 5);
            MaximizeBox = false;
            Name = "FrmPersonal";
            Text = "设置";
            ResumeLayout(false);
        }
    }
}
