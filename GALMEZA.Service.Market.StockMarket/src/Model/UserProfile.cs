/*
 * Login profile telling whether the account has level-2 quotes, plus its stock account.
 */
namespace GALMEZA.Service.Market.StockMarket.Model
{
    public class UserProfile : GALMEZA.Service.IUserProfile
    {
        public bool IsLevel2 { get; set; }

        public string StockAccount { get; set; }
    }
}
