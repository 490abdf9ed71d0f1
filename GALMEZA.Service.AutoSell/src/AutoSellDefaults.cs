/*
 * Empty placeholder type for automatic-sell default settings, holding no state yet.
 */
namespace GALMEZA.Service.AutoSell
{
    public class AutoSellDefaults
    {
        public AutoSellDefaults()
        {
        }
    }
}
