/*
 * Builds a table component on CmptL2TableV2 that can switch between two color schemes. The
 * constructor sets the brushes and the hover color, fills both schemes, and then applies scheme
 * V1. ShowL2V1 and ShowL2V2 later pick which palette and text color go into the inherited CrItemBg
 * and tbL2ForeColor, and then call UpdataL2Style.
 */
using GALMEZA.Service;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace VTradePro.App_Code.UI.Component.CmptL2
{
    public class CmptL2V2Hs : CmptL2TableV2
    {
        /// <summary>
        /// Palette for scheme V1 with ten entries; crItemBgV2 also holds ten.
        /// </summary>
        List<Color> crItemBgV1;
        List<Color> crItemBgV2;
        public Color tbL2ForeColorV1;
        public Color tbL2ForeColorV2;
        public SolidBrush buyBrush;
        public SolidBrush sellBrush;

        public CmptL2V2Hs(Control control) : base(control)
        {
            //买做多是橙色,卖做空是蓝色
            buyBrush = new SolidBrush(ColorTranslator.FromHtml("#FF7700"));
            sellBrush = new SolidBrush(ColorTranslator.FromHtml("#3379F3"));
            mouseEnterCellColor = ColorTranslator.FromHtml("#FFFFFF");

            // Both Init methods must run before any Show call, or CrItemBg would get a null list.
            InitL2V1();
            InitL2V2();
            ShowL2V1();
        }

        public void ShowL2V1()
        {
            // Both inherited members are set before UpdataL2Style, so that call works with the new
            // scheme rather than the one shown before.
            CrItemBg = crItemBgV1;
            tbL2ForeColor = tbL2ForeColorV1;
            UpdataL2Style();
        }

        public void ShowL2V2()
        {
            // Switching only swaps references, because each list is built once in the constructor
            // and reused on every toggle.
            CrItemBg = crItemBgV2;
            tbL2ForeColor = tbL2ForeColorV2;
            UpdataL2Style();
        }

        void InitL2V2()
        {
            // Each V2 entry comes from a six-digit HTML code, so FromHtml gives it full alpha
            // (255).
            crItemBgV2 = new List<Color>
            {
                ColorTranslator.FromHtml("#1D367A"),
                ColorTranslator.FromHtml("#1F557A"),
                ColorTranslator.FromHtml("#7D722D"),
                ColorTranslator.FromHtml("#8A591B"),
                ColorTranslator.FromHtml("#78282E"),
                ColorTranslator.FromHtml("#672874"),      
                ColorTranslator.FromHtml("#422B74"),
                ColorTranslator.FromHtml("#701E54"),
                ColorTranslator.FromHtml("#37684F"),
                ColorTranslator.FromHtml("#844A29"),
               };

            // The V2 text color is copied from the shared FontColorCommon.CrTableContent once, at
            // construction. Color is a struct, so a later change to that value does not reach this
            // instance.
            tbL2ForeColorV2 = global::UI.Style.Common.FontColorCommon.CrTableContent;
        }

        void InitL2V1()
        {
            crItemBgV1 = new List<Color>
           {
                Color.FromArgb(240, 198, 243, 245),
                Color.FromArgb(240, 25, 202, 173),
                Color.FromArgb(240, 209, 186, 116),
                Color.FromArgb(240, 140, 199, 181),
                Color.FromArgb(240, 220, 172, 230),
                Color.FromArgb(240, 160, 172, 238),
                Color.FromArgb(240, 236, 173, 158),
                Color.FromArgb(240, 214, 213, 183),
                Color.FromArgb(240, 235, 159, 164),
                Color.FromArgb(240, 191, 237, 199)
           };

            // A fixed, opaque text color for V1 that does not depend on the shared font style used
            // by V2.
            tbL2ForeColorV1 = ColorTranslator.FromHtml("#000000");

        }

    }
}
