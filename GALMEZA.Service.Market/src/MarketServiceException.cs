/*
 * Exception type for market service errors, with optional inner exception wrapping.
 */
using System;

namespace GALMEZA.Service.Market {
	public class MarketServiceException : Exception {
		public MarketServiceException(string message) : base(message) { }
		public MarketServiceException(string message, Exception innerException) : base(message, innerException) { }

	}
}
