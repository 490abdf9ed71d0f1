/*
 * Holds serializable data for a funding account and its groups. AccountBusiness carries its own
 * Group list, and each Group points back to its parent through AccountBusinessId.
 */
using System;
using System.Collections.Generic;

namespace GALMEZA.Service.VTrade.BossModel
{
    [Serializable]
    public class AccountBusiness
    {
        public int Id { get; set; }
        public string Account { get; set; }
        public string Alias { get; set; }
        public decimal Deposit { get; set; }
        public int Lever { get; set; }
        public decimal BuyingPower { get; set; }
        public decimal Balance { get; set; }
        public decimal Commission2C { get; set; }
        public decimal FundsUsed { get; set; }
        public string CreateTime { get; set; }
        /// <summary>
        /// Not initialized here, so the list stays null until a caller or a deserializer assigns
        /// it.
        /// </summary>
        public List<Group> Groups { get; set; }
    }

    [Serializable]
    public class Group
    {
        public int Id { get; set; }
        public string Account { get; set; }
        public int AccountBusinessId { get; set; }
        public string Alias { get; set; }
        public decimal FundsAllowed { get; set; }
        public decimal FundsUsed { get; set; }
        public string CreateTime { get; set; }
    }
}
