/*
 * Holds one position-ratio setting: a numeric ratio with its display text, or an operate string
 * for button-style choices.
 */
namespace GALMEZA.Service.ClientModel
{
    /// <summary>
    /// 该模型保存 仓位比的相关设置信息
    /// </summary>
    public class StockTradePositonRation
    {
        //适用于股票买入的仓位下拉选项
        public double positionRation { get; set; }
        public string positionRationDesc { get; set; }
        //适用于股票卖出和期权操作的仓位比按钮的相关操作
        public string operate { get; set; }
    }
}
