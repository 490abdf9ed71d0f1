namespace GALMEZA.Service.Model
{
    /// <summary>
    /// 报单 / 撤单 返回的客户端命令实体
    /// </summary>
    public class OrderResponse
    {
        /// <summary>
        /// 客户端生成的请求ID
        /// </summary>
        public string RequestId { set; get; }

        /// <summary>
        /// OMS生成的委托ID
        /// </summary>
        public string EntrustId { set; get; }
    }
}
