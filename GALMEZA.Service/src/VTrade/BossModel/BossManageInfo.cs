/*
 * Adds string display columns for trader management on top of the statistics base class. Setters
 * store raw numeric strings in private backing members, and getters reformat them on every read.
 * The plain-named properties wrap their value in parentheses and return empty text when unset,
 * while the _Act variants show bare numbers and always parse. NetPl_Selled_Act reads the inherited
 * BalanceC instead of a backing member.
 */
using System;

namespace GALMEZA.Service.VTrade.BossModel
{
    public class BossManageInfo : StatisticsTradeB
    {
        private string _traderAccount { get; set; }

        private string _assignedPower { get; set; }

        private string _assignedPower_Act { get; set; }

        private string _tradeAmmount { get; set; }

        private string _tradeAmount_Act { get; set; }

        private string _tradeVolumn { get; set; }

        private string _tradeVolumn_Act { get; set; }

        private string _netPl_All { get; set; }

        private string _netPl_All_Act { get; set; }

        private string _netPl_Selled { get; set; }

        public string TraderAccount
        {
            get; set;
        }

        public string AssignedPower
        {
            get
            {
                // Parses the stored text as a double and wraps the result, so "1234.5" gives
                // "(1,234.50)"; null or empty text gives "" and is never parsed.
                if (!String.IsNullOrEmpty(_assignedPower))
                {
                    return "(" + double.Parse(_assignedPower).ToString("N2") + ")";
                }
                else
                {
                    return "";
                }
            }
            set
            {
                _assignedPower = value;
            }
        }

        public string AssignedPower_Act
        {
            get
            {
                // Has no empty check, so the stored text must hold a number before this is read.
                return double.Parse(_assignedPower_Act).ToString("N2");
            }
            set
            {
                _assignedPower_Act = value;
            }
        }

        /// <summary>
        /// Stores into _tradeAmmount; the N0 format rounds to a whole number, so "1234.6" gives
        /// "(1,235)".
        /// </summary>
        public string TradeAccount
        {
            get
            {
                if (!String.IsNullOrEmpty(_tradeAmmount))
                {
                    return "(" + double.Parse(_tradeAmmount).ToString("N0") + ")";
                }
                else
                {
                    return "";
                }
            }
            set 
            {
                _tradeAmmount = value;
            }
        }

        public string TradeAmount_Act
        {
            get
            {
                // Shows a whole number without parentheses, so "980.4" gives "980"; a number
                // string is required.
                return double.Parse(_tradeAmount_Act).ToString("N0");
            }
            set
            {
                _tradeAmount_Act = value;
            }
        }

        public string TradeVolumn
        {
            get 
            {
                if (!String.IsNullOrEmpty(_tradeVolumn))
                {
                    return "(" + double.Parse(_tradeVolumn).ToString("N2") + ")";
                }
                else
                {
                    return "";
                }
            }
            set 
            {
                _tradeVolumn = value;
            }
        }

        public string TradeVolumn_Act
        {
            get
            {
                return double.Parse(_tradeVolumn_Act).ToString("N2");
            }
            set
            {
                _tradeVolumn_Act = value;
            }
        }

        public string NetPl_Selled
        {
            get {
                // Follows the AssignedPower pattern: two decimals in parentheses, or empty text
                // when unset.
                if (!String.IsNullOrEmpty(_netPl_Selled))
                {
                    return "(" + double.Parse(_netPl_Selled).ToString("N2") + ")";
                }
                else
                {
                    return "";
                }
            }
            set
            {
                this._netPl_Selled = value;
            }
        }

        public string NetPl_Selled_Act
        {
            get
            {
                // Tracks the inherited numeric BalanceC rather than anything stored by this class;
                // there is no setter.
                return this.BalanceC.ToString("N2");
            }
        }

        public string NetPl_All
        {
            get
            {
                if (!String.IsNullOrEmpty(_netPl_All))
                {
                    // Parses as decimal rather than double, so long digit strings keep their exact
                    // value before N2 rounding.
                    return "(" + decimal.Parse(_netPl_All).ToString("N2") + ")";
                }
                else
                {
                    return "";
                }
            }
            set { _netPl_All = value; }
        }

        public string NetPl_All_Act
        {
            get
            {
                // Only a null value selects the placeholder; any other value must parse as a
                // decimal.
                if (_netPl_All_Act != null)
                {
                    return decimal.Parse(_netPl_All_Act).ToString("N2");
                }

                // Placeholder text shown while no value has been assigned.
                return "- -";
            }
            set
            {
                _netPl_All_Act = value;
            }
        }
    }
}
