/*
 * Describes one subscription: symbols, callback argument type, callback and its certificate.
 */
using Google.Protobuf;
using System;

namespace GALMEZA.Service.Market.Abstract {
	public interface ISubscribe<T> {
		string[] StockSymbols { get; }
		Type CallbackArgType { get; }
		Action<T> Callback { get; }
		ISubscribeCert Certificate { get; }
	}
}
