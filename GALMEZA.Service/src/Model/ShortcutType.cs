using System.ComponentModel;

namespace GALMEZA.Service.Model
{
    /// <summary>
    /// Over gets the value 3 implicitly, from following Consideration.
    /// </summary>
    public enum ShortcutType
    {
        /// <summary>
        /// 限价
        /// </summary>
        [Description("限价")]
        Limited = 0,
        /// <summary>
        /// 市价
        /// </summary>
        [Description("市价")]
        Market = 1,
        /// <summary>
        /// 对价
        /// </summary>
        [Description("对价")]
        Consideration=2,
        /// <summary>
        /// 超价
        /// </summary>
        [Description("超价")]
        Over
    }
}
