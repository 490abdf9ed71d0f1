using System.Drawing;

namespace GALMEZA.UI.Core.Resources
{
    /// <summary>
    /// 图片资源。原图不在仓库中，这里是透明的占位图，尺寸为绘制时的尺寸。
    /// </summary>
    public class CoreRes
    {
        private static Bitmap Blank(int width, int height)
        {
            // Format32bppArgb, all pixels transparent
            return new Bitmap(width, height);
        }

        public static Bitmap icon_12_checkbox { get; } = Blank(12, 12);
        public static Bitmap icon_12_checkbox_checked { get; } = Blank(12, 12);
        public static Bitmap icon_32_close { get; } = Blank(13, 13);
        public static Bitmap icon_32_close_mo { get; } = Blank(13, 13);
        public static Bitmap icon_32_maximize { get; } = Blank(13, 13);
        public static Bitmap icon_32_maximize_mo { get; } = Blank(13, 13);
        public static Bitmap icon_32_minimize { get; } = Blank(13, 2);
        public static Bitmap icon_32_minimize_mo { get; } = Blank(13, 2);
        public static Bitmap icon_32_yesselect { get; } = Blank(16, 16);
        public static Bitmap icon_Search { get; } = Blank(16, 16);
        public static Bitmap icon_arrow { get; } = Blank(7, 4);
        public static Bitmap icon_down_normal { get; } = Blank(10, 6);
        public static Bitmap icon_down_small { get; } = Blank(8, 5);
        public static Bitmap icon_up { get; } = Blank(10, 6);
        public static Bitmap icon_up_small { get; } = Blank(8, 5);
        public static Bitmap icon_login_pwd { get; } = Blank(16, 16);
        public static Bitmap icon_login_hpwd { get; } = Blank(16, 16);
        public static Bitmap icon_login_hpwd_focus { get; } = Blank(16, 16);
        public static Bitmap icon_login_spwd { get; } = Blank(16, 16);
        public static Bitmap icon_login_spwd_focus { get; } = Blank(16, 16);
        public static Bitmap icon_popFrm { get; } = Blank(16, 16);
        public static Bitmap icon_title_stock_hk { get; } = Blank(16, 16);
        public static Bitmap icon_title_future { get; } = Blank(16, 16);
        public static Bitmap img_login_background { get; } = Blank(414, 736);
        public static Bitmap img_login_bluepoint { get; } = Blank(8, 8);
        public static Bitmap img_login_redpoint { get; } = Blank(8, 8);
    }
}
