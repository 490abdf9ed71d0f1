/*
 * Protobuf-generated enums for futures messages: SideType marks an order side and TradeSession a
 * trading session. OriginalName keeps each member's proto name, and the zero members Not and
 * Unknown are what an unset field reads as.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace GALMEZA.FutureMarket.Protubuf {

#region Enums
/// <summary>
/// 1 BUY
/// </summary>
public enum SideType {
 [pbr::OriginalName("not")]  Not = 0,
 [pbr::OriginalName("buy")]  Buy = 1,
 [pbr::OriginalName("sell")]  Sell = 2,
}
/// <summary>
/// 交易时段
/// </summary>
public enum TradeSession {
 [pbr::OriginalName("unknown")]  Unknown = 0,
 [pbr::OriginalName("early")]  Early = 1,
 [pbr::OriginalName("midday")]  Midday = 2,
 [pbr::OriginalName("late")]  Late = 3,
}
#endregion

}

#endregion Designer generated code
