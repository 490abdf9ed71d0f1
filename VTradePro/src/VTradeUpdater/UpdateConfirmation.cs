using System.Drawing;
using System.Windows.Forms;

namespace VTradeUpdater
{
    /// <summary>
    /// 发现新版本时询问是否更新：更新 = OK，取消 = Cancel
    /// </summary>
    public class UpdateConfirmation : Form
    {
        public UpdateConfirmation()
        {
            Text = "软件更新";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(320, 120);
            var label = new Label { Text = "检测到新版本，是否立即更新？", TextAlign = ContentAlignment.MiddleCenter, Bounds = new Rectangle(10, 15, 300, 40) };
            var btnOk = new Button { Text = "更新", DialogResult = DialogResult.OK, Bounds = new Rectangle(70, 75, 80, 28) };
            var btnCancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel, Bounds = new Rectangle(170, 75, 80, 28) };
            Controls.AddRange(new Control[] { label, btnOk, btnCancel });
            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }
    }
}
