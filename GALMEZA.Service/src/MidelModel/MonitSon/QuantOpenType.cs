/*
 * Four quant-open kinds numbered 1–4; the default, zero, matches none.
 */
namespace GALMEZA.Service.MidelModel.MonitSon
{
    public enum QuantOpenType
    {
        openL2tAh=1,
        openTosAh=2,
        openKlineAh=3,
        openFrmQuantAh=4,
    }
}
