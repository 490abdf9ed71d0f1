namespace GALMEZA.Service.Trade.Abstract
{
    public partial class FuturesTosTrigger
    {
        /// <summary>
        /// 上一笔成交价，首笔之前为空
        /// </summary>
        private decimal? lastPrice;

        /// <summary>
        /// 最新价触及或穿过触发价时触发：触发价落在上一笔与最新一笔成交价之间（含两端）；首笔只在等于触发价时触发
        /// </summary>
        public bool IsTrigger(decimal newsetPrice)
        {
            var prevPrice = lastPrice ?? newsetPrice;
            lastPrice = newsetPrice;
            if (prevPrice <= newsetPrice)
            {
                return prevPrice <= TriggerPrice && TriggerPrice <= newsetPrice;
            }
            return newsetPrice <= TriggerPrice && TriggerPrice <= prevPrice;
        }
    }
}
