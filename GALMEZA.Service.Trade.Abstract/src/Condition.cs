using Newtonsoft.Json;
using GALMEZA.Service.Market;
using GALMEZA.Service.Trade.Abstract.Enum;
using System;
using System.ComponentModel;

namespace GALMEZA.Service.Trade.Abstract
{
    /// <summary>
    /// 交易方向
    /// </summary>
    public enum TradeDirection
    {
        /// <summary>
        /// 买
        /// </summary>
        [Description("买")]
        BUY = 0,
        /// <summary>
        /// 卖
        /// </summary>
        [Description("卖")]
        SELL = 1,
        /// <summary>
        /// 无
        /// </summary>
        [Description("无")]
        NULL = 2,
    }

    /// <summary>
    /// 条件单委托类型
    /// </summary>
    public enum ConditionEntrustType
    {
        /// <summary>
        /// 限价单
        /// </summary>
        [Description("限价单")]
        LIMIT_PRICE = 1,
        /// <summary>
        /// 对价委托
        /// </summary>
        [Description("对价委托")]
        RIVAL_PRICE = 2,
    }

    /// <summary>
    /// Serialised to the conditions file; the internal setters rely on JsonProperty to be restored.
    /// </summary>
    public class Condition
    {
        /// <summary>
        /// 条件单ID
        /// </summary>
        [JsonProperty]
        public string ID { get; internal set; }
        /// <summary>
        /// 条件单名称（止盈单、止损单）
        /// </summary>
        [JsonProperty]
        public string Name { get; internal set; }
        /// <summary>
        /// 合约
        /// </summary>
        [JsonProperty]
        public string Symbol { get; internal set; }
        /// <summary>
        /// 止盈比例
        /// </summary>
        [JsonProperty]
        public string Profit { get; internal set; }
        /// <summary>
        /// 条件单委托类型（限价，对价）
        /// </summary>
        [JsonProperty]
        public ConditionEntrustType ConditionType { get; internal set; }
        /// <summary>
        /// 买卖方向
        /// </summary>
        [JsonProperty]
        public TradeDirection Direction { get; internal set; }

        /// <summary>
        /// 条件单触发点位
        /// </summary>
        [JsonProperty]
        public decimal? TriggerPrice { get; internal set; }

        /// <summary>
        /// 成本价
        /// </summary>
        [JsonProperty]
        public decimal? CostPrice { get; internal set; }

        /// <summary>
        /// 委托价格
        /// </summary>
        [JsonProperty]
        public decimal OrderPrice { get; internal set; }

        /// <summary>
        /// 条件单下单张数
        /// </summary>
        [JsonProperty]
        public int Count { get; internal set; }

        /// <summary>
        /// 条件单下单委托量
        /// </summary>
        [JsonProperty]
        public int Volume { get; internal set; }

        /// <summary>
        /// 委托单号
        /// </summary>
        [JsonProperty]
        public string OrderNumber { get; internal set; }

        /// <summary>
        /// 条件单触发状态
        /// </summary>
        [JsonProperty]
        public ConditionStatus Status { get; internal set; }

        /// <summary>
        /// 条件单触发时间
        /// </summary>
        [JsonProperty]
        public DateTime TriggerTime { get; internal set; }

        /// <summary>
        /// 条件单添加时间
        /// </summary>
        [JsonProperty]
        public DateTime AddTime { get; internal set; }

        /// <summary>
        /// 止盈比例
        /// </summary>
        [JsonProperty]

        public string ProfitLossRadio { get; internal set; }

        /// <summary>
        /// 条件单市场类型
        /// </summary>
        [JsonProperty]
        public ConditionMarketType MarketType { get; internal set; }

        /// <summary>
        /// Internal, so only this assembly or the JSON deserialiser creates conditions.
        /// </summary>
        internal Condition()
        {
        }
    }
}
