/*
 * Screen module whose Draw override is empty, so drawing it paints nothing.
 */
using GALMEZA.UI.Core;
using System.Drawing;
using System.Windows.Forms;

namespace VTradePro.App_Code.UI.Component
{
    internal class CmptTickerSet : AModule
    {
        public CmptTickerSet(Control control) : base(control)
        {
        }

        public override void Draw(Graphics g, Rectangle rect)
        {
        }
    }
}
