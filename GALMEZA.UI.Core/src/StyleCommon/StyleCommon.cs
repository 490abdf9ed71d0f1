using System.Drawing;
using CoreStyle = GALMEZA.UI.Core.Style;

namespace UI.Style.Common
{
    /// <summary>
    /// 通用字体：取自 GALMEZA.UI.Core.Style 的字号设定
    /// </summary>
    public static class FontCommon
    {
        public static Font TextFontSmall = CoreStyle.Font11;
        public static Font TextFontSmallBold = new Font("微软雅黑", 11, FontStyle.Bold, GraphicsUnit.Pixel);
        public static Font TextFont = CoreStyle.Font12;
        public static Font TextFontBold = CoreStyle.Font12Bold;
        public static Font TextFontBig = CoreStyle.Font14;
        public static Font TextFontBigBold = CoreStyle.Font14Bold;
        public static Font TextFontMax = CoreStyle.Font18;
        public static Font TextFontMaxBold = CoreStyle.Font18Bold;
        public static Font DefTextBoxFont = CoreStyle.Font12;
        public static Font ComboxTextFont = CoreStyle.Font12;
        public static Font ChartTextFont = CoreStyle.Font11;
        public static Font CaptionTitleFont = CoreStyle.Font14;
        public static Font FormTitleFont = CoreStyle.Font14;
        public static Font FormTitleFontBold = CoreStyle.Font14Bold;
        public static Font MsgTextFont = CoreStyle.Font12;
        public static Font MsgTextFontBig = CoreStyle.Font14;
        public static Font BtnFontSmall = CoreStyle.Font11;
        public static Font BtnFont = CoreStyle.Font12;
        public static Font BtnFontRegular = CoreStyle.Font12;
        public static Font BtnFontBig = CoreStyle.Font14;
        public static Font TabbarFont = CoreStyle.Font12;
        public static Font TabbarFont2 = CoreStyle.Font12;
        public static Font SelectedTabbarFont = CoreStyle.Font12Bold;
    }

    /// <summary>
    /// 通用背景、边框颜色
    /// </summary>
    public static class ColorCommon
    {
        public static Color CrFormBack = CoreStyle.FrmBack;
        public static Color CrPanelBack = CoreStyle.CmptBack;
        public static Color CrLine = CoreStyle.TxtBorderColorCommon;
        public static Color CrBtnBack = CoreStyle.Color_3379F3;
        public static Color CrBtnConfirm = CoreStyle.Color_3379F3;
        public static Color CrTableNameBack = CoreStyle.Color_272B3D;
        public static Color CrTableHeaderBack = CoreStyle.Color_212639;
        public static Color CrTableSelected = CoreStyle.Color_23325A;
        public static Color CrTableGrid = CoreStyle.TxtBorderColorCommon;
        public static Color CrComboBack = CoreStyle.CmptBack;
        public static Color CrComboFore = CoreStyle.CmptFore;
        public static Color CrComboBorder1 = CoreStyle.TxtBorderColorCommon;
        public static Color CrComboBorder2 = CoreStyle.Color_3379F3;
        public static Color CrComboSelectedBack = CoreStyle.Color_32457A;
        public static Color CrComboBtnBack = CoreStyle.CmptBack;
        public static Color CrComboBtnFore = CoreStyle.Color_9FA5BB;
    }

    /// <summary>
    /// 通用文字颜色（涨红跌绿）
    /// </summary>
    public static class FontColorCommon
    {
        public static Color CrLableText1 = CoreStyle.Color_FFFFFF;
        public static Color CrLableText2 = CoreStyle.Color_9FA5BB;
        public static Color CrLableText3 = CoreStyle.Color_666D89;
        public static Color CrLableTextRise = CoreStyle.ColorRedZhang;
        public static Color CrLableTextFall = CoreStyle.ColorGreenDie;
        public static Color CrLableTextYellow = ColorTranslator.FromHtml("#F9AB22");
        public static Color CrLableError = CoreStyle.ColorRedZhang;
        public static Color CrTableContent = CoreStyle.CmptFore;
        public static Color CrTableTitle2 = CoreStyle.CmptHeaderFore;
        public static Color CrTableTitleSelect = CoreStyle.Color_3379F3;
        public static Color CrCombox = CoreStyle.CmptFore;
        public static Color TabbarColor = CoreStyle.Color_666D89;
        public static Color SelectedTabbarColor = CoreStyle.Color_3379F3;
        public static Color CrButtonText1 = CoreStyle.Color_FFFFFF;
        public static Color CrButtonText2 = CoreStyle.Color_9FA5BB;
    }

    /// <summary>
    /// 通用画刷
    /// </summary>
    public static class BrushCommon
    {
        public static Brush LabelBrush1 = new SolidBrush(FontColorCommon.CrLableText1);
        public static Brush LabelBrush2 = new SolidBrush(FontColorCommon.CrLableText2);
        public static Brush LabelBrush3 = new SolidBrush(FontColorCommon.CrLableText3);
        public static Brush LabelValueBrush = new SolidBrush(CoreStyle.CmptFore);
        public static Brush LabelErrorBrush = new SolidBrush(FontColorCommon.CrLableError);
        public static Brush RiseBrush = new SolidBrush(FontColorCommon.CrLableTextRise);
        public static Brush FallBrush = new SolidBrush(FontColorCommon.CrLableTextFall);
        public static Brush WarnContentBrush = new SolidBrush(FontColorCommon.CrLableTextYellow);
        public static Brush ExplanBackBrush = new SolidBrush(CoreStyle.Color_272B3D);
        public static Brush ExplanFontBrush = new SolidBrush(CoreStyle.Color_9FA5BB);
        public static Brush PanelBackBrush = new SolidBrush(ColorCommon.CrPanelBack);
        public static Brush TableTitleBrush1 = new SolidBrush(CoreStyle.CmptHeaderFore);
    }

    /// <summary>
    /// 文字对齐方式
    /// </summary>
    public static class StringFormats
    {
        public static StringFormat TopLeft = Create(StringAlignment.Near, StringAlignment.Near);
        public static StringFormat MiddleLeft = Create(StringAlignment.Near, StringAlignment.Center);
        public static StringFormat MiddleCenter = Create(StringAlignment.Center, StringAlignment.Center);
        public static StringFormat MiddleRight = Create(StringAlignment.Far, StringAlignment.Center);
        public static StringFormat BottomLeft = Create(StringAlignment.Near, StringAlignment.Far);
        public static StringFormat BottomCenter = Create(StringAlignment.Center, StringAlignment.Far);

        private static StringFormat Create(StringAlignment alignment, StringAlignment lineAlignment)
        {
            // 单行文字：表格、按钮里的价格不折到第二行
            return new StringFormat { Alignment = alignment, LineAlignment = lineAlignment, FormatFlags = StringFormatFlags.NoWrap };
        }
    }

    /// <summary>
    /// 窗体内容区的起点（标题栏以下），与 DefForm 的默认 ClientPadding 一致
    /// </summary>
    public static class RectCommon
    {
        public static int ContentX = 8;
        public static int ContentY = 34;
    }
}
