/*
 * Numbers run Buy 0, Mid 1, Sell 2, Unknown 3, unlike declaration order.
 */
namespace GALMEZA.Service.Model
{
    public enum Side
    {
        Buy = 0,
        Sell = 2,
        Mid = 1,
        /// <summary>
        /// 方向未知
        /// </summary>
        Unknown = 3,
    }
}
