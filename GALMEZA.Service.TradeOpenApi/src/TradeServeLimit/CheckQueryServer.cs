namespace GALMEZA.Service.TradeOpenApi.TradeServeLimit
{
    /// <summary>
    /// 查询限制
    /// </summary>
    public class CheckQueryServer
    {
    }
}
