using System.Drawing;

namespace VTradePro.App_Code.Resources
{
    /// <summary>
    /// 图片资源。原图不在仓库中，这里是透明的占位图，尺寸为绘制时的尺寸。
    /// </summary>
    public class ProRes
    {
        private static Bitmap Blank(int width, int height)
        {
            return new Bitmap(width, height);
        }

        public static Bitmap annual_bill_frm { get; } = Blank(16, 16);
        public static Bitmap annual_bill_open { get; } = Blank(16, 12);
        public static Bitmap bar_exit { get; } = Blank(12, 12);
        public static Bitmap bar_exit_s { get; } = Blank(12, 12);
        public static Bitmap bar_shrink { get; } = Blank(10, 6);
        public static Bitmap bar_shrink_cross { get; } = Blank(6, 10);
        public static Bitmap bar_shrink_cross_s { get; } = Blank(6, 10);
        public static Bitmap bar_shrink_s { get; } = Blank(10, 6);
        public static Bitmap bar_spread { get; } = Blank(10, 6);
        public static Bitmap bar_spread_s { get; } = Blank(10, 6);
        public static Bitmap ckb_checked { get; } = Blank(16, 16);
        public static Bitmap ckb_checked2 { get; } = Blank(16, 16);
        public static Bitmap ckb_nochecked { get; } = Blank(16, 16);
        public static Bitmap ckb_nochecked2 { get; } = Blank(16, 16);
        public static Bitmap gif_welcome { get; } = Blank(610, 320);
        public static Bitmap ico_error { get; } = Blank(16, 12);
        public static Bitmap ico_error_m { get; } = Blank(16, 12);
        public static Bitmap icon_32_app { get; } = Blank(32, 32);
        public static Bitmap icon_32_autosell { get; } = Blank(32, 32);
        public static Bitmap icon_32_autosell_select { get; } = Blank(32, 32);
        public static Bitmap icon_32_del { get; } = Blank(32, 32);
        public static Bitmap icon_32_del_mov { get; } = Blank(32, 32);
        public static Bitmap icon_32_l2 { get; } = Blank(32, 32);
        public static Bitmap icon_32_l2_mov { get; } = Blank(32, 32);
        public static Bitmap icon_32_modify { get; } = Blank(18, 18);
        public static Bitmap icon_32_modify_enter { get; } = Blank(18, 18);
        public static Bitmap icon_32_selfsel { get; } = Blank(32, 32);
        public static Bitmap icon_32_tos { get; } = Blank(32, 32);
        public static Bitmap icon_32_tos_mov { get; } = Blank(32, 32);
        public static Bitmap icon_40_kline { get; } = Blank(40, 40);
        public static Bitmap icon_40_kline_mov { get; } = Blank(40, 40);
        public static Bitmap icon_48_del_forbid { get; } = Blank(15, 15);
        public static Bitmap icon_48_del_forbid_gray { get; } = Blank(15, 15);
        public static Bitmap icon_Asn { get; } = Blank(20, 20);
        public static Bitmap icon_bar_condition { get; } = Blank(24, 24);
        public static Bitmap icon_bar_KLine { get; } = Blank(24, 24);
        public static Bitmap icon_bar_L2 { get; } = Blank(24, 24);
        public static Bitmap icon_bar_sefselect { get; } = Blank(24, 24);
        public static Bitmap icon_bar_Set { get; } = Blank(24, 24);
        public static Bitmap icon_bar_ticker { get; } = Blank(24, 24);
        public static Bitmap icon_bar_time { get; } = Blank(16, 16);
        public static Bitmap icon_bar_time_m { get; } = Blank(16, 16);
        public static Bitmap icon_bar_TOS { get; } = Blank(24, 24);
        public static Bitmap icon_bar_Trade { get; } = Blank(24, 24);
        public static Bitmap icon_bar_tradeInfo { get; } = Blank(24, 24);
        public static Bitmap icon_clothes_blue { get; } = Blank(16, 16);
        public static Bitmap icon_clothes_mov { get; } = Blank(16, 16);
        public static Bitmap icon_clothes_white { get; } = Blank(16, 16);
        public static Bitmap icon_cnllst_del2 { get; } = Blank(15, 15);
        public static Bitmap icon_cnllst_del_mo2 { get; } = Blank(15, 15);
        public static Bitmap icon_cnllst_del_select { get; } = Blank(15, 15);
        public static Bitmap icon_connect_false { get; } = Blank(16, 16);
        public static Bitmap icon_connect_true { get; } = Blank(16, 16);
        public static Bitmap icon_connected { get; } = Blank(16, 16);
        public static Bitmap icon_connecting { get; } = Blank(16, 16);
        public static Bitmap icon_form_add { get; } = Blank(16, 16);
        public static Bitmap icon_form_trade { get; } = Blank(16, 16);
        public static Bitmap icon_form_tradeinfo { get; } = Blank(16, 16);
        public static Bitmap icon_from_L2 { get; } = Blank(16, 16);
        public static Bitmap icon_login_account2 { get; } = Blank(16, 18);
        public static Bitmap icon_risk_info { get; } = Blank(16, 16);
        public static Bitmap icon_search_star_disable { get; } = Blank(16, 16);
        public static Bitmap icon_selfstock { get; } = Blank(16, 16);
        public static Bitmap icon_selfstock_add { get; } = Blank(16, 16);
        public static Bitmap icon_selfstock_add_mov { get; } = Blank(16, 16);
        public static Bitmap icon_selfstock_mov { get; } = Blank(16, 16);
        public static Bitmap icon_Set { get; } = Blank(16, 16);
        public static Bitmap icon_Ticker { get; } = Blank(16, 16);
        public static Bitmap icon_title_future { get; } = Blank(16, 16);
        public static Bitmap icon_title_stock_hk { get; } = Blank(16, 16);
        public static Bitmap icon_unconnect { get; } = Blank(16, 16);
        public static Bitmap img_textbox_add { get; } = Blank(10, 10);
        public static Bitmap img_textbox_add_disable { get; } = Blank(10, 10);
        public static Bitmap img_textbox_add_enter { get; } = Blank(10, 10);
        public static Bitmap img_textbox_add_focus { get; } = Blank(10, 10);
        public static Bitmap img_textbox_sub { get; } = Blank(10, 1);
        public static Bitmap img_textbox_sub_disable { get; } = Blank(10, 1);
        public static Bitmap img_textbox_sub_enter { get; } = Blank(10, 1);
        public static Bitmap img_textbox_sub_focus { get; } = Blank(10, 1);
        public static Bitmap imgIcon_Asn2 { get; } = Blank(14, 14);
        public static Bitmap NoSelect { get; } = Blank(16, 16);
        public static Bitmap SelectCombox { get; } = Blank(12, 12);
        public static Bitmap VTradePRO_icon { get; } = Blank(174, 30);
        public static Bitmap VTradePROSim_icon { get; } = Blank(174, 30);
        public static Bitmap YesSelect { get; } = Blank(16, 16);
    }
}
