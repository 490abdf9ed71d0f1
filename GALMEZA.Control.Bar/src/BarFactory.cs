/*
 * Chooses which bar to build for a market type and gives every bar the same host control for
 * repainting. The constructor stores that control in a static field, and the static MainBar reads
 * it, so a BarFactory must be constructed before MainBar is called. Each new factory replaces the
 * control for all bars built after it.
 */
using GALMEZA.Service.VTrade;
using System;

namespace GALMEZA.Control.Bar
{
    public class BarFactory
    {
        static System.Windows.Forms.Control Control;

        /// <summary>
        /// Login singleton read on each STOCK_HK request; its Platform picks between StockBar and
        /// StockBarSim.
        /// </summary>
        static VTradeLogin vTradeLogin = VTradeLogin.GetInstance();

        public enum BarType
        {
            STOCK_HK,
            /// <summary>
            /// 港股模拟
            /// </summary>
            STOCK_HKSim,
            FUTURES_HK,
        }
        /// <summary>
        /// 指引条实例工厂
        /// </summary>
        /// <param name="control">外部参数，因为没法编写设计器文件，从外部调用设计器控件，再通过该类传递进来方便重绘该控件。</param>
        public BarFactory(System.Windows.Forms.Control control)
        {
            Control = control;
        }
        /// <summary>
        /// 获得指引条工厂的产品
        /// </summary>
        /// <param name="barType">指引条类型</param>
        /// <returns></returns>
        public static BaseBar MainBar(BarType barType)
        {
            switch (barType)
            {
                case BarType.STOCK_HK:
                    // Only the exact string "0" yields StockBar; any other value falls through to
                    // StockBarSim.
                    if (vTradeLogin.Platform.Equals("0"))
                    {
                        return new StockBar(Control);
                    }
                    return new StockBarSim(Control);
                case BarType.STOCK_HKSim:
                    return new StockBarSim(Control);
                case BarType.FUTURES_HK:
                    return new FutureBar(Control);
                default:
                    throw new Exception($"无法获取{nameof(BaseBar)}实例.");
            }
        }
    }
}
