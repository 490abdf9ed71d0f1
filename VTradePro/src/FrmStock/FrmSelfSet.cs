/*
 * Plain form whose constructor only runs the designer-built setup.
 */
#region Namespace Imports


#endregion

namespace VTradePro.FrmStock
{
    public partial class FrmSelfSet : System.Windows.Forms.Form
    {
        public FrmSelfSet()
        {
            this.InitializeComponent();
        }
    }
}
