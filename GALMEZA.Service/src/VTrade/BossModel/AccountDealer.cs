/*
 * Holds a serializable dealer record whose computed properties build display text from the stored
 * fields.
 */
using System;

namespace GALMEZA.Service.VTrade.BossModel
{
    [Serializable]
    public class AccountDealer
    {
        public int Id { get; set; }
        public int AccountGroupId { get; set; }
        public int AccountBusinessId { get; set; }
        public string Alias { get; set; }
        public string Account { get; set; }

        public string AliasAccount
        {
            get
            {
                // Combines the two fields, so Alias "A" and Account "1001" give "A(1001)".
                return Alias + "(" + Account + ")";
            }
        }

        public string TradeStatus
        {
            get
            {
                // Returns the same fixed text for every instance and reads no field.
                return "启用";
            }
        }

        public decimal FundsAllowed { get; set; }

        public string FundsAllowedString
        {
            get
            {
                // Formats with the current culture, so 1234.5 gives "1,234.50" where commas group
                // digits.
                return FundsAllowed.ToString("N2");
            }
        }

        public decimal OutOfBalance { get; set; }

        public string Market { get; set; }

        public string CreateTime { get; set; }
    }
}
