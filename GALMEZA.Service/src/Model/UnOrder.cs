/*
 * Pairs an entrust id with a boolean result flag.
 */
namespace GALMEZA.Service.Model
{
    public class UnOrder
    {
        public string EntrustId { get; set; }

        public bool UnOrderResoult { get; set; }
    }
}
