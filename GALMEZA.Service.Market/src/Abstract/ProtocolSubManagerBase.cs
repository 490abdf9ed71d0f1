/*
 * Keeps subscriptions in two concurrent maps, one by certificate and an index from a
 * "symbol-TypeName" key to the subscriptions for that symbol and callback argument type. Add and
 * Remove update both maps. They output only the symbols whose index entry was just created or just
 * emptied. GetInvokes reads the index to find callbacks.
 */
using Google.Protobuf;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace GALMEZA.Service.Market.Abstract {
	public abstract class ProtocolSubManagerBase<T, TSubscribe> : ISubscribeManager<T, TSubscribe> where T : IMessage where TSubscribe : class, ISubscribe<T> {
		protected ConcurrentDictionary<ISubscribeCert, TSubscribe> subscribeList = new ConcurrentDictionary<ISubscribeCert, TSubscribe>();
		/// <summary>
		/// Each list is shared between threads, so it is read and changed only under a lock on the
		/// list itself.
		/// </summary>
		protected ConcurrentDictionary<string, List<TSubscribe>> callbackIndex = new ConcurrentDictionary<string, List<TSubscribe>>();
		protected ConcurrentDictionary<string, string[]> subscribeSymbols = new ConcurrentDictionary<string, string[]>();

		public bool Find(ISubscribeCert cert, out TSubscribe subscribe) {
			return subscribeList.TryGetValue(cert, out subscribe);
		}

		public IEnumerable<Action<T>> GetInvokes(string symbol, Type callbackArgType) {
			if (!typeof(IMessage).IsAssignableFrom(callbackArgType)) {
				throw new ArgumentException("传入的参数callbackArgType指定的类型不是Protocol中定义的类型,无法找到该类型的回掉订阅");
			}
			// For symbol "AB" and a message type named Tick the key is "AB-Tick", the same form
			// Add and Remove build.
			var key = symbol + "-" + callbackArgType.Name;
			if (callbackIndex.TryGetValue(key, out var subs)) {
				lock(subs) {
					// Copies the callbacks to an array inside the lock so the caller iterates a
					// snapshot that later Add or Remove calls cannot change.
					return subs.Select(m => m.Callback).ToArray();
				}
			} else {
				return Enumerable.Empty<Action<T>>();
			}
			
		}

		public bool Add(TSubscribe subscribe, out IEnumerable<string> symbols) {
			if (subscribe.Certificate == null || string.IsNullOrWhiteSpace(subscribe.Certificate.Identify)) {
				throw new ArgumentNullException($"在添加一个订阅到订阅管理者时，订阅的凭证不能为空。请检查Certificate或Identify");
			}

			var protocol = JsonConvert.SerializeObject(subscribe.StockSymbols.Where(a => a.Length > 1));
			var realSubSymbols = new List<string>();
			
			if (!string.IsNullOrEmpty(protocol)) {
				// A certificate already present has its subscription replaced by this one.
				subscribeList.AddOrUpdate(subscribe.Certificate, subscribe, (key, oldValue) => subscribe);
				foreach (var symbol in subscribe.StockSymbols) {
					var key = symbol + "-" + subscribe.CallbackArgType.Name;
					// TryAdd succeeds only for the first subscriber of this key, and only such
					// symbols are reported back.
					if (callbackIndex.TryAdd(key, new List<TSubscribe> { subscribe })) {
						realSubSymbols.Add(symbol);
					} else {
						var subs = callbackIndex[key];
						lock(subs) {
							subs.Add(subscribe);
						}
					}
				}
			}
			symbols = realSubSymbols;
			return realSubSymbols.Count > 0;
		}

		public bool Remove(ISubscribeCert cert, out TSubscribe subscribe, out IEnumerable<string> symbols) {
			var shouldRemoveSymbols = new List<string>();
			symbols = shouldRemoveSymbols;
			if (!subscribeList.TryRemove(cert, out subscribe)) {
				return false;
			}
			foreach (var symbol in subscribe.StockSymbols) {
				var key = symbol + "-" + subscribe.CallbackArgType.Name;
				var subs = callbackIndex[key];
				lock(subs) {
					subs.Remove(subscribe);
					if (subs.Count == 0) {
						// An emptied list's key is dropped and its symbol reported, as nothing
						// subscribes to it with this type any more.
						if (callbackIndex.TryRemove(key, out var _)) {
							shouldRemoveSymbols.Add(symbol);
						}
					}
				}
			}
			return shouldRemoveSymbols.Count > 0;
		}
		public IEnumerator<KeyValuePair<ISubscribeCert, TSubscribe>> GetEnumerator() {
			return subscribeList.GetEnumerator();
		}
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}
	}
}
