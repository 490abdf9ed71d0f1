/*
 * Subscription handle: each instance gets a random GUID identity, equality and hashing go by that
 * identity alone, and Dispose runs the callback stored through SetUnscribeAction.
 */
using System;

namespace GALMEZA.Service.Market.FuturesMarket.ClientImpl
{
    internal class SubscribeCert : ISubscribeCert, IDisposable
    {
        /// <summary>
        /// Null until SetUnscribeAction is called, so an earlier Dispose does nothing.
        /// </summary>
        private Action<ISubscribeCert> unscribeAction;

        public string Identify { get; }

        internal SubscribeCert()
        {
            Identify = Guid.NewGuid().ToString("N");
        }

        public void SetUnscribeAction(Action<ISubscribeCert> func)
        {
            this.unscribeAction = func;
        }

        public override bool Equals(object obj)
        {
            return obj is SubscribeCert cert && Identify == cert.Identify;
        }

        public override int GetHashCode()
        {
            return Identify.GetHashCode();
        }

        public void Dispose()
        {
            unscribeAction?.Invoke(this);
            // Clearing the callback makes a second Dispose a no-op.
            unscribeAction = null;
        }
    }
}
