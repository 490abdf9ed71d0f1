/*
 * Subscription token whose identity is a fresh GUID string, so two tokens are equal only when they
 * share that identifier. This lets it serve as a dictionary or set key.
 */
using GALMEZA.Service.Market.StockMarket.ClientAbstract;
using System;

namespace GALMEZA.Service.Market.StockMarket.ClientImpl
{
    /// <summary>
    ///  行情订阅令牌
    /// </summary>
    class SubscribeCert : ISubscribeCert, IDisposable
    {
        public string Identify { get; }

        internal SubscribeCert()
        {
            // The "N" format gives 32 hex digits with no hyphens, so every token gets a new,
            // distinct Identify.
            Identify = Guid.NewGuid().ToString("N");
        }

        public override bool Equals(object obj)
        {
            return obj is SubscribeCert && this.Identify == (obj as SubscribeCert).Identify;
        }
        public override int GetHashCode()
        {
            return this.Identify.GetHashCode();
        }

        public void Dispose()
        {
        }
    }
}
