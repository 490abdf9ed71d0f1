/*
 * A drawn button whose Text is the upper and lower texts joined by " | ", rebuilt whenever either
 * part changes.
 */
using GALMEZA.UI.Core.Controls;
using System.Windows.Forms;

namespace VTradePro.App_Code.UI.Component.CmptOrder
{
    public class Cmpt_Futures_TradeBtn : DrwButton
    {
        private string _upterText;

        public string UpperText { 
            get => _upterText;
            set
            {
                // Setting the same value again skips the rebuild.
                if (_upterText == value) return;
                _upterText = value;
                SetText();
            }
        }

        private string _lowerText;

        public string LowerText
        {
            get => _lowerText;
            set
            {
                if (_lowerText == value) return;
                _lowerText = value;
                SetText();
            }
        }

        private void SetText()
        {
            // A part not yet set concatenates as empty, e.g. UpperText "Buy" alone gives "Buy | ".
            Text = _upterText + " | " + _lowerText;
        }

        public Cmpt_Futures_TradeBtn(Control control) : base(control)
        {
        }
    }
}
