/*
 * Connection state of a market service plus reconnect and state-change events.
 */
using System;
using System.Data;

namespace GALMEZA.Service.Market {
	public interface IMarketService {
		ConnectionState State { get; }

		event EventHandler Reconnect;
		event EventHandler<ConnectionState> StateChange;
	}
}
