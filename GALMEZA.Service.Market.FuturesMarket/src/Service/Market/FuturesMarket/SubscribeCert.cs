/*
 * Describes push subscriptions to futures market data for a set of symbols, with one subclass per
 * feed kind: Tos, level-2 and minute K-line. Each subclass stores the symbols and wraps the
 * caller's typed delegate in an Action over the shared PushMarketData message that picks out the
 * matching field. It also records that field's type and attaches a certificate, which is new
 * unless the caller supplies one. Equals and GetHashCode identify a subscription by certificate
 * alone, while == compares symbols and feed kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GALMEZA.FutureMarket.Protubuf;
using GALMEZA.FutureMarket.Protubuf.Rpc;
using GALMEZA.Service.Market.Abstract;
using GALMEZA.Service.Market.FuturesMarket.ClientImpl;
namespace GALMEZA.Service.Market.FuturesMarket
{
    public abstract class SubscribeBase : ISubscribe<PushMarketData>
    {
        public string[] StockSymbols { get; protected set; }
        public ISubscribeCert Certificate => SubscribeCert;
        public Type CallbackArgType { get; protected set; }
        public Action<PushMarketData> Callback { get; protected set; }
        internal abstract SubscribeType SubscribeType { get; }

        internal SubscribeCert SubscribeCert { get; private protected set; }

        public override bool Equals(object obj)
        {
            // Two subscriptions that share a certificate are Equals even if their symbols or feed
            // kinds differ.
            return obj is SubscribeBase @base &&
                   EqualityComparer<ISubscribeCert>.Default.Equals(Certificate, @base.Certificate);
        }
        public override int GetHashCode()
        {
            return 882980240 + EqualityComparer<ISubscribeCert>.Default.GetHashCode(Certificate);
        }

        public static bool operator ==(SubscribeBase s1, SubscribeBase s2)
        {
            if (ReferenceEquals(s1, s2))
            {
                return true;
            }
            if (ReferenceEquals(s1, null) || ReferenceEquals(s2, null))
            {
                return false;
            }
            // Here the certificate is ignored, and symbols must match element by element in order,
            // so ["A","B"] and ["B","A"] are not ==.
            return s1.StockSymbols.SequenceEqual(s2.StockSymbols) && (s1.SubscribeType == s2.SubscribeType);
        }

        public static bool operator !=(SubscribeBase s1, SubscribeBase s2)
        {
            return !(s1 == s2);
        }
    }

    public class TosSubscribe : SubscribeBase
    {
        public delegate void TosPushCallBack(string symbol, Tos data);

        public TosSubscribe(TosPushCallBack callback, params string[] symbols)
        {
            StockSymbols = symbols;
            SubscribeCert = new SubscribeCert();
            // The wrapper reads only the message's symbol and Tos field and ignores the other
            // fields.
            Callback = (PushMarketData data) => { callback(data.Symbol, data.Tos); };
            CallbackArgType = typeof(Tos);
        }

        /// <summary>
        /// The chained constructor first creates a fresh certificate. A non-null cert then replaces
        /// it, and a null cert keeps the fresh one.
        /// </summary>
        public TosSubscribe(TosPushCallBack callback, ISubscribeCert cert, params string[] symbols) : this(callback, symbols)
        {
            if (cert != null)
            {
                SubscribeCert = cert as SubscribeCert;
            }

        }
        internal override SubscribeType SubscribeType => SubscribeType.SubTos;

    }

    public class Level2Subscribe : SubscribeBase
    {
        public delegate void Level2PushCallBack(string symbol, PushLevel2 data);
        public Level2Subscribe(Level2PushCallBack callback, params string[] symbols)
        {
            StockSymbols = symbols;
            SubscribeCert = new SubscribeCert();
            Callback = (PushMarketData data) => { callback(data.Symbol, data.Level2); };
            CallbackArgType = typeof(PushLevel2);
        }

        public Level2Subscribe(Level2PushCallBack callback, ISubscribeCert cert, params string[] symbols) : this(callback, symbols)
        {
            if (cert != null)
            {
                SubscribeCert = cert as SubscribeCert;
            }
        }

        internal override SubscribeType SubscribeType => SubscribeType.SubLv2;
    }
    public class KLineSubscribe : SubscribeBase
    {
        public delegate void KLinePushCallBack(string symbol, MinuteKLine data);

        public KLineSubscribe(KLinePushCallBack callback, params string[] symbols)
        {
            StockSymbols = symbols;
            SubscribeCert = new SubscribeCert();
            Callback = (PushMarketData data) => { callback(data.Symbol, data.Kline); };
            CallbackArgType = typeof(MinuteKLine);
        }

        public KLineSubscribe(KLinePushCallBack callback, ISubscribeCert cert, params string[] symbols) : this(callback, symbols)
        {
            if (cert != null)
            {
                SubscribeCert = cert as SubscribeCert;
            }
        }

        internal override SubscribeType SubscribeType => SubscribeType.SubKline;
    }

}
