/*
 * Disposable subscription certificate, identified by its string Identify property.
 */
using System;

namespace GALMEZA.Service.Market {
	public interface ISubscribeCert : IDisposable {
		string Identify { get; }

	}
}
