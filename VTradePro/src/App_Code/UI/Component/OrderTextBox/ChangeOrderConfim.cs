/*
 * Shows a modal confirmation for an order change and returns whether the user accepted it. The
 * dialog lists the contract, side, order type, price, quantity and an estimated total amount. All
 * of it is drawn at fixed coordinates inside a callback passed to FrmMsg.ShowDialog.
 */
using GALMEZA.Service.Model;
using System.Drawing;
using System.Windows.Forms;
using UI.Style.Common;
using GALMEZA.Common.Extends;
using VTradePro.FrmCommon;

namespace VTradePro.App_Code.UI.Component.OrderTextBox
{
    public class ChangeOrderConfim
    {
        /// <summary>
        /// Returns true only for DialogResult.Yes; any other result, including closing the dialog,
        /// yields false.
        /// </summary>
        public static bool ChekConfim(Entrust entrust, decimal price, int vol)
        {
            var Font = FontCommon.TextFont;
            EntrustSide side = (EntrustSide)entrust.Side;
            string symbol = entrust.Symbol;
            OrderType orderType = entrust.orderType;
            // Bidding orders hide the price row and have their estimate scaled by 1.3.
            bool isBidding = orderType == OrderType.Bidding;

            DialogResult result = FrmMsg.ShowDialog((g, rect) =>
            {
                // Labels sit at rW and rW + 144, and their values 38 px to the right. Rows are 30
                // px apart starting at y = 60, and most values are drawn 1 px higher than their
                // label.
                int rW = rect.Left + 16;
                int rH = 60;

                //产品代码
                g.DrawString("合约 ", Font, BrushCommon.LabelBrush2, rW, rH, StringFormats.MiddleLeft);
                g.DrawString(symbol, Font, BrushCommon.LabelValueBrush, rW + 38, rH - 1, StringFormats.MiddleLeft);

                //方向
                g.DrawString($"方向 ", Font, BrushCommon.LabelBrush2, rW + 144, rH, StringFormats.MiddleLeft);
                // The side description is always painted red, whichever side it is.
                g.DrawString(EnumDescription.GetDescription(side), Font, Brushes.Red, rW + 182, rH, StringFormats.MiddleLeft);

                //类型
                g.DrawString("类型 ", Font, BrushCommon.LabelBrush2, rW, rH + 30, StringFormats.MiddleLeft);
                g.DrawString(EnumDescription.GetDescription(orderType), Font, BrushCommon.LabelValueBrush, rW + 38, rH + 29, StringFormats.MiddleLeft);

                // 价格
                if (!isBidding)
                {
                    g.DrawString($"报价 ", Font, BrushCommon.LabelBrush2, rW + 144, rH + 30, StringFormats.MiddleLeft);
                    g.DrawString(price.ToString("0.###"), Font, BrushCommon.LabelValueBrush, rW + 182, rH + 29, StringFormats.MiddleLeft);
                }

                // 数量
                g.DrawString($"股数 ", Font, BrushCommon.LabelBrush2, rW, rH + 60, StringFormats.MiddleLeft);
                g.DrawString(vol.ToString(), Font, BrushCommon.LabelValueBrush, rW + 38, rH + 59, StringFormats.MiddleLeft);

                //交易总量
                g.DrawString($"预计总资金 ", Font, BrushCommon.LabelBrush2, rW, rH + 90, StringFormats.MiddleLeft);

                // Example: vol 1000 at price 2.5 gives 2500; for a bidding order it gives 1000 ×
                // 2.5 × 1.3 = 3250. It is shown with up to three decimals.
                decimal dec = isBidding ? vol * price * 1.3m : vol * price;
                g.DrawString(dec.ToString("0.###"), Font, BrushCommon.LabelValueBrush, rW + 80, rH + 90, StringFormats.MiddleLeft);
            }, new System.Drawing.Size(260, 153), "下单确认", "");

            if (DialogResult.Yes == result)
            {
                return true;
            }
            return false;
        }
    }
}
