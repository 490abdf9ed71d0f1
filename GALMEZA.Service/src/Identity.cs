/*
 * Declares a trade-type enum and read-only identity contracts, where Identity exposes its profile
 * through IUserProfile.
 */
using System;

namespace GALMEZA.Service
{
    public enum TradeType:int
    {
        Stock = 0,
        /// <summary>
        /// Takes the value 1 implicitly, following Stock's explicit 0.
        /// </summary>
        Futures,
    }

    public interface Identity
    {
        String Account { get; }
        string Passwd { get; }
        string Token { get; }

        IUserProfile Profile { get; }
    }

    public interface IUserProfile
    {
        bool IsLevel2 { get; }
        string StockAccount { get; }
    }
}
