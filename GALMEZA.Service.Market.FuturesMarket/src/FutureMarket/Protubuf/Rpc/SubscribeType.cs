/*
 * Protobuf-generated enum choosing a subscription kind: trades, level-2 depth or K-lines; SubTos
 * is zero, so an unset field reads as a Tos subscription.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace GALMEZA.FutureMarket.Protubuf.Rpc {

#region Enums
/// <summary>
/// 订阅方式
/// </summary>
public enum SubscribeType {
 [pbr::OriginalName("SubTos")]  SubTos = 0,
 [pbr::OriginalName("SubLv2")]  SubLv2 = 1,
 [pbr::OriginalName("SubKline")]  SubKline = 2,
}
#endregion

}

#endregion Designer generated code
