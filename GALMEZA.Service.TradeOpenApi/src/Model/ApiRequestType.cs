/*
 * Numeric request type codes, with Login at 100 and the others single digits.
 */
namespace GALMEZA.Service.TradeOpenApi.Model
{
    public enum ApiRequestType : int
    {
        Login = 100,
        Funds = 2,
        Position = 3,
        Entrust = 5,
        Order = 7,
        UnOrder = 8,
        ShowL2 = 9,
    }
}
