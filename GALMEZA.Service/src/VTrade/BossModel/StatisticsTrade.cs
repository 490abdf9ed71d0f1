using System;

namespace GALMEZA.Service.VTrade.BossModel
{
    /// <summary>
    /// Trade statistics for one period and scope; StatisticsType sets whether a row covers
    /// everything, a trader or a stock.
    /// </summary>
    [Serializable()]
    public class StatisticsTradeB
    {
        /// <summary>
        /// 账户
        /// </summary>
        public string Account { get; set; }
        /// <summary>
        /// B端盈亏
        /// </summary>
        public decimal BalanceB { get; set; }
        /// <summary>
        /// C端盈亏
        /// </summary>
        public decimal BalanceC { get; set; }
        /// <summary>
        /// B端佣金
        /// </summary>
        public decimal CommissionB { get; set; }
        /// <summary>
        /// C端佣金
        /// </summary>
        public decimal CommissionC { get; set; }
        /// <summary>
        /// 成交笔数
        /// </summary>
        public int DeliverCount { get; set; }
        /// <summary>
        /// 成交笔数 买
        /// </summary>
        public int DeliverCountBuy { get; set; }
        /// <summary>
        /// 成交笔数 卖
        /// </summary>
        public int DeliverCountSell { get; set; }
        /// <summary>
        /// 配资资金
        /// </summary>
        public decimal FundsTheDay { get; set; }
        /// <summary>
        /// 总成交额
        /// </summary>
        public decimal Turnover { get; set; }
        /// <summary>
        /// 总成交额 买
        /// </summary>
        public decimal TurnoverBuy { get; set; }
        /// <summary>
        /// 总成交额 卖
        /// </summary>
        public decimal TurnoverSell { get; set; }
        /// <summary>
        /// B端总费用
        /// </summary>
        public decimal FeeB { get; set; }
        /// <summary>
        /// C端总费用
        /// </summary>
        public decimal FeeC { get; set; }
        /// <summary>
        /// 人数/天数
        /// </summary>
        public int NumberOfPerson { get; set; }
        /// <summary>
        /// 胜率
        /// </summary>
        public decimal ProfitRatio { get; set; }
        /// <summary>
        /// 平均盈利
        /// </summary>
        public decimal ProfitAvg { get; set; }
        /// <summary>
        /// 平均亏损
        /// </summary>
        public decimal LossAvg { get; set; }
        /// <summary>
        /// 收益率
        /// </summary>
        public decimal BalanceRate
        {
            // Return is the B side profit divided by the funds allotted, e.g. 1500 / 100000 =
            // 0.015.
            get
            {
                // With no funds allotted it gives zero instead of throwing DivideByZeroException.
                if (FundsTheDay != decimal.Zero)
                {
                    return BalanceB / FundsTheDay;
                }
                else
                {
                    return decimal.Zero;
                }
            }
        }
        /// <summary>
        /// 统计类型 1总体数据 2操盘手 3个股
        /// </summary>
        public int StatisticsType { get; set; }

        /// <summary>
        /// 统计开始时段
        /// </summary>
        public string BeginTime { get; set; }

        /// <summary>
        /// 统计结束时段
        /// </summary>
        public string EndTime { get; set; }
    }

    /// <summary>
    /// Same figures as StatisticsTradeB with the trader alias added; the copy does not inherit, so
    /// a change to one must be repeated in the other.
    /// </summary>
    [Serializable()]
    public class StatisticsTradeC
    {
        /// <summary>
        /// 账户
        /// </summary>
        public string Account { get; set; }

        /// <summary>
        /// Trader name shown next to Account.
        /// </summary>
        public string Alias { get; set; }

        /// <summary>
        /// B端盈亏
        /// </summary>
        public decimal BalanceB { get; set; }
        /// <summary>
        /// C端盈亏
        /// </summary>
        public decimal BalanceC { get; set; }
        /// <summary>
        /// B端佣金
        /// </summary>
        public decimal CommissionB { get; set; }
        /// <summary>
        /// C端佣金
        /// </summary>
        public decimal CommissionC { get; set; }
        /// <summary>
        /// 成交笔数
        /// </summary>
        public int DeliverCount { get; set; }
        /// <summary>
        /// 成交笔数 买
        /// </summary>
        public int DeliverCountBuy { get; set; }
        /// <summary>
        /// 成交笔数 卖
        /// </summary>
        public int DeliverCountSell { get; set; }
        /// <summary>
        /// 配资资金
        /// </summary>
        public decimal FundsTheDay { get; set; }
        /// <summary>
        /// 总成交额
        /// </summary>
        public decimal Turnover { get; set; }
        /// <summary>
        /// 总成交额 买
        /// </summary>
        public decimal TurnoverBuy { get; set; }
        /// <summary>
        /// 总成交额 卖
        /// </summary>
        public decimal TurnoverSell { get; set; }
        /// <summary>
        /// B端总费用
        /// </summary>
        public decimal FeeB { get; set; }
        /// <summary>
        /// C端总费用
        /// </summary>
        public decimal FeeC { get; set; }
        /// <summary>
        /// 人数/天数
        /// </summary>
        public int NumberOfPerson { get; set; }
        /// <summary>
        /// 胜率
        /// </summary>
        public decimal ProfitRatio { get; set; }
        /// <summary>
        /// 平均盈利
        /// </summary>
        public decimal ProfitAvg { get; set; }
        /// <summary>
        /// 平均亏损
        /// </summary>
        public decimal LossAvg { get; set; }
        /// <summary>
        /// 收益率
        /// </summary>
        public decimal BalanceRate
        {
            // B side profit over the day's funds; zero funds give zero.
            get
            {
                if (FundsTheDay != decimal.Zero)
                {
                    return BalanceB / FundsTheDay;
                }
                else
                {
                    return decimal.Zero;
                }
            }
        }
        /// <summary>
        /// 统计类型 1总体数据 2操盘手 3个股
        /// </summary>
        public int StatisticsType { get; set; }

        /// <summary>
        /// 统计开始时段
        /// </summary>
        public string BeginTime { get; set; }

        /// <summary>
        /// 统计结束时段
        /// </summary>
        public string EndTime { get; set; }
    }

    /// <summary>
    /// Compact period record of B and C side profit and stamp tax, with real DateTime bounds
    /// instead of strings.
    /// </summary>
    [Serializable()]
    public class StatisticsTradeD
    {
        /// <summary>
        /// Row key.
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// B端盈亏
        /// </summary>
        public decimal BalanceB { get; set; }
        /// <summary>
        /// C端盈亏
        /// </summary>
        public decimal BalanceC { get; set; }
        /// <summary>
        /// B端印花税
        /// </summary>
        public decimal BalanceDeliver { get; set; }

        /// <summary>
        /// 统计开始时段
        /// </summary>
        public DateTime BeginTime { get; set; }

        /// <summary>
        /// 统计结束时段
        /// </summary>
        public DateTime EndTime { get; set; }
    }

    /// <summary>
    /// Statistics per trader; Traders_His formats it for display.
    /// </summary>
    [Serializable()]
    public class StatisticsTradeBDealer
    {
        /// <summary>
        /// 操盘手 账户
        /// </summary>
        public string Account { get; set; }
        /// <summary>
        /// 操盘手 昵称
        /// </summary>
        public string Alias { get; set; }
        /// <summary>
        /// B端盈亏
        /// </summary>
        public decimal BalanceB { get; set; }
        /// <summary>
        /// C端盈亏
        /// </summary>
        public decimal BalanceC { get; set; }
        /// <summary>
        /// B端印花税
        /// </summary>
        public decimal BalanceDeliver { get; set; }
        /// <summary>
        /// B端佣金
        /// </summary>
        public decimal CommissionB { get; set; }
        /// <summary>
        /// C端佣金
        /// </summary>
        public decimal CommissionC { get; set; }
        /// <summary>
        /// 成交笔数
        /// </summary>
        public int DeliverCount { get; set; }
        /// <summary>
        /// 成交笔数 买
        /// </summary>
        public int DeliverCountBuy { get; set; }
        /// <summary>
        /// 成交笔数 卖
        /// </summary>
        public int DeliverCountSell { get; set; }
        /// <summary>
        /// 配资资金
        /// </summary>
        public decimal FundsTheDay { get; set; }
        /// <summary>
        /// 总成交额
        /// </summary>
        public decimal Turnover { get; set; }
        /// <summary>
        /// 总成交额 买
        /// </summary>
        public decimal TurnoverBuy { get; set; }
        /// <summary>
        /// 总成交额 卖
        /// </summary>
        public decimal TurnoverSell { get; set; }
        /// <summary>
        /// B端总费用
        /// </summary>
        public decimal FeeB { get; set; }
        /// <summary>
        /// C端总费用
        /// </summary>
        public decimal FeeC { get; set; }
        /// <summary>
        /// 人数/天数
        /// </summary>
        public int NumberOfPerson { get; set; }
        /// <summary>
        /// 胜率
        /// </summary>
        public decimal ProfitRatio { get; set; }
        /// <summary>
        /// 平均盈利
        /// </summary>
        public decimal ProfitAvg { get; set; }
        /// <summary>
        /// 平均亏损
        /// </summary>
        public decimal LossAvg { get; set; }
        /// <summary>
        /// 收益率
        /// </summary>
        public decimal BalanceRate
        {
            // Return is BalanceB / FundsTheDay, e.g. -500 / 20000 = -0.025; zero funds give zero.
            get
            {
                if (FundsTheDay != decimal.Zero)
                {
                    return BalanceB / FundsTheDay;
                }
                else
                {
                    return decimal.Zero;
                }
            }
        }
        /// <summary>
        /// 统计类型 1总体数据 2操盘手 3个股
        /// </summary>
        public int StatisticsType { get; set; }

        /// <summary>
        /// 统计开始时段
        /// </summary>
        public string BeginTime { get; set; }

        /// <summary>
        /// 统计结束时段
        /// </summary>
        public string EndTime { get; set; }
    }

    /// <summary>
    /// Statistics per stock under one business account, with buy and sell quantities added.
    /// </summary>
    [Serializable()]
    public class StatisticsTradeBSymbol
    {
        /// <summary>
        /// 总配资账号 账户
        /// </summary>
        public string Account { get; set; }
        /// <summary>
        /// B端盈亏
        /// </summary>
        public decimal BalanceB { get; set; }
        /// <summary>
        /// C端盈亏
        /// </summary>
        public decimal BalanceC { get; set; }
        /// <summary>
        /// B端印花税
        /// </summary>
        public decimal balanceDeliver { get; set; }
        /// <summary>
        /// B端佣金
        /// </summary>
        public decimal CommissionB { get; set; }
        /// <summary>
        /// C端佣金
        /// </summary>
        public decimal CommissionC { get; set; }
        /// <summary>
        /// 成交笔数
        /// </summary>
        public int DeliverCount { get; set; }
        /// <summary>
        /// 成交笔数 买
        /// </summary>
        public int DeliverCountBuy { get; set; }
        /// <summary>
        /// 成交笔数 卖
        /// </summary>
        public int DeliverCountSell { get; set; }

        /// <summary>
        /// 成交数量 买
        /// </summary>
        public int DeliverAmountBuy { get; set; }

        /// <summary>
        /// 成交数量 卖
        /// </summary>
        public int DeliverAmountSell { get; set; }

        /// <summary>
        /// 配资资金
        /// </summary>
        public decimal FundsTheDay { get; set; }
        /// <summary>
        /// 总成交额
        /// </summary>
        public decimal Turnover { get; set; }
        /// <summary>
        /// 总成交额 买
        /// </summary>
        public decimal TurnoverBuy { get; set; }
        /// <summary>
        /// 总成交额 卖
        /// </summary>
        public decimal TurnoverSell { get; set; }
        /// <summary>
        /// B端总费用
        /// </summary>
        public decimal FeeB { get; set; }
        /// <summary>
        /// C端总费用
        /// </summary>
        public decimal FeeC { get; set; }
        /// <summary>
        /// 人数/天数
        /// </summary>
        public int NumberOfPerson { get; set; }
        /// <summary>
        /// 胜率
        /// </summary>
        public decimal ProfitRatio { get; set; }
        /// <summary>
        /// 平均盈利
        /// </summary>
        public decimal ProfitAvg { get; set; }
        /// <summary>
        /// 平均亏损
        /// </summary>
        public decimal LossAvg { get; set; }
        /// <summary>
        /// 收益率
        /// </summary>
        public decimal BalanceRate
        {
            // BalanceB / FundsTheDay; zero funds give zero.
            get
            {
                if (FundsTheDay != decimal.Zero)
                {
                    return BalanceB / FundsTheDay;
                }
                else
                {
                    return decimal.Zero;
                }
            }
        }
        /// <summary>
        /// 统计开始时刻
        /// </summary>
        public string BeginTime { get; set; }
        /// <summary>
        /// 统计结束时刻
        /// </summary>
        public string EndTime { get; set; }

        /// <summary>
        /// 股票代码
        /// </summary>
        public string Symbol { get; set; }

        /// <summary>
        /// Raw name; the getter converts it on every read.
        /// </summary>
        private string _stockName;

        /// <summary>
        /// 股票名称
        /// </summary>
        public string StockName
        {
            get { return DataConversion.ToDBC(_stockName); }
            set { this._stockName = value; }
        }
    }

    /// <summary>
    /// Per-trader figures with lower-case names, which a name-matching binder would map only to
    /// lower-case columns.
    /// </summary>
    [Serializable()]
    public class StatisticsRoleB
    {
        /// <summary>
        /// Identifier held as a decimal.
        /// </summary>
        public decimal ID { get; set; }
        /// <summary>
        /// C端盈亏
        /// </summary>
        public decimal balanceC { get; set; }
        /// <summary>
        /// Count of profitable trades, held as a decimal.
        /// </summary>
        public decimal profitCount { get; set; }
        /// <summary>
        /// 成交笔数 买
        /// </summary>
        public decimal deliverCountBuy { get; set; }
        /// <summary>
        /// 成交笔数 卖
        /// </summary>
        public decimal deliverCountSell { get; set; }
        /// <summary>
        /// 总成交额 买
        /// </summary>
        public decimal turnoverBuy { get; set; }
        /// <summary>
        /// 总成交额 卖
        /// </summary>
        public decimal turnoverSell { get; set; }
        /// <summary>
        /// 胜率
        /// </summary>
        public decimal profitRatio { get; set; }
        /// <summary>
        /// 统计开始时段
        /// </summary>
        public string beginTime { get; set; }

        /// <summary>
        /// 统计结束时段
        /// </summary>
        public string endTime { get; set; }
    }

    /// <summary>
    /// 操盘界面24小时统计
    /// </summary>
    [Serializable()]
    public class StatisticsDateB
    {
        /// <summary>
        /// Number of days, held as a decimal like the other counts here.
        /// </summary>
        public decimal NumberOfDay { get; set; }
        /// <summary>
        /// 成交笔数 买
        /// </summary>
        public decimal DeliverCountBuy { get; set; }
        /// <summary>
        /// 成交笔数 卖
        /// </summary>
        public decimal DeliverCountSell { get; set; }
        /// <summary>
        /// 总成交额 买
        /// </summary>
        public decimal TurnoverBuy { get; set; }
        /// <summary>
        /// 总成交额 卖
        /// </summary>
        public decimal TurnoverSell { get; set; }
        /// <summary>
        /// B端盈亏
        /// </summary>
        public decimal BalanceB { get; set; }
        /// <summary>
        /// C端盈亏
        /// </summary>
        public decimal BalanceC { get; set; }

        /// <summary>
        /// 周平均盈亏
        /// </summary>
        public decimal AvgBalanceC { get; set; }
        /// <summary>
        /// 胜率
        /// </summary>
        public decimal ProfitRatio { get; set; }

        /// <summary>
        /// 收益率
        /// </summary>
        public decimal ReturnRatio { get; set; }
    }
}
