/*
 * Holds one futures contract record (identifiers, trading-hour texts, margins, contract size and a
 * day's price and volume figures) as a Protocol Buffers message of 29 numbered fields. It can be
 * cloned, compared, hashed, merged and read from or written to the binary wire format. Data comes
 * in through MergeFrom(CodedInputStream), which decodes each tag and stores the value through the
 * property setters, and goes out through WriteTo, whose byte count CalculateSize must predict
 * exactly. WriteTo, CalculateSize, GetHashCode and MergeFrom(FutureInfo) all follow one rule: a
 * field holding its default value (an empty string or zero) counts as absent and is skipped. Tags
 * the reader does not recognise are kept in _unknownFields and written out again after the known
 * fields.
 */
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace GALMEZA.FutureMarket.Protubuf {

  /// <summary>
  /// 期货价详情
  /// </summary>
  public sealed class FutureInfo : pb::IMessage<FutureInfo> {
	/// <summary>
	/// One parser is shared by all callers. Its factory lambda creates an empty FutureInfo for each
	/// message parsed, and MergeFrom(CodedInputStream) then fills that instance.
	/// </summary>
	private static readonly pb::MessageParser<FutureInfo> _parser = new pb::MessageParser<FutureInfo>(() => new FutureInfo());
	/// <summary>
	/// Holds wire fields whose tags MergeFrom(CodedInputStream) has no case for. It stays null
	/// until the first such field arrives, which is why WriteTo, CalculateSize and GetHashCode test
	/// it for null before using it.
	/// </summary>
	private pb::UnknownFieldSet _unknownFields;
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	public static pb::MessageParser<FutureInfo> Parser { get { return _parser; } }

	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	public static pbr::MessageDescriptor Descriptor {
	  // Finds this message's schema by its position in the reflection descriptor's message list.
	  // Index 4 must keep matching this message's place in that list; if the list is reordered,
	  // this returns another type's descriptor.
	  get { return global::GALMEZA.FutureMarket.Protubuf.MarketModelReflection.Descriptor.MessageTypes[4]; }
	}

	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	pbr::MessageDescriptor pb::IMessage.Descriptor {
	  // Explicit interface implementation, so code that holds only an IMessage reaches the same
	  // static descriptor.
	  get { return Descriptor; }
	}

	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	public FutureInfo() {
	}

	/// <summary>
	/// Copy constructor behind Clone. Fields are assigned directly rather than through the
	/// null-checking setters. This is sound because the source's string fields start as "" and can
	/// only be set through CheckNotNull, so none of them is ever null.
	/// </summary>
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	public FutureInfo(FutureInfo other) : this() {
	  symbol_ = other.symbol_;
	  name_ = other.name_;
	  alias_ = other.alias_;
	  marketCode_ = other.marketCode_;
	  instrumentCode_ = other.instrumentCode_;
	  instrStatus_ = other.instrStatus_;
	  tradingHoursPreMarketOpening_ = other.tradingHoursPreMarketOpening_;
	  tradingHoursMorning_ = other.tradingHoursMorning_;
	  tradingHoursAfternoon_ = other.tradingHoursAfternoon_;
	  tradingHoursAfterHours_ = other.tradingHoursAfterHours_;
	  tradingHoursLastTradingDay_ = other.tradingHoursLastTradingDay_;
	  symbolUnderlyingTicker_ = other.symbolUnderlyingTicker_;
	  underlyingISIN_ = other.underlyingISIN_;
	  expirationDate_ = other.expirationDate_;
	  exchange_ = other.exchange_;
	  commodityTickSize_ = other.commodityTickSize_;
	  initialMargin_ = other.initialMargin_;
	  maintenanceMargin_ = other.maintenanceMargin_;
	  sellInitialMargin_ = other.sellInitialMargin_;
	  sellMaintenanceMargin_ = other.sellMaintenanceMargin_;
	  tradeCurrency_ = other.tradeCurrency_;
	  contractSize_ = other.contractSize_;
	  openPrice_ = other.openPrice_;
	  volume_ = other.volume_;
	  turnOver_ = other.turnOver_;
	  preClosePrice_ = other.preClosePrice_;
	  highPrice_ = other.highPrice_;
	  lowPrice_ = other.lowPrice_;
	  totalShr_ = other.totalShr_;
	  _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
	}

	/// <summary>
	/// Returns a field-by-field copy made by the copy constructor. The copy Equals this instance
	/// until one of them is changed.
	/// </summary>
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	public FutureInfo Clone() {
	  return new FutureInfo(this);
	}

	/// <summary>Field number for the "symbol" field.</summary>
	public const int SymbolFieldNumber = 1;
	/// <summary>
	/// String fields start as "", their unset value, so getters never return null and the Length
	/// tests elsewhere need no null check.
	/// </summary>
	private string symbol_ = "";
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	public string Symbol {
	  get { return symbol_; }
	  set {
		// A null value throws here, so assign "" to clear the field.
		symbol_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
	  }
	}

	/// <summary>Field number for the "name" field.</summary>
	public const int NameFieldNumber = 2;
	private string name_ = "";
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	public string Name {
	  get { return name_; }
	  set {
		name_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
	  }
	}

	/// <summary>Field number for the "alias" field.</summary>
	public const int AliasFieldNumber = 3;
	private string alias_ = "";
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	public string Alias {
	  get { return alias_; }
	  set {
		alias_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
	  }
	}

	/// <summary>Field number for the "MarketCode" field.</summary>
	public const int MarketCodeFieldNumber = 4;
	private string marketCode_ = "";
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	public string MarketCode {
	  get { return marketCode_; }
	  set {
		marketCode_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
	  }
	}

	/// <summary>Field number for the "InstrumentCode" field.</summary>
	public const int InstrumentCodeFieldNumber = 5;
	private string instrumentCode_ = "";
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	public string InstrumentCode {
	  get { return instrumentCode_; }
	  set {
		instrumentCode_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
	  }
	}

	/// <summary>Field number for the "InstrStatus" field.</summary>
	public const int InstrStatusFieldNumber = 6;
	private string instrStatus_ = "";
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	public string InstrStatus {
	  get { return instrStatus_; }
	  set {
		instrStatus_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
	  }
	}

	/// <summary>Field number for the "TradingHours_PreMarketOpening" field.</summary>
	public const int TradingHoursPreMarketOpeningFieldNumber = 7;
	private string tradingHoursPreMarketOpening_ = "";
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	public string TradingHoursPreMarketOpening {
	  get { return tradingHoursPreMarketOpening_; }
	  set {
		tradingHoursPreMarketOpening_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
	  }
	}

	/// <summary>Field number for the "TradingHours_Morning" field.</summary>
	public const int TradingHoursMorningFieldNumber = 8;
	private string tradingHoursMorning_ = "";
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	public string TradingHoursMorning {
	  get { return tradingHoursMorning_; }
	  set {
		tradingHoursMorning_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
	  }
	}

	/// <summary>Field number for the "TradingHours_Afternoon" field.</summary>
	public const int TradingHoursAfternoonFieldNumber = 9;
	private string tradingHoursAfternoon_ = "";
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	public string TradingHoursAfternoon {
	  get { return tradingHoursAfternoon_; }
	  set {
		tradingHoursAfternoon_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
	  }
	}

	/// <summary>Field number for the "TradingHours_AfterHours" field.</summary>
	public const int TradingHoursAfterHoursFieldNumber = 10;
	private string tradingHoursAfterHours_ = "";
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	public string TradingHoursAfterHours {
	  get { return tradingHoursAfterHours_; }
	  set {
		tradingHoursAfterHours_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
	  }
	}

	/// <summary>Field number for the "TradingHours_LastTradingDay" field.</summary>
	public const int TradingHoursLastTradingDayFieldNumber = 11;
	private string tradingHoursLastTradingDay_ = "";
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	public string TradingHoursLastTradingDay {
	  get { return tradingHoursLastTradingDay_; }
	  set {
		tradingHoursLastTradingDay_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
	  }
	}

	/// <summary>Field number for the "SymbolUnderlyingTicker" field.</summary>
	public const int SymbolUnderlyingTickerFieldNumber = 12;
	private string symbolUnderlyingTicker_ = "";
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	public string SymbolUnderlyingTicker {
	  get { return symbolUnderlyingTicker_; }
	  set {
		symbolUnderlyingTicker_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
	  }
	}

	/// <summary>Field number for the "UnderlyingISIN" field.</summary>
	public const int UnderlyingISINFieldNumber = 13;
	private string underlyingISIN_ = "";
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	public string UnderlyingISIN {
	  get { return underlyingISIN_; }
	  set {
		underlyingISIN_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
	  }
	}

	/// <summary>Field number for the "ExpirationDate" field.</summary>
	public const int ExpirationDateFieldNumber = 14;
	private string expirationDate_ = "";
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	public string ExpirationDate {
	  get { return expirationDate_; }
	  set {
		expirationDate_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
	  }
	}

	/// <summary>Field number for the "Exchange" field.</summary>
	public const int ExchangeFieldNumber = 15;
	private string exchange_ = "";
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	public string Exchange {
	  get { return exchange_; }
	  set {
		exchange_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
	  }
	}

	/// <summary>Field number for the "CommodityTickSize" field.</summary>
	public const int CommodityTickSizeFieldNumber = 16;
	/// <summary>
	/// Numeric fields start at 0, their unset value. A stored 0 is never written and never merged,
	/// so a real zero cannot be told apart from a field that was never set.
	/// </summary>
	private double commodityTickSize_;
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	public double CommodityTickSize {
	  get { return commodityTickSize_; }
	  set {
		commodityTickSize_ = value;
	  }
	}

	/// <summary>Field number for the "InitialMargin" field.</summary>
	public const int InitialMarginFieldNumber = 17;
	private double initialMargin_;
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	public double InitialMargin {
	  get { return initialMargin_; }
	  set {
		initialMargin_ = value;
	  }
	}

	/// <summary>Field number for the "MaintenanceMargin" field.</summary>
	public const int MaintenanceMarginFieldNumber = 18;
	private double maintenanceMargin_;
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	public double MaintenanceMargin {
	  get { return maintenanceMargin_; }
	  set {
		maintenanceMargin_ = value;
	  }
	}

	/// <summary>
	///卖空保留金比例
	/// </summary>
	public const int SellInitialMarginFieldNumber = 19;
	private double sellInitialMargin_;
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	public double SellInitialMargin {
	  get { return sellInitialMargin_; }
	  set {
		sellInitialMargin_ = value;
	  }
	}

	/// <summary>
	///卖空维持金比例
	/// </summary>
	public const int SellMaintenanceMarginFieldNumber = 20;
	private double sellMaintenanceMargin_;
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	public double SellMaintenanceMargin {
	  get { return sellMaintenanceMargin_; }
	  set {
		sellMaintenanceMargin_ = value;
	  }
	}

	/// <summary>Field number for the "TradeCurrency" field.</summary>
	public const int TradeCurrencyFieldNumber = 21;
	private string tradeCurrency_ = "";
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	public string TradeCurrency {
	  get { return tradeCurrency_; }
	  set {
		tradeCurrency_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
	  }
	}

	/// <summary>Field number for the "ContractSize" field.</summary>
	public const int ContractSizeFieldNumber = 22;
	private double contractSize_;
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	public double ContractSize {
	  get { return contractSize_; }
	  set {
		contractSize_ = value;
	  }
	}

	/// <summary>Field number for the "OpenPrice" field.</summary>
	public const int OpenPriceFieldNumber = 23;
	/// <summary>
	/// OpenPrice, PreClosePrice, HighPrice and LowPrice are single-precision floats, while the
	/// margins, tick size and contract size are doubles. On the wire they take a fixed 4 or 8 bytes
	/// respectively.
	/// </summary>
	private float openPrice_;
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	public float OpenPrice {
	  get { return openPrice_; }
	  set {
		openPrice_ = value;
	  }
	}

	/// <summary>
	///成交量
	/// </summary>
	public const int VolumeFieldNumber = 24;
	/// <summary>
	/// Volume and TurnOver are 32-bit signed values encoded as varints. For example, 300 takes two
	/// bytes after the tag, any negative value takes ten, and nothing above int.MaxValue can be
	/// stored.
	/// </summary>
	private int volume_;
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	public int Volume {
	  get { return volume_; }
	  set {
		volume_ = value;
	  }
	}

	/// <summary>
	///成交额
	/// </summary>
	public const int TurnOverFieldNumber = 25;
	private int turnOver_;
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	public int TurnOver {
	  get { return turnOver_; }
	  set {
		turnOver_ = value;
	  }
	}

	/// <summary>
	///昨收盘(最新价)
	/// </summary>
	public const int PreClosePriceFieldNumber = 26;
	private float preClosePrice_;
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	public float PreClosePrice {
	  get { return preClosePrice_; }
	  set {
		preClosePrice_ = value;
	  }
	}

	/// <summary>
	///最高价
	/// </summary>
	public const int HighPriceFieldNumber = 27;
	private float highPrice_;
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	public float HighPrice {
	  get { return highPrice_; }
	  set {
		highPrice_ = value;
	  }
	}

	/// <summary>
	///最低价
	/// </summary>
	public const int LowPriceFieldNumber = 28;
	private float lowPrice_;
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	public float LowPrice {
	  get { return lowPrice_; }
	  set {
		lowPrice_ = value;
	  }
	}

	/// <summary>Field number for the "TotalShr" field.</summary>
	public const int TotalShrFieldNumber = 29;
	/// <summary>
	/// TotalShr is the last field this class knows. Its tag, 234, is the highest the reader
	/// switches on.
	/// </summary>
	private string totalShr_ = "";
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	public string TotalShr {
	  get { return totalShr_; }
	  set {
		totalShr_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
	  }
	}

	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	public override bool Equals(object other) {
	  // Delegates to the typed overload. An argument that is not a FutureInfo becomes null through
	  // the as-cast and so compares unequal.
	  return Equals(other as FutureInfo);
	}

	/// <summary>
	/// Compares the fields in declaration order and returns at the first difference. It then also
	/// requires equal unknown-field sets, so two messages with the same known fields but different
	/// unrecognised wire data are not equal.
	/// </summary>
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	public bool Equals(FutureInfo other) {
	  if (ReferenceEquals(other, null)) {
		return false;
	  }
	  // A message compared with itself returns at once, without checking any fields.
	  if (ReferenceEquals(other, this)) {
		return true;
	  }
	  // String != compares ordinally, so any difference in case or characters makes the messages
	  // unequal.
	  if (Symbol != other.Symbol) return false;
	  if (Name != other.Name) return false;
	  if (Alias != other.Alias) return false;
	  if (MarketCode != other.MarketCode) return false;
	  if (InstrumentCode != other.InstrumentCode) return false;
	  if (InstrStatus != other.InstrStatus) return false;
	  if (TradingHoursPreMarketOpening != other.TradingHoursPreMarketOpening) return false;
	  if (TradingHoursMorning != other.TradingHoursMorning) return false;
	  if (TradingHoursAfternoon != other.TradingHoursAfternoon) return false;
	  if (TradingHoursAfterHours != other.TradingHoursAfterHours) return false;
	  if (TradingHoursLastTradingDay != other.TradingHoursLastTradingDay) return false;
	  if (SymbolUnderlyingTicker != other.SymbolUnderlyingTicker) return false;
	  if (UnderlyingISIN != other.UnderlyingISIN) return false;
	  if (ExpirationDate != other.ExpirationDate) return false;
	  if (Exchange != other.Exchange) return false;
	  // Doubles are compared by bit pattern, not with ==. Two NaNs with the same bits count as
	  // equal, while 0.0 and -0.0 do not. This matches the bitwise hashing in GetHashCode.
	  if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(CommodityTickSize, other.CommodityTickSize)) return false;
	  if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(InitialMargin, other.InitialMargin)) return false;
	  if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(MaintenanceMargin, other.MaintenanceMargin)) return false;
	  if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(SellInitialMargin, other.SellInitialMargin)) return false;
	  if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(SellMaintenanceMargin, other.SellMaintenanceMargin)) return false;
	  if (TradeCurrency != other.TradeCurrency) return false;
	  if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(ContractSize, other.ContractSize)) return false;
	  // Floats use the single-precision bitwise comparer, with the same NaN and signed-zero
	  // behaviour as the doubles above.
	  if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(OpenPrice, other.OpenPrice)) return false;
	  if (Volume != other.Volume) return false;
	  if (TurnOver != other.TurnOver) return false;
	  if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(PreClosePrice, other.PreClosePrice)) return false;
	  if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(HighPrice, other.HighPrice)) return false;
	  if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(LowPrice, other.LowPrice)) return false;
	  if (TotalShr != other.TotalShr) return false;
	  // The static object.Equals returns true when both sets are null and false when only one is.
	  // Otherwise it defers to the unknown-field set's own Equals.
	  return Equals(_unknownFields, other._unknownFields);
	}

	/// <summary>
	/// Starts from 1 and XORs in the hash of each field that is not at its default, so default
	/// fields add nothing, just as they are left off the wire. Messages that Equals treats as equal
	/// get the same hash, because both methods use the same per-field comparers.
	/// </summary>
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	public override int GetHashCode() {
	  int hash = 1;
	  if (Symbol.Length != 0) hash ^= Symbol.GetHashCode();
	  if (Name.Length != 0) hash ^= Name.GetHashCode();
	  if (Alias.Length != 0) hash ^= Alias.GetHashCode();
	  if (MarketCode.Length != 0) hash ^= MarketCode.GetHashCode();
	  if (InstrumentCode.Length != 0) hash ^= InstrumentCode.GetHashCode();
	  if (InstrStatus.Length != 0) hash ^= InstrStatus.GetHashCode();
	  if (TradingHoursPreMarketOpening.Length != 0) hash ^= TradingHoursPreMarketOpening.GetHashCode();
	  if (TradingHoursMorning.Length != 0) hash ^= TradingHoursMorning.GetHashCode();
	  if (TradingHoursAfternoon.Length != 0) hash ^= TradingHoursAfternoon.GetHashCode();
	  if (TradingHoursAfterHours.Length != 0) hash ^= TradingHoursAfterHours.GetHashCode();
	  if (TradingHoursLastTradingDay.Length != 0) hash ^= TradingHoursLastTradingDay.GetHashCode();
	  if (SymbolUnderlyingTicker.Length != 0) hash ^= SymbolUnderlyingTicker.GetHashCode();
	  if (UnderlyingISIN.Length != 0) hash ^= UnderlyingISIN.GetHashCode();
	  if (ExpirationDate.Length != 0) hash ^= ExpirationDate.GetHashCode();
	  if (Exchange.Length != 0) hash ^= Exchange.GetHashCode();
	  // The default test uses ==, so -0.0 is skipped here too, even though Equals tells it apart
	  // from 0.0. That only gives the two values the same hash, which is allowed for unequal
	  // values.
	  if (CommodityTickSize != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(CommodityTickSize);
	  if (InitialMargin != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(InitialMargin);
	  if (MaintenanceMargin != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(MaintenanceMargin);
	  if (SellInitialMargin != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(SellInitialMargin);
	  if (SellMaintenanceMargin != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(SellMaintenanceMargin);
	  if (TradeCurrency.Length != 0) hash ^= TradeCurrency.GetHashCode();
	  if (ContractSize != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(ContractSize);
	  if (OpenPrice != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(OpenPrice);
	  if (Volume != 0) hash ^= Volume.GetHashCode();
	  if (TurnOver != 0) hash ^= TurnOver.GetHashCode();
	  if (PreClosePrice != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(PreClosePrice);
	  if (HighPrice != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(HighPrice);
	  if (LowPrice != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(LowPrice);
	  if (TotalShr.Length != 0) hash ^= TotalShr.GetHashCode();
	  // Unknown fields join the hash only when some were read, just as they take part in Equals.
	  if (_unknownFields != null) {
		hash ^= _unknownFields.GetHashCode();
	  }
	  return hash;
	}

	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	public override string ToString() {
	  // Returns a JSON rendering of the message from the library's diagnostic formatter, for logs
	  // and debugging.
	  return pb::JsonFormatter.ToDiagnosticString(this);
	}

	/// <summary>
	/// Writes the fields in ascending field-number order, each as a tag followed by its value, and
	/// skips any field at its default. A tag is the field number × 8 plus the wire type, written as
	/// a varint; for Symbol that is 1 × 8 + 2 (length-delimited) = 10. MergeFrom(CodedInputStream)
	/// must switch on exactly these tags and CalculateSize must count exactly these bytes, so all
	/// three must change together.
	/// </summary>
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	public void WriteTo(pb::CodedOutputStream output) {
	  if (Symbol.Length != 0) {
		// Field numbers 1 to 15 give tags below 128, which fit in one varint byte. This is why the
		// string fields up to Exchange each write a single tag byte.
		output.WriteRawTag(10);
		output.WriteString(Symbol);
	  }
	  if (Name.Length != 0) {
		output.WriteRawTag(18);
		output.WriteString(Name);
	  }
	  if (Alias.Length != 0) {
		output.WriteRawTag(26);
		output.WriteString(Alias);
	  }
	  if (MarketCode.Length != 0) {
		output.WriteRawTag(34);
		output.WriteString(MarketCode);
	  }
	  if (InstrumentCode.Length != 0) {
		output.WriteRawTag(42);
		output.WriteString(InstrumentCode);
	  }
	  if (InstrStatus.Length != 0) {
		output.WriteRawTag(50);
		output.WriteString(InstrStatus);
	  }
	  if (TradingHoursPreMarketOpening.Length != 0) {
		output.WriteRawTag(58);
		output.WriteString(TradingHoursPreMarketOpening);
	  }
	  if (TradingHoursMorning.Length != 0) {
		output.WriteRawTag(66);
		output.WriteString(TradingHoursMorning);
	  }
	  if (TradingHoursAfternoon.Length != 0) {
		output.WriteRawTag(74);
		output.WriteString(TradingHoursAfternoon);
	  }
	  if (TradingHoursAfterHours.Length != 0) {
		output.WriteRawTag(82);
		output.WriteString(TradingHoursAfterHours);
	  }
	  if (TradingHoursLastTradingDay.Length != 0) {
		output.WriteRawTag(90);
		output.WriteString(TradingHoursLastTradingDay);
	  }
	  if (SymbolUnderlyingTicker.Length != 0) {
		output.WriteRawTag(98);
		output.WriteString(SymbolUnderlyingTicker);
	  }
	  if (UnderlyingISIN.Length != 0) {
		output.WriteRawTag(106);
		output.WriteString(UnderlyingISIN);
	  }
	  if (ExpirationDate.Length != 0) {
		output.WriteRawTag(114);
		output.WriteString(ExpirationDate);
	  }
	  if (Exchange.Length != 0) {
		output.WriteRawTag(122);
		output.WriteString(Exchange);
	  }
	  if (CommodityTickSize != 0D) {
		// From field 16 on, the tag exceeds 127 and takes two varint bytes. Here 16 × 8 + 1 (fixed
		// 64-bit) = 129 is sent as 129, 1: the low seven bits (1) with the continuation bit added
		// (128 + 1 = 129), then the remaining bits (129 >> 7 = 1).
		output.WriteRawTag(129, 1);
		output.WriteDouble(CommodityTickSize);
	  }
	  if (InitialMargin != 0D) {
		output.WriteRawTag(137, 1);
		output.WriteDouble(InitialMargin);
	  }
	  if (MaintenanceMargin != 0D) {
		output.WriteRawTag(145, 1);
		output.WriteDouble(MaintenanceMargin);
	  }
	  if (SellInitialMargin != 0D) {
		output.WriteRawTag(153, 1);
		output.WriteDouble(SellInitialMargin);
	  }
	  if (SellMaintenanceMargin != 0D) {
		output.WriteRawTag(161, 1);
		output.WriteDouble(SellMaintenanceMargin);
	  }
	  if (TradeCurrency.Length != 0) {
		// Field 21 is length-delimited: 21 × 8 + 2 = 170. Its low seven bits are 42, and with the
		// continuation bit the first byte is 170, followed by 1.
		output.WriteRawTag(170, 1);
		output.WriteString(TradeCurrency);
	  }
	  if (ContractSize != 0D) {
		output.WriteRawTag(177, 1);
		output.WriteDouble(ContractSize);
	  }
	  if (OpenPrice != 0F) {
		// Floats use wire type 5 (fixed 32-bit): 23 × 8 + 5 = 189.
		output.WriteRawTag(189, 1);
		output.WriteFloat(OpenPrice);
	  }
	  if (Volume != 0) {
		// Integers use wire type 0 (varint): 24 × 8 + 0 = 192.
		output.WriteRawTag(192, 1);
		output.WriteInt32(Volume);
	  }
	  if (TurnOver != 0) {
		output.WriteRawTag(200, 1);
		output.WriteInt32(TurnOver);
	  }
	  if (PreClosePrice != 0F) {
		output.WriteRawTag(213, 1);
		output.WriteFloat(PreClosePrice);
	  }
	  if (HighPrice != 0F) {
		output.WriteRawTag(221, 1);
		output.WriteFloat(HighPrice);
	  }
	  if (LowPrice != 0F) {
		output.WriteRawTag(229, 1);
		output.WriteFloat(LowPrice);
	  }
	  if (TotalShr.Length != 0) {
		output.WriteRawTag(234, 1);
		output.WriteString(TotalShr);
	  }
	  // Unknown fields are written last, after all known ones, so data read earlier is written out
	  // again even though this class has no property for it.
	  if (_unknownFields != null) {
		_unknownFields.WriteTo(output);
	  }
	}

	/// <summary>
	/// Returns the exact number of bytes WriteTo will produce, skipping the same default values.
	/// Each term is the tag length plus the value length. For example, a three-character ASCII
	/// Symbol costs 1 tag byte + 1 length byte + 3 text bytes = 5.
	/// </summary>
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	public int CalculateSize() {
	  // Starts at 0, so a message with every field at its default and no unknown fields measures 0
	  // bytes, and WriteTo writes nothing for it.
	  int size = 0;
	  if (Symbol.Length != 0) {
		size += 1 + pb::CodedOutputStream.ComputeStringSize(Symbol);
	  }
	  if (Name.Length != 0) {
		size += 1 + pb::CodedOutputStream.ComputeStringSize(Name);
	  }
	  if (Alias.Length != 0) {
		size += 1 + pb::CodedOutputStream.ComputeStringSize(Alias);
	  }
	  if (MarketCode.Length != 0) {
		size += 1 + pb::CodedOutputStream.ComputeStringSize(MarketCode);
	  }
	  if (InstrumentCode.Length != 0) {
		size += 1 + pb::CodedOutputStream.ComputeStringSize(InstrumentCode);
	  }
	  if (InstrStatus.Length != 0) {
		size += 1 + pb::CodedOutputStream.ComputeStringSize(InstrStatus);
	  }
	  if (TradingHoursPreMarketOpening.Length != 0) {
		size += 1 + pb::CodedOutputStream.ComputeStringSize(TradingHoursPreMarketOpening);
	  }
	  if (TradingHoursMorning.Length != 0) {
		size += 1 + pb::CodedOutputStream.ComputeStringSize(TradingHoursMorning);
	  }
	  if (TradingHoursAfternoon.Length != 0) {
		size += 1 + pb::CodedOutputStream.ComputeStringSize(TradingHoursAfternoon);
	  }
	  if (TradingHoursAfterHours.Length != 0) {
		size += 1 + pb::CodedOutputStream.ComputeStringSize(TradingHoursAfterHours);
	  }
	  if (TradingHoursLastTradingDay.Length != 0) {
		size += 1 + pb::CodedOutputStream.ComputeStringSize(TradingHoursLastTradingDay);
	  }
	  if (SymbolUnderlyingTicker.Length != 0) {
		size += 1 + pb::CodedOutputStream.ComputeStringSize(SymbolUnderlyingTicker);
	  }
	  if (UnderlyingISIN.Length != 0) {
		size += 1 + pb::CodedOutputStream.ComputeStringSize(UnderlyingISIN);
	  }
	  if (ExpirationDate.Length != 0) {
		size += 1 + pb::CodedOutputStream.ComputeStringSize(ExpirationDate);
	  }
	  if (Exchange.Length != 0) {
		size += 1 + pb::CodedOutputStream.ComputeStringSize(Exchange);
	  }
	  if (CommodityTickSize != 0D) {
		// Two tag bytes (field numbers 16 and up) plus a fixed 8-byte double, whatever the value.
		size += 2 + 8;
	  }
	  if (InitialMargin != 0D) {
		size += 2 + 8;
	  }
	  if (MaintenanceMargin != 0D) {
		size += 2 + 8;
	  }
	  if (SellInitialMargin != 0D) {
		size += 2 + 8;
	  }
	  if (SellMaintenanceMargin != 0D) {
		size += 2 + 8;
	  }
	  if (TradeCurrency.Length != 0) {
		// Two tag bytes for tag 170, plus the length prefix and the UTF-8 bytes of the text.
		size += 2 + pb::CodedOutputStream.ComputeStringSize(TradeCurrency);
	  }
	  if (ContractSize != 0D) {
		size += 2 + 8;
	  }
	  if (OpenPrice != 0F) {
		// Two tag bytes plus a fixed 4-byte float.
		size += 2 + 4;
	  }
	  if (Volume != 0) {
		// The varint length depends on the value: 1 byte for 0 to 127, 2 bytes for 128 to 16383,
		// and 10 bytes for any negative int32, because negatives are sign-extended to 64 bits. For
		// example, Volume = 1000 costs 2 + 2 = 4 bytes.
		size += 2 + pb::CodedOutputStream.ComputeInt32Size(Volume);
	  }
	  if (TurnOver != 0) {
		size += 2 + pb::CodedOutputStream.ComputeInt32Size(TurnOver);
	  }
	  if (PreClosePrice != 0F) {
		size += 2 + 4;
	  }
	  if (HighPrice != 0F) {
		size += 2 + 4;
	  }
	  if (LowPrice != 0F) {
		size += 2 + 4;
	  }
	  if (TotalShr.Length != 0) {
		size += 2 + pb::CodedOutputStream.ComputeStringSize(TotalShr);
	  }
	  // Adds the bytes WriteTo will emit for the unknown fields it keeps.
	  if (_unknownFields != null) {
		size += _unknownFields.CalculateSize();
	  }
	  return size;
	}

	/// <summary>
	/// Copies into this instance each field of other that is not at its default and leaves the rest
	/// unchanged. For example, if this.Volume is 5 and other.Volume is 0, Volume stays 5; if
	/// other.Volume is 7, it becomes 7. Merging therefore cannot reset a field to "" or 0. A null
	/// other is ignored.
	/// </summary>
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	public void MergeFrom(FutureInfo other) {
	  if (other == null) {
		return;
	  }
	  // The assignment goes through the property setter. other.Symbol is never null, so the
	  // setter's null check always passes.
	  if (other.Symbol.Length != 0) {
		Symbol = other.Symbol;
	  }
	  if (other.Name.Length != 0) {
		Name = other.Name;
	  }
	  if (other.Alias.Length != 0) {
		Alias = other.Alias;
	  }
	  if (other.MarketCode.Length != 0) {
		MarketCode = other.MarketCode;
	  }
	  if (other.InstrumentCode.Length != 0) {
		InstrumentCode = other.InstrumentCode;
	  }
	  if (other.InstrStatus.Length != 0) {
		InstrStatus = other.InstrStatus;
	  }
	  if (other.TradingHoursPreMarketOpening.Length != 0) {
		TradingHoursPreMarketOpening = other.TradingHoursPreMarketOpening;
	  }
	  if (other.TradingHoursMorning.Length != 0) {
		TradingHoursMorning = other.TradingHoursMorning;
	  }
	  if (other.TradingHoursAfternoon.Length != 0) {
		TradingHoursAfternoon = other.TradingHoursAfternoon;
	  }
	  if (other.TradingHoursAfterHours.Length != 0) {
		TradingHoursAfterHours = other.TradingHoursAfterHours;
	  }
	  if (other.TradingHoursLastTradingDay.Length != 0) {
		TradingHoursLastTradingDay = other.TradingHoursLastTradingDay;
	  }
	  if (other.SymbolUnderlyingTicker.Length != 0) {
		SymbolUnderlyingTicker = other.SymbolUnderlyingTicker;
	  }
	  if (other.UnderlyingISIN.Length != 0) {
		UnderlyingISIN = other.UnderlyingISIN;
	  }
	  if (other.ExpirationDate.Length != 0) {
		ExpirationDate = other.ExpirationDate;
	  }
	  if (other.Exchange.Length != 0) {
		Exchange = other.Exchange;
	  }
	  // A numeric field is copied only when it differs from 0, so other's 0 never overwrites a
	  // non-zero value here.
	  if (other.CommodityTickSize != 0D) {
		CommodityTickSize = other.CommodityTickSize;
	  }
	  if (other.InitialMargin != 0D) {
		InitialMargin = other.InitialMargin;
	  }
	  if (other.MaintenanceMargin != 0D) {
		MaintenanceMargin = other.MaintenanceMargin;
	  }
	  if (other.SellInitialMargin != 0D) {
		SellInitialMargin = other.SellInitialMargin;
	  }
	  if (other.SellMaintenanceMargin != 0D) {
		SellMaintenanceMargin = other.SellMaintenanceMargin;
	  }
	  if (other.TradeCurrency.Length != 0) {
		TradeCurrency = other.TradeCurrency;
	  }
	  if (other.ContractSize != 0D) {
		ContractSize = other.ContractSize;
	  }
	  if (other.OpenPrice != 0F) {
		OpenPrice = other.OpenPrice;
	  }
	  if (other.Volume != 0) {
		Volume = other.Volume;
	  }
	  if (other.TurnOver != 0) {
		TurnOver = other.TurnOver;
	  }
	  if (other.PreClosePrice != 0F) {
		PreClosePrice = other.PreClosePrice;
	  }
	  if (other.HighPrice != 0F) {
		HighPrice = other.HighPrice;
	  }
	  if (other.LowPrice != 0F) {
		LowPrice = other.LowPrice;
	  }
	  if (other.TotalShr.Length != 0) {
		TotalShr = other.TotalShr;
	  }
	  // Combines both messages' unknown-field sets, so unrecognised data from other is also
	  // carried along.
	  _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
	}

	/// <summary>
	/// Reads tag and value pairs until ReadTag returns 0, which marks the end of the input. Each
	/// known tag is decoded by its wire type and stored through the setter. If a field appears
	/// twice, the later value replaces the earlier one. Fields missing from the input keep their
	/// current values, so calling this on a filled instance merges rather than replaces.
	/// </summary>
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	public void MergeFrom(pb::CodedInputStream input) {
	  uint tag;
	  while ((tag = input.ReadTag()) != 0) {
		switch(tag) {
		  default:
			// Any tag with no case below is passed to UnknownFieldSet.MergeFieldFrom and kept in
			// _unknownFields for WriteTo to emit. That covers an unknown field number, and also a
			// known number arriving with another wire type, since its tag then differs.
			_unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
			break;
		  case 10: {
			// The case values are the same whole tags that WriteTo emits: 10 is field 1,
			// length-delimited.
			Symbol = input.ReadString();
			break;
		  }
		  case 18: {
			Name = input.ReadString();
			break;
		  }
		  case 26: {
			Alias = input.ReadString();
			break;
		  }
		  case 34: {
			MarketCode = input.ReadString();
			break;
		  }
		  case 42: {
			InstrumentCode = input.ReadString();
			break;
		  }
		  case 50: {
			InstrStatus = input.ReadString();
			break;
		  }
		  case 58: {
			TradingHoursPreMarketOpening = input.ReadString();
			break;
		  }
		  case 66: {
			TradingHoursMorning = input.ReadString();
			break;
		  }
		  case 74: {
			TradingHoursAfternoon = input.ReadString();
			break;
		  }
		  case 82: {
			TradingHoursAfterHours = input.ReadString();
			break;
		  }
		  case 90: {
			TradingHoursLastTradingDay = input.ReadString();
			break;
		  }
		  case 98: {
			SymbolUnderlyingTicker = input.ReadString();
			break;
		  }
		  case 106: {
			UnderlyingISIN = input.ReadString();
			break;
		  }
		  case 114: {
			ExpirationDate = input.ReadString();
			break;
		  }
		  case 122: {
			Exchange = input.ReadString();
			break;
		  }
		  case 129: {
			// 129 is the decoded tag value, not the first byte on the wire. ReadTag combines the
			// bytes 129, 1 as (129 & 127) + 1 × 128 = 129.
			CommodityTickSize = input.ReadDouble();
			break;
		  }
		  case 137: {
			InitialMargin = input.ReadDouble();
			break;
		  }
		  case 145: {
			MaintenanceMargin = input.ReadDouble();
			break;
		  }
		  case 153: {
			SellInitialMargin = input.ReadDouble();
			break;
		  }
		  case 161: {
			SellMaintenanceMargin = input.ReadDouble();
			break;
		  }
		  case 170: {
			TradeCurrency = input.ReadString();
			break;
		  }
		  case 177: {
			ContractSize = input.ReadDouble();
			break;
		  }
		  case 189: {
			// Tag 189 is field 23 with wire type 5, so ReadFloat consumes exactly 4 bytes.
			OpenPrice = input.ReadFloat();
			break;
		  }
		  case 192: {
			// ReadInt32 reads a varint and keeps its low 32 bits, so values written by WriteInt32,
			// including 10-byte negatives, read back unchanged.
			Volume = input.ReadInt32();
			break;
		  }
		  case 200: {
			TurnOver = input.ReadInt32();
			break;
		  }
		  case 213: {
			PreClosePrice = input.ReadFloat();
			break;
		  }
		  case 221: {
			HighPrice = input.ReadFloat();
			break;
		  }
		  case 229: {
			LowPrice = input.ReadFloat();
			break;
		  }
		  case 234: {
			// Tag 234 is field 29, length-delimited. The setter stores the decoded string as
			// TotalShr.
			TotalShr = input.ReadString();
			break;
		  }
		}
	  }
	}

  }
}
