/*
 * Builds the same two-scheme table component as CmptL2V2Hs, with two differences: each palette
 * holds twenty colors, and the constructor applies scheme V2 first. The constructor creates the
 * brushes and the hover color, fills both palettes, and then calls ShowL2V2. After that, ShowL2V1
 * and ShowL2V2 can be called at any time. Each one puts its palette and text color into the
 * inherited CrItemBg and tbL2ForeColor and then calls UpdataL2Style.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace VTradePro.App_Code.UI.Component.CmptL2
{
    public class CmptL2V2HsSf : CmptL2TableV2
    {
        /// <summary>
        /// Palette for scheme V1 with twenty entries. As in crItemBgV2, entries 10 to 19 repeat
        /// entries 0 to 9 in the same order.
        /// </summary>
        List<Color> crItemBgV1;
        List<Color> crItemBgV2;
        public Color tbL2ForeColorV1;
        public Color tbL2ForeColorV2;
        public SolidBrush buyBrush;
        public SolidBrush sellBrush;

        public CmptL2V2HsSf(Control control) : base(control)
        {
            //买做多是橙色,卖做空是蓝色
            buyBrush = new SolidBrush(ColorTranslator.FromHtml("#FF7700"));
            sellBrush = new SolidBrush(ColorTranslator.FromHtml("#3379F3"));
            // Hover color for a cell, stored in the inherited mouseEnterCellColor. A six-digit
            // FromHtml code yields full alpha.
            mouseEnterCellColor = ColorTranslator.FromHtml("#FFFFFF");

            // Both palettes must be filled before ShowL2V2 runs. That method hands crItemBgV2 to
            // CrItemBg, and an unfilled field would still be null.
            InitL2V1();
            InitL2V2();
            ShowL2V2();
        }

        public void ShowL2V1()
        {
            // The list is shared by reference, not copied, so each toggle reuses the same list
            // built in the constructor.
            CrItemBg = crItemBgV1;
            tbL2ForeColor = tbL2ForeColorV1;
            UpdataL2Style();
        }

        public void ShowL2V2()
        {
            // The palette and text color are set before UpdataL2Style, so that call sees the V2
            // values and not the previous scheme.
            CrItemBg = crItemBgV2;
            tbL2ForeColor = tbL2ForeColorV2;
            UpdataL2Style();
        }

        void InitL2V2()
        {
            // Index i and index i + 10 hold the same color. For example, indexes 2 and 12 are both
            // #7D722D.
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
            // construction. A later change to that shared value does not reach this instance.
            tbL2ForeColorV2 = global::UI.Style.Common.FontColorCommon.CrTableContent;
        }

        void InitL2V1()
        {
            // An alpha of 240 out of 255 leaves each V1 background about 94% opaque. Entries 10 to
            // 19 repeat entries 0 to 9.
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
                  Color.FromArgb(240, 191, 237, 199),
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

            // A fixed, opaque text color for V1 that is not tied to the shared font style used by
            // V2.
            tbL2ForeColorV1 = ColorTranslator.FromHtml("#000000");

        }

    }
}
