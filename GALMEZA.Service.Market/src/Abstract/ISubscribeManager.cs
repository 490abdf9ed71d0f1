/*
 * Contract for a store of subscriptions keyed by certificate, where Add and Remove also output a
 * symbol list and GetInvokes returns the callbacks for one symbol and callback argument type.
 */
using Google.Protobuf;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace GALMEZA.Service.Market.Abstract {
	public interface ISubscribeManager<T, TSubscribe> : IEnumerable<KeyValuePair<ISubscribeCert, TSubscribe>> where TSubscribe : ISubscribe<T> {
		bool Add(TSubscribe subscribe, out IEnumerable<string> symbols);
		bool Find(ISubscribeCert cert, out TSubscribe subscribe);

		IEnumerable<Action<T>> GetInvokes(string symbol, Type callbackArgType);
		bool Remove(ISubscribeCert cert, out TSubscribe subscribe, out IEnumerable<string> symbols);
	}
}
