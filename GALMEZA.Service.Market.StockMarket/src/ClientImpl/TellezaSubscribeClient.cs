/*
 * Client for market-data push subscriptions, built on a TCP base class. Callers subscribe with a
 * Subscribe object. subscribeManager tracks certificates and callbacks and yields the symbols to
 * put on the wire. subscribeManager2 keeps symbol lists per notify type, which are replayed when
 * the base class raises Reconnect. Incoming PBNotify payloads are unpacked by type and routed by
 * stock code and CLR type to the registered callbacks, each run on the thread pool. The connect
 * node comes from an HTTP node list whose push-socket servers are pinged, and all subscribe and
 * unsubscribe sends are serialized by one lock.
 */
using Google.Protobuf.WellKnownTypes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GALMEZA.Common;
using GALMEZA.Common.Extends;
using GALMEZA.Common.Http;
using GALMEZA.Service.Market.StockMarket.Model;
using GALMEZA.Service.Market.StockMarket.ClientAbstract;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace GALMEZA.Service.Market.StockMarket.ClientImpl {
	using SubscribeType = Subscribe;
	public sealed class TellezaSubscribeClient : TellezaSubTcpClient, ITellezaSubscribeClient {


		public override string ClientName {
			get {
				return "推送客户端";
			}
		}

		/// <summary>
		/// Symbol lists per notify type. Every Subscribe call adds to them and Unsubscribe removes
		/// the symbols it sent; ReSubscribeAll replays whatever is left after a reconnect.
		/// </summary>
		public SubscribeManager2 subscribeManager2 { get; set; }
		/// <summary>
		/// Holds subscriptions by certificate together with their callbacks. Its Add and Remove
		/// output the symbols that are actually sent in subscribe and unsubscribe requests.
		/// </summary>
		private SubscribeManager subscribeManager = new SubscribeManager();

		public TellezaSubscribeClient()
			: base(new TellezaTcpOption() {
				AppType = Convert.ToInt16(ConfigHelper.GetConfig("RenvaVan", "Renvavan_Open_AppType")),
				SellChannel = ConfigHelper.GetConfig("RenvaVan", "Renvavan_Open_SellChannel"),
				SellClient = ConfigHelper.GetConfig("RenvaVan", "Renvavan_Open_SellClient"),
				Signkey = System.Text.Encoding.UTF8.GetBytes(ConfigHelper.GetConfig("RenvaVan", "Renvavan_Interface_AgentKey"))
			}, Common.Logs.Logger.Singleton) {
			subscribeManager2 = new SubscribeManager2();
			// After the base class reconnects, the server has no subscriptions for the new
			// connection, so every tracked type is subscribed again.
			this.Reconnect += Client_Reconnect; ;
		}

		/// <summary>
		/// The replay runs on a pool thread so that whoever raises Reconnect is not held up by the
		/// sends.
		/// </summary>
		private async void Client_Reconnect(object sender, EventArgs e) {
			await Task.Run(() => {
				ReSubscribeAll();
			});
		}

		public void ReSubscribeAll() {
			// One subscribe message is sent per notify type, carrying all of that type's symbols
			// at once.
			foreach (var msgType in subscribeManager2.subscribeSymbols.Keys) {
				if (subscribeManager2.subscribeSymbols.TryGetValue(msgType, out List<String> syms)) {
					SendSubscribeMessage(msgType, syms.ToArray(), true);
					Common.Logs.Logger.Singleton.Info("断连，重新订阅行情:" + JsonConvert.SerializeObject(syms) + ",类型" + msgType.ToString());
					Task.Delay(100);
				}
			}
		}


		IEnumerable<System.Net.IPEndPoint> iPEndPoints = Enumerable.Empty<System.Net.IPEndPoint>();
		/// <summary>
		/// Last endpoint chosen by PingIp. It survives across refreshes, so a failed refresh
		/// returns the previous choice, which is null before any success.
		/// </summary>
		private IPEndPoint iPEndPointDelayMin;

		/// <summary>
		/// Fetches a JSON array of addresses from the configured update URL and pings every server
		/// named "pc-hq-push-socket". It returns whatever endpoint PingIp left behind; a download
		/// or parse exception is logged and the old value is returned.
		/// </summary>
		protected override IPEndPoint RefrashConnectNodeList() {
			try {
				string ret = GALMEZA.Common.Http.HttpHelper.HttpGet(ConfigHelper.GetConfig("RenvaVan", "Renvavan_Update_URL"));
				if (!string.IsNullOrEmpty(ret)) {
					List<MarketAddress> sysvalue = (JArray.Parse(ret)).ToObject<List<MarketAddress>>();
					foreach (MarketAddress m in sysvalue) {
						foreach (Servers server in m.servers) {
							if (server.name.Equals("pc-hq-push-socket"))
								PingIp(server.ip, server.port);
						}
					}
				}
			} catch (Exception ex) {
				logger.Error(string.Format("推行情节点读取异常{0}", ex));
			}

			return iPEndPointDelayMin;
		}


		/// <summary>
		/// Starts at 1,000,000 ms and nothing in this class lowers it. Each successful ping under
		/// that value therefore overwrites the endpoint, and the last reachable server in list
		/// order is returned.
		/// </summary>
		long replyTimeMin = 1000000;
		/// <summary>
		/// Pings with a 1000 ms timeout and reports reachability. Any exception, including
		/// IPAddress.Parse rejecting a hostname, counts as unreachable and leaves the endpoint
		/// unchanged.
		/// </summary>
		private bool PingIp(string strIP, int port) {
			bool pingable = false;
			try {
				Ping pinger = new Ping();
				PingReply reply = pinger.Send(strIP, 1000);
				if (reply.Status == IPStatus.Success) {
					if (reply.RoundtripTime < replyTimeMin) {
						iPEndPointDelayMin = new System.Net.IPEndPoint(System.Net.IPAddress.Parse(strIP), port);
					}
					pingable = true;
				}
			} catch (Exception) {
				pingable = false;
			}
			return pingable;
		}

		/// <summary>
		/// A null payload or an unlisted notify type leaves notifyMsg null, so nothing is
		/// dispatched. Each case unpacks the Any payload into its own message type and takes that
		/// message's StockCode for routing.
		/// </summary>
		protected override void HandleNotify(PBNotify notify) {

			try {
				Google.Protobuf.IMessage notifyMsg = null;
				string stockCode = "";
				if (notify.Payload != null) {
					switch (notify.NotifyMsgType) {
						case NotifyMsgType.TradeTickerMsgType:
							TradeTickerNotify tradeTicker = notify.Payload.Unpack<TradeTickerNotify>();
							stockCode = tradeTicker.StockCode;
							notifyMsg = tradeTicker;
							break;
						case NotifyMsgType.TradeTickerBatchMsgType:
							TradeTickerNotifyBatch tradeTickerNotifyBatch = notify.Payload.Unpack<TradeTickerNotifyBatch>();
							stockCode = tradeTickerNotifyBatch.StockCode;
							notifyMsg = tradeTickerNotifyBatch;
							break;
						case NotifyMsgType.TradeTickerAfBatchMsgType:
							TradeTickerNotifyAfBatch tradeTickerNotifyAfBatch = notify.Payload.Unpack<TradeTickerNotifyAfBatch>();
							stockCode = tradeTickerNotifyAfBatch.StockCode;
							notifyMsg = tradeTickerNotifyAfBatch;
							break;
						case NotifyMsgType.TradeTickerBfBatchMsgType:
							TradeTickerNotifyBfBatch tradeTickerNotifyBfBatch = notify.Payload.Unpack<TradeTickerNotifyBfBatch>();
							stockCode = tradeTickerNotifyBfBatch.StockCode;
							notifyMsg = tradeTickerNotifyBfBatch;
							break;
						case NotifyMsgType.TradeTickerPreIpoBatchMsgType:
							TradeTickerNotifyPreIpoBatch tradeTickerNotifyPreIpoBatch = notify.Payload.Unpack<TradeTickerNotifyPreIpoBatch>();
							stockCode = tradeTickerNotifyPreIpoBatch.StockCode;
							notifyMsg = tradeTickerNotifyPreIpoBatch;
							break;
						case NotifyMsgType.StatisticsMsgType:
							StatisticsNotify statistics = notify.Payload.Unpack<StatisticsNotify>();
							stockCode = statistics.StockCode;
							notifyMsg = statistics;
							break;
						case NotifyMsgType.OrderBookerFullMsgType:
							OrderBookFullNotify orderBook = notify.Payload.Unpack<OrderBookFullNotify>();
							stockCode = orderBook.StockCode;
							notifyMsg = orderBook;
							break;
						case NotifyMsgType.BrokerQueueMsgType:
							BrokerQueueNotify brokerQueue = notify.Payload.Unpack<BrokerQueueNotify>();
							stockCode = brokerQueue.StockCode;
							notifyMsg = brokerQueue;
							break;
					}
				}
				if (notifyMsg != null) {


					// The lookup key is the CLR type mapped from the enum together with the stock
					// code, so callbacks registered for another type or code are not called.
					System.Type notifyType = SubscribeType.ConventNotifyType(notify.NotifyMsgType);

					var invokeFuncs = subscribeManager.GetInvokes(stockCode, notifyType);

					// Each callback gets its own task, so callbacks are not ordered relative to
					// each other or to later notifications. An exception inside a callback stays
					// on its task and is not caught by the handler below.
					foreach (var func in invokeFuncs) {
						Task.Run(() => func.Invoke(notifyMsg));
					}
				}
			} catch (Exception ex) {

				logger.Warn(string.Format("行情推回报处理异常{0}", ex));
			}
		}



		/// <summary>
		/// If the certificate already names an identical subscription, nothing is sent and the same
		/// certificate is returned. A changed one is first unsubscribed and then added as new, and
		/// a request goes out only when the manager's Add succeeds.
		/// </summary>
		public ISubscribeCert Subscribe(Subscribe subscribe, GALMEZA.Service.Model.MsgType msgType) {

			// This runs before the duplicate check, so even an identical repeat subscribe is
			// passed to subscribeManager2.Add.
			subscribeManager2.Add(subscribe.NotifyType, subscribe.StockSymbols);

			if (subscribe.Certificate != null && subscribeManager.Find(subscribe.Certificate, out Subscribe oldSub)) {


				// SequenceEqual is order-sensitive, so symbols ["X","Y"] versus ["Y","X"] count as
				// a change and cause an unsubscribe followed by a resubscribe.
				if (oldSub.NotifyType == subscribe.NotifyType && oldSub.StockSymbols.SequenceEqual(subscribe.StockSymbols)) {
					return subscribe.Certificate;
				} else {
					Unsubscribe(oldSub.Certificate);
				}
			}

			if (subscribeManager.Add(subscribe, out IEnumerable<string> addedSymbols)) {
				SendSubscribeMessage(subscribe.NotifyType, addedSymbols.ToArray(), true);
			}
			return subscribe.Certificate;
		}

		/// <summary>
		/// A null certificate, or one the manager cannot remove, sends nothing. Otherwise the
		/// symbols the manager returns are dropped from the replay lists and sent in an unsubscribe
		/// request.
		/// </summary>
		public void Unsubscribe(ISubscribeCert cert) {

			if (cert == null) {
				return;
			}
			if (subscribeManager.Remove(cert, out Subscribe subscribe, out IEnumerable<string> symbols)) {

				subscribeManager2.Remove(subscribe.NotifyType, symbols.ToArray());
				Common.Logs.Logger.Singleton.Info("取消订阅:" + JsonConvert.SerializeObject(symbols) + ",类型" + subscribe.NotifyType.ToString());
				SendSubscribeMessage(subscribe.NotifyType, symbols.ToArray(), false);
			}
		}

		/// <summary>
		/// Calls from Subscribe, Unsubscribe and the reconnect thread are serialized under one
		/// lock. When no non-empty symbol remains the builder returns null and nothing is sent.
		/// Exceptions, including NotImplementedException for an unsupported type, are logged as
		/// warnings rather than rethrown.
		/// </summary>
		private void SendSubscribeMessage(NotifyMsgType type, string[] stockSymbols, bool isSubscribe) {
			lock (SendSubscribeMessageLock) {
				try {
					Google.Protobuf.IMessage request = null;
					if (isSubscribe) {
						request = CreateSubscribeRequest(type, stockSymbols);
					} else {
						request = CreateUnsubscribeRequest(type, stockSymbols);
					}
					if (request == null)
						return;

					// The envelope carries a fresh GUID id, the current time, the packed request
					// and the session id from HsLogin.
					GALMEZA.Service.Market.StockMarket.Model.PBSubRequest subCodeRequest = new PBSubRequest {
						RequestMsgType = isSubscribe ? RequestMsgType.PushsubscribeRequestMsgType : RequestMsgType.PushunsubscribeRequestMsgType,
						RequestId = Guid.NewGuid().ToString(),
						RequestTime = DateTime.Now.GetTime(),
						Payload = Any.Pack(request),
						Sid = HsLogin.Instance.SID
					};
					Common.Logs.Logger.Singleton.Info("订阅行情:" + JsonConvert.SerializeObject(stockSymbols) + ",类型" + type.ToString() + ",请求id:" + subCodeRequest.RequestId);
					BeginSend(subCodeRequest, null);

				} catch (Exception ex) {
					logger.Warn(string.Format("订阅行情异常{0}", ex));
				}

			}
		}

		/// <summary>
		/// Builds RelatedParam as JSON such as
		/// {"subscribeTickerCodes":[{"securityCode":"X","dataType":"10000"}]}. For input ["X",""]
		/// only "X" is kept, and it returns null when no symbol remains.
		/// </summary>
		private static GALMEZA.Service.Market.StockMarket.Model.PushsubscribeRequest CreateSubscribeRequest(NotifyMsgType type, params string[] stockSymbols) {
			GALMEZA.Service.Market.StockMarket.Model.PushsubscribeRequest request = new GALMEZA.Service.Market.StockMarket.Model.PushsubscribeRequest();

			List<SecurityTypeCode> stockCodeList = GetSecurityTypeCodes(stockSymbols);
			if (stockCodeList.Count > 0)
				request.RelatedParam = JsonConvert.SerializeObject(new { subscribeTickerCodes = stockCodeList }).ToString();
			else return null;
			switch (type) {
				case NotifyMsgType.TradeTickerMsgType:
					request.TopicId = "14";
					break;
				case NotifyMsgType.TradeTickerBatchMsgType:
					request.TopicId = "32";
					break;
				// PreIpo batch shares topic "32" with the plain batch type.
				case NotifyMsgType.TradeTickerPreIpoBatchMsgType:
					request.TopicId = "32";
					break;
				case NotifyMsgType.TradeTickerBfBatchMsgType:
					request.TopicId = "33";
					break;
				case NotifyMsgType.TradeTickerAfBatchMsgType:
					request.TopicId = "34";
					break;
				case NotifyMsgType.OrderBookerFullMsgType:
					request.TopicId = "17";
					break;
				case NotifyMsgType.StatisticsMsgType:
					request.TopicId = "11";
					break;
				case NotifyMsgType.BrokerQueueMsgType:
					request.TopicId = "16";
					break;
				// Unlisted types throw, and SendSubscribeMessage catches and logs the exception.
				default:
					throw new NotImplementedException(string.Format("不支持此类型的订阅:{0}", type));
			}
			return request;
		}
		/// <summary>
		/// Mirrors CreateSubscribeRequest with the same topic table, so a topic change in one must
		/// be made in the other, or unsubscribes will target a different topic.
		/// </summary>
		private static GALMEZA.Service.Market.StockMarket.Model.PushunsubscribeRequest CreateUnsubscribeRequest(NotifyMsgType type, params string[] stockSymbols) {
			GALMEZA.Service.Market.StockMarket.Model.PushunsubscribeRequest request = new GALMEZA.Service.Market.StockMarket.Model.PushunsubscribeRequest();

			List<SecurityTypeCode> stockCodeList = GetSecurityTypeCodes(stockSymbols);
			if (stockCodeList.Count > 0)
				request.RelatedParam = JsonConvert.SerializeObject(new { subscribeTickerCodes = stockCodeList });
			else return null;
			switch (type) {
				case NotifyMsgType.TradeTickerMsgType:
					request.TopicId = "14";
					break;
				case NotifyMsgType.TradeTickerBatchMsgType:
					request.TopicId = "32";
					break;
				case NotifyMsgType.TradeTickerPreIpoBatchMsgType:
					request.TopicId = "32";
					break;
				case NotifyMsgType.TradeTickerBfBatchMsgType:
					request.TopicId = "33";
					break;
				case NotifyMsgType.TradeTickerAfBatchMsgType:
					request.TopicId = "34";
					break;
				case NotifyMsgType.OrderBookerFullMsgType:
					request.TopicId = "17";
					break;
				case NotifyMsgType.StatisticsMsgType:
					request.TopicId = "11";
					break;
				case NotifyMsgType.BrokerQueueMsgType:
					request.TopicId = "16";
					break;
				default:
					throw new NotImplementedException(string.Format("不支持此类型的退订:{0}", type));
			}
			return request;
		}


		/// <summary>
		/// Guards SendSubscribeMessage only; the managers are not locked by it.
		/// </summary>
		private readonly object SendSubscribeMessageLock = new object();

		/// <summary>
		/// Skips null and empty symbols and tags every kept symbol with the fixed dataType "10000".
		/// </summary>
		private static List<SecurityTypeCode> GetSecurityTypeCodes(params string[] stockSymbols) {
			var stockCodeList = new List<SecurityTypeCode>();
			foreach (string code in stockSymbols) {
				if (!string.IsNullOrEmpty(code)) {
					SecurityTypeCode stc = new SecurityTypeCode();
					stc.securityCode = code;
					stc.dataType = "10000";
					stockCodeList.Add(stc);
				}
			}

			return stockCodeList;
		}
	}


	/// <summary>
	/// Newtonsoft serializes the lowercase property names as they are, so they form the JSON keys
	/// in RelatedParam.
	/// </summary>
	public class SecurityTypeCode {
		public string securityCode { get; set; }
		public string dataType { get; set; }
	}


}
