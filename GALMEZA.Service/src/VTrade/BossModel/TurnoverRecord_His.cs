/*
 * Holds a trade-history row built on the delivery record. It adds a padded name column, a
 * formatted total fee, a reformatted delivery time and an amount that depends on the trade side.
 */
using System;

namespace GALMEZA.Service.VTrade.BossModel
{
    /// <summary>
    /// 完全复写实体
    /// </summary>
    public class TurnoverRecord_His : RealdeliverB
    {
        public string AccNName
        {
            get
            {
                // Aliases of two characters or fewer get three leading spaces; Alias must be
                // non-null.
                if (this.Alias.Length > 2)
                {
                    return string.Format("{0}({1})", this.Alias, this.Account);
                }
                else
                {
                    return string.Format("   {0}({1})", this.Alias, this.Account);
                }
            }
        }

        public string FeeTotal2C
        {
            get
            {
                // Hides the base decimal as text; ClearFee still reads the number through
                // base.FeeTotal2C.
                return base.FeeTotal2C.ToString("N2");
            }
        }

        public string DeliverTimeEx
        {
            get
            {
                DateTime dt;

                // Parses with the current culture; text that fails to parse, including null, is
                // returned unchanged.
                if (DateTime.TryParse(base.DeliverTime, out dt))
                {
                    return dt.ToString("MM-dd HH:mm:ss");
                }
                else
                {
                    return base.DeliverTime;
                }
            }
        }

        public decimal ClearFee
        {
            get
            {
                // Matches the side by exact text; on the buy label, a fee of 5 and a balance of
                // 1000 give 1005.
                if (this.EntrustSide == "买")
                {
                    return base.FeeTotal2C + base.DeliverBalance;
                }
                else
                {
                    return base.FeeTotal2C - base.DeliverBalance;
                }
            }
        }
    }
}
