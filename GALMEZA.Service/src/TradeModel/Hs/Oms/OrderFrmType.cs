/*
 * Numbered implicitly from 0, so default(OrderFrmType) is L2.
 */
namespace GALMEZA.Service.TradeModel.Hs.Oms
{
   public enum OrderFrmType
    {
        L2=0,
        TradeInfo,
        Ticker,
        FrmBarv4
    }
}
