/*
 * Holds one market-quote snapshot as a Protocol Buffers message of forty-six fields, all text
 * except the int LotSize, so prices, volumes, ratios and dates keep the sender's formatting and
 * are never parsed here. Parser builds an empty instance and feeds bytes to
 * MergeFrom(CodedInputStream), which maps each wire tag to a property setter and keeps
 * unrecognised tags in _unknownFields. On output, CalculateSize and WriteTo visit the fields in
 * the same order and skip the same defaults, so the reported size matches the bytes written.
 * Clone, MergeFrom(HqBasicDataVo), Equals and GetHashCode follow the same rule that an empty
 * string or zero means unset.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace GALMEZA.Service.Market.StockMarket.Model {

  /// <summary>
  ///实时行情信息定义
  /// </summary>
  public sealed class HqBasicDataVo : pb::IMessage<HqBasicDataVo>
  {
    /// <summary>
    /// Shared parser whose factory returns a fresh empty instance, so every parse starts from
    /// all-empty strings and a zero LotSize. Fields missing from the input therefore read back as
    /// defaults rather than as leftovers from an earlier message.
    /// </summary>
    private static readonly pb::MessageParser<HqBasicDataVo> _parser = new pb::MessageParser<HqBasicDataVo>(() => new HqBasicDataVo());
    /// <summary>
    /// Stays null until the input carries a tag this class has no case for. It then collects those
    /// raw fields so WriteTo and CalculateSize can pass them on unchanged, and Equals and
    /// GetHashCode treat them as part of the value.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    /// <summary>
    /// Entry point for decoding. The parser's ParseFrom methods create an instance through the
    /// factory above and then drive MergeFrom(CodedInputStream) over the bytes.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<HqBasicDataVo> Parser { get { return _parser; } }

    /// <summary>
    /// Looks this message up by its position in the message list of
    /// RenvavanMarketDefineReflection's file descriptor. The index has to stay in step with the
    /// order of messages in that descriptor, or reflection-based code would be handed a different
    /// message's description.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::GALMEZA.Service.Market.StockMarket.Model.RenvavanMarketDefineReflection.Descriptor.MessageTypes[32]; }
    }

    /// <summary>
    /// Lets code that holds the object only as pb::IMessage reach the same static descriptor, so
    /// reflection needs no knowledge of the concrete type.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    /// <summary>
    /// Leaves every field at its initialiser: each string is "" and LotSize is 0. That is exactly
    /// the state every serialisation method treats as not set.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public HqBasicDataVo() {
    }

    /// <summary>
    /// Field-by-field copy used by Clone. Strings are immutable, so sharing the references with
    /// other is enough to keep later changes to either instance independent.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public HqBasicDataVo(HqBasicDataVo other) : this() {
      // Assigns backing fields directly and bypasses the property setters. No null check is
      // needed, because other's fields already passed those setters or still hold their non-null
      // initialisers.
      securityCode_ = other.securityCode_;
      name_ = other.name_;
      type_ = other.type_;
      tradingDay_ = other.tradingDay_;
      openPrice_ = other.openPrice_;
      preClosePrice_ = other.preClosePrice_;
      highPrice_ = other.highPrice_;
      lowPrice_ = other.lowPrice_;
      lastPrice_ = other.lastPrice_;
      lotSize_ = other.lotSize_;
      high52_ = other.high52_;
      low52_ = other.low52_;
      highest_ = other.highest_;
      lowest_ = other.lowest_;
      turnOver_ = other.turnOver_;
      volume_ = other.volume_;
      totShr_ = other.totShr_;
      perProfit_ = other.perProfit_;
      tradeStatus_ = other.tradeStatus_;
      securityStatus_ = other.securityStatus_;
      issueShr_ = other.issueShr_;
      pernetAssets_ = other.pernetAssets_;
      marketType_ = other.marketType_;
      relativeRatio_ = other.relativeRatio_;
      entrustRatio_ = other.entrustRatio_;
      buyCount_ = other.buyCount_;
      sellCount_ = other.sellCount_;
      avgCount_ = other.avgCount_;
      upCount_ = other.upCount_;
      downCount_ = other.downCount_;
      strikePrice_ = other.strikePrice_;
      dueDate_ = other.dueDate_;
      exchangeRate_ = other.exchangeRate_;
      recoveryPrice_ = other.recoveryPrice_;
      streetGoodRatio_ = other.streetGoodRatio_;
      delta_ = other.delta_;
      lTradeDate_ = other.lTradeDate_;
      warrantType_ = other.warrantType_;
      impliedVolatili_ = other.impliedVolatili_;
      spreadLevel_ = other.spreadLevel_;
      stockPrice_ = other.stockPrice_;
      industryCode_ = other.industryCode_;
      casFlag_ = other.casFlag_;
      huFlag_ = other.huFlag_;
      emptyFlag_ = other.emptyFlag_;
      shenFlag_ = other.shenFlag_;
      // The unknown-field set is the only member that is not an immutable string or an int. It
      // therefore goes through UnknownFieldSet.Clone instead of being shared by reference.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    /// <summary>
    /// Returns an independent copy via the copy constructor, so later setter calls or merges on the
    /// clone leave this instance untouched.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public HqBasicDataVo Clone() {
      return new HqBasicDataVo(this);
    }

    /// <summary>Field number for the "securityCode" field.</summary>
    public const int SecurityCodeFieldNumber = 1;
    /// <summary>
    /// Backing field starts as "" rather than null, and the not-null rule in the setter keeps it
    /// that way. This lets Equals, GetHashCode, WriteTo and CalculateSize read .Length on it
    /// without a null check.
    /// </summary>
    private string securityCode_ = "";
    /// <summary>
    //证券代码
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string SecurityCode {
      get { return securityCode_; }
      set {
        // Passing null throws ArgumentNullException instead of storing it. To clear the field,
        // assign "", which also drops it from the wire output.
        securityCode_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "name" field.</summary>
    public const int NameFieldNumber = 2;
    private string name_ = "";
    /// <summary>
    //证券名称
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Name {
      get { return name_; }
      set {
        name_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "type" field.</summary>
    public const int TypeFieldNumber = 3;
    /// <summary>
    /// Like every string field, Type can be set to "", which makes it count as unset. WriteTo skips
    /// it, Equals still compares it, and a MergeFrom from an instance holding "" leaves the
    /// target's value alone.
    /// </summary>
    private string type_ = "";
    /// <summary>
    //证券类型（根据需求整理的证券类型，方便前端分类展示）
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Type {
      get { return type_; }
      set {
        type_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "tradingDay" field.</summary>
    public const int TradingDayFieldNumber = 4;
    /// <summary>
    /// Stored as plain text, and the setter checks only for null. Nothing here enforces the date
    /// format described above, so any string is accepted and written out as is.
    /// </summary>
    private string tradingDay_ = "";
    /// <summary>
    //交易日 格式为 YYYYMMDD
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string TradingDay {
      get { return tradingDay_; }
      set {
        tradingDay_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "openPrice" field.</summary>
    public const int OpenPriceFieldNumber = 5;
    /// <summary>
    /// Prices are kept as strings, so "12.5" and "12.50" are different values to Equals and
    /// MergeFrom even though they read as the same number. Any arithmetic needs the caller to parse
    /// them first.
    /// </summary>
    private string openPrice_ = "";
    /// <summary>
    //开盘价
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string OpenPrice {
      get { return openPrice_; }
      set {
        openPrice_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "preClosePrice" field.</summary>
    public const int PreClosePriceFieldNumber = 6;
    private string preClosePrice_ = "";
    /// <summary>
    //昨收价
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string PreClosePrice {
      get { return preClosePrice_; }
      set {
        preClosePrice_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "highPrice" field.</summary>
    public const int HighPriceFieldNumber = 7;
    private string highPrice_ = "";
    /// <summary>
    //最高价
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string HighPrice {
      get { return highPrice_; }
      set {
        highPrice_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "lowPrice" field.</summary>
    public const int LowPriceFieldNumber = 8;
    private string lowPrice_ = "";
    /// <summary>
    //最低价
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string LowPrice {
      get { return lowPrice_; }
      set {
        lowPrice_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "lastPrice" field.</summary>
    public const int LastPriceFieldNumber = 9;
    private string lastPrice_ = "";
    /// <summary>
    //最新价
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string LastPrice {
      get { return lastPrice_; }
      set {
        lastPrice_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "lotSize" field.</summary>
    public const int LotSizeFieldNumber = 10;
    /// <summary>
    /// The only non-string field. It defaults to 0 and is encoded as a varint with wire type 0,
    /// which gives tag 10 * 8 + 0 = 80 instead of the length-delimited form the string fields use.
    /// </summary>
    private int lotSize_;
    /// <summary>
    //每手数量（每份权证数量）
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int LotSize {
      get { return lotSize_; }
      set {
        // Any int is accepted, including negatives and zero. Zero cannot be told apart from not
        // set, so a LotSize of 0 is never written and never overwrites another value in MergeFrom.
        lotSize_ = value;
      }
    }

    /// <summary>Field number for the "high52" field.</summary>
    public const int High52FieldNumber = 11;
    /// <summary>
    /// From here the string fields follow the same pattern as the first nine. Their tags are field
    /// number * 8 + 2; field 11, for example, gives 90, which is the case label
    /// MergeFrom(CodedInputStream) looks for.
    /// </summary>
    private string high52_ = "";
    /// <summary>
    //52周最高价
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string High52 {
      get { return high52_; }
      set {
        high52_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "low52" field.</summary>
    public const int Low52FieldNumber = 12;
    private string low52_ = "";
    /// <summary>
    //52周最低价
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Low52 {
      get { return low52_; }
      set {
        low52_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "highest" field.</summary>
    public const int HighestFieldNumber = 13;
    private string highest_ = "";
    /// <summary>
    //历史最高价
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Highest {
      get { return highest_; }
      set {
        highest_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "lowest" field.</summary>
    public const int LowestFieldNumber = 14;
    private string lowest_ = "";
    /// <summary>
    //历史最低价
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Lowest {
      get { return lowest_; }
      set {
        lowest_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "turnOver" field.</summary>
    public const int TurnOverFieldNumber = 15;
    /// <summary>
    /// Field 15 is the last one whose tag fits in a single byte: 15 * 8 + 2 = 122, which is below
    /// 128. WriteTo therefore emits one tag byte and CalculateSize counts 1 for it.
    /// </summary>
    private string turnOver_ = "";
    /// <summary>
    //成交额
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string TurnOver {
      get { return turnOver_; }
      set {
        turnOver_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "volume" field.</summary>
    public const int VolumeFieldNumber = 16;
    /// <summary>
    /// Field 16 is the first with a two-byte tag, because 16 * 8 + 2 = 130 needs a second varint
    /// byte. It is written as 130, 1: the low seven bits (2) with the continuation bit set give
    /// 130, then 130 &gt;&gt; 7 = 1. CalculateSize counts 2 bytes for the tag from this field on.
    /// </summary>
    private string volume_ = "";
    /// <summary>
    //成交量
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Volume {
      get { return volume_; }
      set {
        volume_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "totShr" field.</summary>
    public const int TotShrFieldNumber = 17;
    private string totShr_ = "";
    /// <summary>
    //总股本
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string TotShr {
      get { return totShr_; }
      set {
        totShr_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "perProfit" field.</summary>
    public const int PerProfitFieldNumber = 18;
    private string perProfit_ = "";
    /// <summary>
    //每股盈利
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string PerProfit {
      get { return perProfit_; }
      set {
        perProfit_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "tradeStatus" field.</summary>
    public const int TradeStatusFieldNumber = 19;
    /// <summary>
    /// Status codes are stored as opaque text. Neither the setter nor any method here checks them
    /// against a known set of values.
    /// </summary>
    private string tradeStatus_ = "";
    /// <summary>
    //交易状态（具体值的含义详见API文档）
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string TradeStatus {
      get { return tradeStatus_; }
      set {
        tradeStatus_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "securityStatus" field.</summary>
    public const int SecurityStatusFieldNumber = 20;
    private string securityStatus_ = "";
    /// <summary>
    //证券状态（具体值的含义详细见API文档）
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string SecurityStatus {
      get { return securityStatus_; }
      set {
        securityStatus_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "issueShr" field.</summary>
    public const int IssueShrFieldNumber = 21;
    private string issueShr_ = "";
    /// <summary>
    //发行股数
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string IssueShr {
      get { return issueShr_; }
      set {
        issueShr_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "pernetAssets" field.</summary>
    public const int PernetAssetsFieldNumber = 22;
    private string pernetAssets_ = "";
    /// <summary>
    //每股净资产
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string PernetAssets {
      get { return pernetAssets_; }
      set {
        pernetAssets_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "marketType" field.</summary>
    public const int MarketTypeFieldNumber = 23;
    private string marketType_ = "";
    /// <summary>
    //市场类型
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string MarketType {
      get { return marketType_; }
      set {
        marketType_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "relativeRatio" field.</summary>
    public const int RelativeRatioFieldNumber = 24;
    private string relativeRatio_ = "";
    /// <summary>
    //市盈率
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string RelativeRatio {
      get { return relativeRatio_; }
      set {
        relativeRatio_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "entrustRatio" field.</summary>
    public const int EntrustRatioFieldNumber = 25;
    private string entrustRatio_ = "";
    /// <summary>
    //委比
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string EntrustRatio {
      get { return entrustRatio_; }
      set {
        entrustRatio_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "buyCount" field.</summary>
    public const int BuyCountFieldNumber = 26;
    private string buyCount_ = "";
    /// <summary>
    //买入总笔数
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string BuyCount {
      get { return buyCount_; }
      set {
        buyCount_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "sellCount" field.</summary>
    public const int SellCountFieldNumber = 27;
    private string sellCount_ = "";
    /// <summary>
    //卖出总笔数
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string SellCount {
      get { return sellCount_; }
      set {
        sellCount_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "avgCount" field.</summary>
    public const int AvgCountFieldNumber = 28;
    private string avgCount_ = "";
    /// <summary>
    //委买委卖平均价
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string AvgCount {
      get { return avgCount_; }
      set {
        avgCount_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "upCount" field.</summary>
    public const int UpCountFieldNumber = 29;
    private string upCount_ = "";
    /// <summary>
    //股票涨停价
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string UpCount {
      get { return upCount_; }
      set {
        upCount_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "downCount" field.</summary>
    public const int DownCountFieldNumber = 30;
    private string downCount_ = "";
    /// <summary>
    //股票跌停价
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string DownCount {
      get { return downCount_; }
      set {
        downCount_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "strikePrice" field.</summary>
    public const int StrikePriceFieldNumber = 31;
    private string strikePrice_ = "";
    /// <summary>
    //权证，行权价
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string StrikePrice {
      get { return strikePrice_; }
      set {
        strikePrice_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "dueDate" field.</summary>
    public const int DueDateFieldNumber = 32;
    /// <summary>
    /// Field 32 gives tag 32 * 8 + 2 = 258. As varint bytes that is 258 &amp; 127 = 2 plus the
    /// continuation bit, i.e. 130, then 258 &gt;&gt; 7 = 2. This matches the (130, 2) pair WriteTo
    /// emits and the 258 case in MergeFrom.
    /// </summary>
    private string dueDate_ = "";
    /// <summary>
    //权证，到期日YYYYMMDD
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string DueDate {
      get { return dueDate_; }
      set {
        dueDate_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "exchangeRate" field.</summary>
    public const int ExchangeRateFieldNumber = 33;
    /// <summary>
    /// The setter stores the text untouched; no scaling or conversion of the value happens anywhere
    /// in this class.
    /// </summary>
    private string exchangeRate_ = "";
    /// <summary>
    //权证，行权比例(万分制)
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string ExchangeRate {
      get { return exchangeRate_; }
      set {
        exchangeRate_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "recoveryPrice" field.</summary>
    public const int RecoveryPriceFieldNumber = 34;
    private string recoveryPrice_ = "";
    /// <summary>
    //权证，回收价
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string RecoveryPrice {
      get { return recoveryPrice_; }
      set {
        recoveryPrice_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "streetGoodRatio" field.</summary>
    public const int StreetGoodRatioFieldNumber = 35;
    private string streetGoodRatio_ = "";
    /// <summary>
    //权证，街货比例
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string StreetGoodRatio {
      get { return streetGoodRatio_; }
      set {
        streetGoodRatio_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "delta" field.</summary>
    public const int DeltaFieldNumber = 36;
    private string delta_ = "";
    /// <summary>
    //权证，Delta
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Delta {
      get { return delta_; }
      set {
        delta_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "lTradeDate" field.</summary>
    public const int LTradeDateFieldNumber = 37;
    private string lTradeDate_ = "";
    /// <summary>
    //权证，最后交易日
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string LTradeDate {
      get { return lTradeDate_; }
      set {
        lTradeDate_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "warrantType" field.</summary>
    public const int WarrantTypeFieldNumber = 38;
    private string warrantType_ = "";
    /// <summary>
    //权证，权证类型
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string WarrantType {
      get { return warrantType_; }
      set {
        warrantType_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "impliedVolatili" field.</summary>
    public const int ImpliedVolatiliFieldNumber = 39;
    private string impliedVolatili_ = "";
    /// <summary>
    //权证，隐含波动率
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string ImpliedVolatili {
      get { return impliedVolatili_; }
      set {
        impliedVolatili_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "spreadLevel" field.</summary>
    public const int SpreadLevelFieldNumber = 40;
    private string spreadLevel_ = "";
    /// <summary>
    //权证，溢价比例从高到低排序序号，%
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string SpreadLevel {
      get { return spreadLevel_; }
      set {
        spreadLevel_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "stockPrice" field.</summary>
    public const int StockPriceFieldNumber = 41;
    private string stockPrice_ = "";
    /// <summary>
    //权证，相关正股价格
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string StockPrice {
      get { return stockPrice_; }
      set {
        stockPrice_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "industryCode" field.</summary>
    public const int IndustryCodeFieldNumber = 42;
    private string industryCode_ = "";
    /// <summary>
    ////股票，行业代码（参考数据字段定义）
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string IndustryCode {
      get { return industryCode_; }
      set {
        industryCode_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "casFlag" field.</summary>
    public const int CasFlagFieldNumber = 43;
    private string casFlag_ = "";
    /// <summary>
    //沪港通_计价货币
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string CasFlag {
      get { return casFlag_; }
      set {
        casFlag_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "huFlag" field.</summary>
    public const int HuFlagFieldNumber = 44;
    private string huFlag_ = "";
    /// <summary>
    //沪港通_允许沪股通买入标志
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string HuFlag {
      get { return huFlag_; }
      set {
        huFlag_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "emptyFlag" field.</summary>
    public const int EmptyFlagFieldNumber = 45;
    private string emptyFlag_ = "";
    /// <summary>
    //沪港通_允许融资买入标志
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string EmptyFlag {
      get { return emptyFlag_; }
      set {
        emptyFlag_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "shenFlag" field.</summary>
    public const int ShenFlagFieldNumber = 46;
    /// <summary>
    /// Field 46 is the highest number in the message: tag 46 * 8 + 2 = 370, written as 242, 2. A
    /// new field would take the next free number and needs matching entries in the copy
    /// constructor, Equals, GetHashCode, WriteTo, CalculateSize and both MergeFrom overloads.
    /// </summary>
    private string shenFlag_ = "";
    /// <summary>
    //沪港通_折价率
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string ShenFlag {
      get { return shenFlag_; }
      set {
        shenFlag_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>
    /// Routes object comparisons to the typed overload. Anything that is not an HqBasicDataVo
    /// becomes null through the as cast and compares unequal.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as HqBasicDataVo);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(HqBasicDataVo other) {
      // null is never equal to an instance, which also covers a failed cast in the object
      // overload.
      if (ReferenceEquals(other, null)) {
        return false;
      }
      // The same reference short-circuits to true without walking the forty-six fields.
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Strings compare with ordinal ==, so case, whitespace and number formatting all count:
      // "10.00" and "10.0" differ. The first mismatch returns false at once.
      if (SecurityCode != other.SecurityCode) return false;
      if (Name != other.Name) return false;
      if (Type != other.Type) return false;
      if (TradingDay != other.TradingDay) return false;
      if (OpenPrice != other.OpenPrice) return false;
      if (PreClosePrice != other.PreClosePrice) return false;
      if (HighPrice != other.HighPrice) return false;
      if (LowPrice != other.LowPrice) return false;
      if (LastPrice != other.LastPrice) return false;
      // LotSize is compared as an int; it is the only field not compared as text.
      if (LotSize != other.LotSize) return false;
      if (High52 != other.High52) return false;
      if (Low52 != other.Low52) return false;
      if (Highest != other.Highest) return false;
      if (Lowest != other.Lowest) return false;
      if (TurnOver != other.TurnOver) return false;
      if (Volume != other.Volume) return false;
      if (TotShr != other.TotShr) return false;
      if (PerProfit != other.PerProfit) return false;
      if (TradeStatus != other.TradeStatus) return false;
      if (SecurityStatus != other.SecurityStatus) return false;
      if (IssueShr != other.IssueShr) return false;
      if (PernetAssets != other.PernetAssets) return false;
      if (MarketType != other.MarketType) return false;
      if (RelativeRatio != other.RelativeRatio) return false;
      if (EntrustRatio != other.EntrustRatio) return false;
      if (BuyCount != other.BuyCount) return false;
      if (SellCount != other.SellCount) return false;
      if (AvgCount != other.AvgCount) return false;
      if (UpCount != other.UpCount) return false;
      if (DownCount != other.DownCount) return false;
      if (StrikePrice != other.StrikePrice) return false;
      if (DueDate != other.DueDate) return false;
      if (ExchangeRate != other.ExchangeRate) return false;
      if (RecoveryPrice != other.RecoveryPrice) return false;
      if (StreetGoodRatio != other.StreetGoodRatio) return false;
      if (Delta != other.Delta) return false;
      if (LTradeDate != other.LTradeDate) return false;
      if (WarrantType != other.WarrantType) return false;
      if (ImpliedVolatili != other.ImpliedVolatili) return false;
      if (SpreadLevel != other.SpreadLevel) return false;
      if (StockPrice != other.StockPrice) return false;
      if (IndustryCode != other.IndustryCode) return false;
      if (CasFlag != other.CasFlag) return false;
      if (HuFlag != other.HuFlag) return false;
      if (EmptyFlag != other.EmptyFlag) return false;
      if (ShenFlag != other.ShenFlag) return false;
      // Once all named fields match, the raw unknown fields decide. object.Equals treats two null
      // sets as equal, and a null set against a non-null one as unequal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      // Starts at 1 and XORs in the hash of each field that is not at its default, so two
      // instances that are Equal also hash the same. XOR is order-independent, so the result does
      // not depend on the sequence of these lines.
      int hash = 1;
      // Empty strings are skipped rather than hashed, matching how WriteTo treats them as unset.
      if (SecurityCode.Length != 0) hash ^= SecurityCode.GetHashCode();
      if (Name.Length != 0) hash ^= Name.GetHashCode();
      if (Type.Length != 0) hash ^= Type.GetHashCode();
      if (TradingDay.Length != 0) hash ^= TradingDay.GetHashCode();
      if (OpenPrice.Length != 0) hash ^= OpenPrice.GetHashCode();
      if (PreClosePrice.Length != 0) hash ^= PreClosePrice.GetHashCode();
      if (HighPrice.Length != 0) hash ^= HighPrice.GetHashCode();
      if (LowPrice.Length != 0) hash ^= LowPrice.GetHashCode();
      if (LastPrice.Length != 0) hash ^= LastPrice.GetHashCode();
      // An int's GetHashCode is its own value, so a LotSize of 100 XORs 100 into the running hash.
      if (LotSize != 0) hash ^= LotSize.GetHashCode();
      if (High52.Length != 0) hash ^= High52.GetHashCode();
      if (Low52.Length != 0) hash ^= Low52.GetHashCode();
      if (Highest.Length != 0) hash ^= Highest.GetHashCode();
      if (Lowest.Length != 0) hash ^= Lowest.GetHashCode();
      if (TurnOver.Length != 0) hash ^= TurnOver.GetHashCode();
      if (Volume.Length != 0) hash ^= Volume.GetHashCode();
      if (TotShr.Length != 0) hash ^= TotShr.GetHashCode();
      if (PerProfit.Length != 0) hash ^= PerProfit.GetHashCode();
      if (TradeStatus.Length != 0) hash ^= TradeStatus.GetHashCode();
      if (SecurityStatus.Length != 0) hash ^= SecurityStatus.GetHashCode();
      if (IssueShr.Length != 0) hash ^= IssueShr.GetHashCode();
      if (PernetAssets.Length != 0) hash ^= PernetAssets.GetHashCode();
      if (MarketType.Length != 0) hash ^= MarketType.GetHashCode();
      if (RelativeRatio.Length != 0) hash ^= RelativeRatio.GetHashCode();
      if (EntrustRatio.Length != 0) hash ^= EntrustRatio.GetHashCode();
      if (BuyCount.Length != 0) hash ^= BuyCount.GetHashCode();
      if (SellCount.Length != 0) hash ^= SellCount.GetHashCode();
      if (AvgCount.Length != 0) hash ^= AvgCount.GetHashCode();
      if (UpCount.Length != 0) hash ^= UpCount.GetHashCode();
      if (DownCount.Length != 0) hash ^= DownCount.GetHashCode();
      if (StrikePrice.Length != 0) hash ^= StrikePrice.GetHashCode();
      if (DueDate.Length != 0) hash ^= DueDate.GetHashCode();
      if (ExchangeRate.Length != 0) hash ^= ExchangeRate.GetHashCode();
      if (RecoveryPrice.Length != 0) hash ^= RecoveryPrice.GetHashCode();
      if (StreetGoodRatio.Length != 0) hash ^= StreetGoodRatio.GetHashCode();
      if (Delta.Length != 0) hash ^= Delta.GetHashCode();
      if (LTradeDate.Length != 0) hash ^= LTradeDate.GetHashCode();
      if (WarrantType.Length != 0) hash ^= WarrantType.GetHashCode();
      if (ImpliedVolatili.Length != 0) hash ^= ImpliedVolatili.GetHashCode();
      if (SpreadLevel.Length != 0) hash ^= SpreadLevel.GetHashCode();
      if (StockPrice.Length != 0) hash ^= StockPrice.GetHashCode();
      if (IndustryCode.Length != 0) hash ^= IndustryCode.GetHashCode();
      if (CasFlag.Length != 0) hash ^= CasFlag.GetHashCode();
      if (HuFlag.Length != 0) hash ^= HuFlag.GetHashCode();
      if (EmptyFlag.Length != 0) hash ^= EmptyFlag.GetHashCode();
      if (ShenFlag.Length != 0) hash ^= ShenFlag.GetHashCode();
      // Unknown fields join the hash only when present, in line with Equals comparing them.
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      // Renders the message as JSON text via JsonFormatter.ToDiagnosticString. The output follows
      // that formatter's naming and layout rules rather than anything defined in this class.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    /// <summary>
    /// Writes fields in ascending field-number order, each as tag bytes followed by its value, and
    /// skips any field at its default. The bytes produced must add up to exactly what CalculateSize
    /// returns, so the two methods have to change together.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      // Tag 10 is field 1 with wire type 2 (1 * 8 + 2). WriteString then emits the UTF-8 byte
      // length as a varint, followed by the bytes.
      if (SecurityCode.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(SecurityCode);
      }
      if (Name.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(Name);
      }
      if (Type.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(Type);
      }
      if (TradingDay.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(TradingDay);
      }
      if (OpenPrice.Length != 0) {
        output.WriteRawTag(42);
        output.WriteString(OpenPrice);
      }
      if (PreClosePrice.Length != 0) {
        output.WriteRawTag(50);
        output.WriteString(PreClosePrice);
      }
      if (HighPrice.Length != 0) {
        output.WriteRawTag(58);
        output.WriteString(HighPrice);
      }
      if (LowPrice.Length != 0) {
        output.WriteRawTag(66);
        output.WriteString(LowPrice);
      }
      if (LastPrice.Length != 0) {
        output.WriteRawTag(74);
        output.WriteString(LastPrice);
      }
      // LotSize is written only when non-zero, with tag 80 (field 10, wire type 0) and a varint
      // value. A negative int32 is sign-extended and takes ten bytes.
      if (LotSize != 0) {
        output.WriteRawTag(80);
        output.WriteInt32(LotSize);
      }
      if (High52.Length != 0) {
        output.WriteRawTag(90);
        output.WriteString(High52);
      }
      if (Low52.Length != 0) {
        output.WriteRawTag(98);
        output.WriteString(Low52);
      }
      if (Highest.Length != 0) {
        output.WriteRawTag(106);
        output.WriteString(Highest);
      }
      if (Lowest.Length != 0) {
        output.WriteRawTag(114);
        output.WriteString(Lowest);
      }
      if (TurnOver.Length != 0) {
        output.WriteRawTag(122);
        output.WriteString(TurnOver);
      }
      // From field 16 on, the tag needs two bytes, so WriteRawTag gets both varint bytes: 130, 1
      // stands for tag 130.
      if (Volume.Length != 0) {
        output.WriteRawTag(130, 1);
        output.WriteString(Volume);
      }
      if (TotShr.Length != 0) {
        output.WriteRawTag(138, 1);
        output.WriteString(TotShr);
      }
      if (PerProfit.Length != 0) {
        output.WriteRawTag(146, 1);
        output.WriteString(PerProfit);
      }
      if (TradeStatus.Length != 0) {
        output.WriteRawTag(154, 1);
        output.WriteString(TradeStatus);
      }
      if (SecurityStatus.Length != 0) {
        output.WriteRawTag(162, 1);
        output.WriteString(SecurityStatus);
      }
      if (IssueShr.Length != 0) {
        output.WriteRawTag(170, 1);
        output.WriteString(IssueShr);
      }
      if (PernetAssets.Length != 0) {
        output.WriteRawTag(178, 1);
        output.WriteString(PernetAssets);
      }
      if (MarketType.Length != 0) {
        output.WriteRawTag(186, 1);
        output.WriteString(MarketType);
      }
      if (RelativeRatio.Length != 0) {
        output.WriteRawTag(194, 1);
        output.WriteString(RelativeRatio);
      }
      if (EntrustRatio.Length != 0) {
        output.WriteRawTag(202, 1);
        output.WriteString(EntrustRatio);
      }
      if (BuyCount.Length != 0) {
        output.WriteRawTag(210, 1);
        output.WriteString(BuyCount);
      }
      if (SellCount.Length != 0) {
        output.WriteRawTag(218, 1);
        output.WriteString(SellCount);
      }
      if (AvgCount.Length != 0) {
        output.WriteRawTag(226, 1);
        output.WriteString(AvgCount);
      }
      if (UpCount.Length != 0) {
        output.WriteRawTag(234, 1);
        output.WriteString(UpCount);
      }
      if (DownCount.Length != 0) {
        output.WriteRawTag(242, 1);
        output.WriteString(DownCount);
      }
      if (StrikePrice.Length != 0) {
        output.WriteRawTag(250, 1);
        output.WriteString(StrikePrice);
      }
      // The second tag byte rises to 2 once the tag reaches 256, so 130, 2 is tag 258, field 32.
      if (DueDate.Length != 0) {
        output.WriteRawTag(130, 2);
        output.WriteString(DueDate);
      }
      if (ExchangeRate.Length != 0) {
        output.WriteRawTag(138, 2);
        output.WriteString(ExchangeRate);
      }
      if (RecoveryPrice.Length != 0) {
        output.WriteRawTag(146, 2);
        output.WriteString(RecoveryPrice);
      }
      if (StreetGoodRatio.Length != 0) {
        output.WriteRawTag(154, 2);
        output.WriteString(StreetGoodRatio);
      }
      if (Delta.Length != 0) {
        output.WriteRawTag(162, 2);
        output.WriteString(Delta);
      }
      if (LTradeDate.Length != 0) {
        output.WriteRawTag(170, 2);
        output.WriteString(LTradeDate);
      }
      if (WarrantType.Length != 0) {
        output.WriteRawTag(178, 2);
        output.WriteString(WarrantType);
      }
      if (ImpliedVolatili.Length != 0) {
        output.WriteRawTag(186, 2);
        output.WriteString(ImpliedVolatili);
      }
      if (SpreadLevel.Length != 0) {
        output.WriteRawTag(194, 2);
        output.WriteString(SpreadLevel);
      }
      if (StockPrice.Length != 0) {
        output.WriteRawTag(202, 2);
        output.WriteString(StockPrice);
      }
      if (IndustryCode.Length != 0) {
        output.WriteRawTag(210, 2);
        output.WriteString(IndustryCode);
      }
      if (CasFlag.Length != 0) {
        output.WriteRawTag(218, 2);
        output.WriteString(CasFlag);
      }
      if (HuFlag.Length != 0) {
        output.WriteRawTag(226, 2);
        output.WriteString(HuFlag);
      }
      if (EmptyFlag.Length != 0) {
        output.WriteRawTag(234, 2);
        output.WriteString(EmptyFlag);
      }
      // Last named field: tag 370 (field 46), written as 242, 2.
      if (ShenFlag.Length != 0) {
        output.WriteRawTag(242, 2);
        output.WriteString(ShenFlag);
      }
      // Unknown fields captured while parsing are written back after the known ones. A message
      // passed through this class therefore keeps fields it has no property for.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    /// <summary>
    /// Adds up the exact encoded length, using the same skip-if-default tests as WriteTo. Each
    /// present field costs its tag bytes plus the encoded size of its value.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      // Starts from zero, so an instance with every field at its default and no unknown fields
      // reports 0, and WriteTo writes nothing for it.
      int size = 0;
      if (SecurityCode.Length != 0) {
        // ComputeStringSize covers both the length prefix and the UTF-8 bytes. "12.5" therefore
        // costs 1 + 4 = 5, and the whole field costs 1 + 5 = 6 with its one-byte tag.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(SecurityCode);
      }
      if (Name.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Name);
      }
      if (Type.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Type);
      }
      if (TradingDay.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(TradingDay);
      }
      if (OpenPrice.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(OpenPrice);
      }
      if (PreClosePrice.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(PreClosePrice);
      }
      if (HighPrice.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(HighPrice);
      }
      if (LowPrice.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(LowPrice);
      }
      if (LastPrice.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(LastPrice);
      }
      if (LotSize != 0) {
        // The int field costs one tag byte plus its varint length. A LotSize of 100 fits in one
        // value byte for 2 bytes in total, while 1000 needs two value bytes for 3 in total.
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(LotSize);
      }
      if (High52.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(High52);
      }
      if (Low52.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Low52);
      }
      if (Highest.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Highest);
      }
      if (Lowest.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Lowest);
      }
      if (TurnOver.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(TurnOver);
      }
      if (Volume.Length != 0) {
        // Fields 16 and up charge 2 for the tag, matching the two-byte tags written in WriteTo.
        size += 2 + pb::CodedOutputStream.ComputeStringSize(Volume);
      }
      if (TotShr.Length != 0) {
        size += 2 + pb::CodedOutputStream.ComputeStringSize(TotShr);
      }
      if (PerProfit.Length != 0) {
        size += 2 + pb::CodedOutputStream.ComputeStringSize(PerProfit);
      }
      if (TradeStatus.Length != 0) {
        size += 2 + pb::CodedOutputStream.ComputeStringSize(TradeStatus);
      }
      if (SecurityStatus.Length != 0) {
        size += 2 + pb::CodedOutputStream.ComputeStringSize(SecurityStatus);
      }
      if (IssueShr.Length != 0) {
        size += 2 + pb::CodedOutputStream.ComputeStringSize(IssueShr);
      }
      if (PernetAssets.Length != 0) {
        size += 2 + pb::CodedOutputStream.ComputeStringSize(PernetAssets);
      }
      if (MarketType.Length != 0) {
        size += 2 + pb::CodedOutputStream.ComputeStringSize(MarketType);
      }
      if (RelativeRatio.Length != 0) {
        size += 2 + pb::CodedOutputStream.ComputeStringSize(RelativeRatio);
      }
      if (EntrustRatio.Length != 0) {
        size += 2 + pb::CodedOutputStream.ComputeStringSize(EntrustRatio);
      }
      if (BuyCount.Length != 0) {
        size += 2 + pb::CodedOutputStream.ComputeStringSize(BuyCount);
      }
      if (SellCount.Length != 0) {
        size += 2 + pb::CodedOutputStream.ComputeStringSize(SellCount);
      }
      if (AvgCount.Length != 0) {
        size += 2 + pb::CodedOutputStream.ComputeStringSize(AvgCount);
      }
      if (UpCount.Length != 0) {
        size += 2 + pb::CodedOutputStream.ComputeStringSize(UpCount);
      }
      if (DownCount.Length != 0) {
        size += 2 + pb::CodedOutputStream.ComputeStringSize(DownCount);
      }
      if (StrikePrice.Length != 0) {
        size += 2 + pb::CodedOutputStream.ComputeStringSize(StrikePrice);
      }
      if (DueDate.Length != 0) {
        size += 2 + pb::CodedOutputStream.ComputeStringSize(DueDate);
      }
      if (ExchangeRate.Length != 0) {
        size += 2 + pb::CodedOutputStream.ComputeStringSize(ExchangeRate);
      }
      if (RecoveryPrice.Length != 0) {
        size += 2 + pb::CodedOutputStream.ComputeStringSize(RecoveryPrice);
      }
      if (StreetGoodRatio.Length != 0) {
        size += 2 + pb::CodedOutputStream.ComputeStringSize(StreetGoodRatio);
      }
      if (Delta.Length != 0) {
        size += 2 + pb::CodedOutputStream.ComputeStringSize(Delta);
      }
      if (LTradeDate.Length != 0) {
        size += 2 + pb::CodedOutputStream.ComputeStringSize(LTradeDate);
      }
      if (WarrantType.Length != 0) {
        size += 2 + pb::CodedOutputStream.ComputeStringSize(WarrantType);
      }
      if (ImpliedVolatili.Length != 0) {
        size += 2 + pb::CodedOutputStream.ComputeStringSize(ImpliedVolatili);
      }
      if (SpreadLevel.Length != 0) {
        size += 2 + pb::CodedOutputStream.ComputeStringSize(SpreadLevel);
      }
      if (StockPrice.Length != 0) {
        size += 2 + pb::CodedOutputStream.ComputeStringSize(StockPrice);
      }
      if (IndustryCode.Length != 0) {
        size += 2 + pb::CodedOutputStream.ComputeStringSize(IndustryCode);
      }
      if (CasFlag.Length != 0) {
        size += 2 + pb::CodedOutputStream.ComputeStringSize(CasFlag);
      }
      if (HuFlag.Length != 0) {
        size += 2 + pb::CodedOutputStream.ComputeStringSize(HuFlag);
      }
      if (EmptyFlag.Length != 0) {
        size += 2 + pb::CodedOutputStream.ComputeStringSize(EmptyFlag);
      }
      if (ShenFlag.Length != 0) {
        size += 2 + pb::CodedOutputStream.ComputeStringSize(ShenFlag);
      }
      // Unknown fields count toward the size only if any were kept while parsing.
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    /// <summary>
    /// Overlays other onto this instance field by field, taking a field only when it is non-empty
    /// or non-zero in other. Values already here survive wherever other holds the default, so a
    /// merge can never clear a field back to "" or 0.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(HqBasicDataVo other) {
      // A null source is ignored instead of throwing, which leaves this instance unchanged.
      if (other == null) {
        return;
      }
      // Assigns through the property, so the value passes the setter's null check again. A set
      // SecurityCode in other replaces this one outright rather than being combined with it.
      if (other.SecurityCode.Length != 0) {
        SecurityCode = other.SecurityCode;
      }
      if (other.Name.Length != 0) {
        Name = other.Name;
      }
      if (other.Type.Length != 0) {
        Type = other.Type;
      }
      if (other.TradingDay.Length != 0) {
        TradingDay = other.TradingDay;
      }
      if (other.OpenPrice.Length != 0) {
        OpenPrice = other.OpenPrice;
      }
      if (other.PreClosePrice.Length != 0) {
        PreClosePrice = other.PreClosePrice;
      }
      if (other.HighPrice.Length != 0) {
        HighPrice = other.HighPrice;
      }
      if (other.LowPrice.Length != 0) {
        LowPrice = other.LowPrice;
      }
      if (other.LastPrice.Length != 0) {
        LastPrice = other.LastPrice;
      }
      // The int follows the same rule: an other.LotSize of 0 keeps the current value, and any
      // other number replaces it.
      if (other.LotSize != 0) {
        LotSize = other.LotSize;
      }
      if (other.High52.Length != 0) {
        High52 = other.High52;
      }
      if (other.Low52.Length != 0) {
        Low52 = other.Low52;
      }
      if (other.Highest.Length != 0) {
        Highest = other.Highest;
      }
      if (other.Lowest.Length != 0) {
        Lowest = other.Lowest;
      }
      if (other.TurnOver.Length != 0) {
        TurnOver = other.TurnOver;
      }
      if (other.Volume.Length != 0) {
        Volume = other.Volume;
      }
      if (other.TotShr.Length != 0) {
        TotShr = other.TotShr;
      }
      if (other.PerProfit.Length != 0) {
        PerProfit = other.PerProfit;
      }
      if (other.TradeStatus.Length != 0) {
        TradeStatus = other.TradeStatus;
      }
      if (other.SecurityStatus.Length != 0) {
        SecurityStatus = other.SecurityStatus;
      }
      if (other.IssueShr.Length != 0) {
        IssueShr = other.IssueShr;
      }
      if (other.PernetAssets.Length != 0) {
        PernetAssets = other.PernetAssets;
      }
      if (other.MarketType.Length != 0) {
        MarketType = other.MarketType;
      }
      if (other.RelativeRatio.Length != 0) {
        RelativeRatio = other.RelativeRatio;
      }
      if (other.EntrustRatio.Length != 0) {
        EntrustRatio = other.EntrustRatio;
      }
      if (other.BuyCount.Length != 0) {
        BuyCount = other.BuyCount;
      }
      if (other.SellCount.Length != 0) {
        SellCount = other.SellCount;
      }
      if (other.AvgCount.Length != 0) {
        AvgCount = other.AvgCount;
      }
      if (other.UpCount.Length != 0) {
        UpCount = other.UpCount;
      }
      if (other.DownCount.Length != 0) {
        DownCount = other.DownCount;
      }
      if (other.StrikePrice.Length != 0) {
        StrikePrice = other.StrikePrice;
      }
      if (other.DueDate.Length != 0) {
        DueDate = other.DueDate;
      }
      if (other.ExchangeRate.Length != 0) {
        ExchangeRate = other.ExchangeRate;
      }
      if (other.RecoveryPrice.Length != 0) {
        RecoveryPrice = other.RecoveryPrice;
      }
      if (other.StreetGoodRatio.Length != 0) {
        StreetGoodRatio = other.StreetGoodRatio;
      }
      if (other.Delta.Length != 0) {
        Delta = other.Delta;
      }
      if (other.LTradeDate.Length != 0) {
        LTradeDate = other.LTradeDate;
      }
      if (other.WarrantType.Length != 0) {
        WarrantType = other.WarrantType;
      }
      if (other.ImpliedVolatili.Length != 0) {
        ImpliedVolatili = other.ImpliedVolatili;
      }
      if (other.SpreadLevel.Length != 0) {
        SpreadLevel = other.SpreadLevel;
      }
      if (other.StockPrice.Length != 0) {
        StockPrice = other.StockPrice;
      }
      if (other.IndustryCode.Length != 0) {
        IndustryCode = other.IndustryCode;
      }
      if (other.CasFlag.Length != 0) {
        CasFlag = other.CasFlag;
      }
      if (other.HuFlag.Length != 0) {
        HuFlag = other.HuFlag;
      }
      if (other.EmptyFlag.Length != 0) {
        EmptyFlag = other.EmptyFlag;
      }
      if (other.ShenFlag.Length != 0) {
        ShenFlag = other.ShenFlag;
      }
      // Unknown fields are combined rather than replaced, so raw fields from both instances end up
      // in the result.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Decodes a serialized message into this instance without clearing it first. Values already
    /// set stay unless the input carries that field, and each tag read selects one setter.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop. Every other tag is handled
      // in the switch below before the next one is read.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          // Tags without a case are stored in _unknownFields rather than dropped, and WriteTo
          // later emits them again. This includes a known field sent with a different wire type,
          // such as LotSize sent as length-delimited (10 * 8 + 2 = 82).
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          // If a field appears more than once in the input, each occurrence reassigns the
          // property, so the last one wins.
          case 10: {
            SecurityCode = input.ReadString();
            break;
          }
          case 18: {
            Name = input.ReadString();
            break;
          }
          case 26: {
            Type = input.ReadString();
            break;
          }
          case 34: {
            TradingDay = input.ReadString();
            break;
          }
          case 42: {
            OpenPrice = input.ReadString();
            break;
          }
          case 50: {
            PreClosePrice = input.ReadString();
            break;
          }
          case 58: {
            HighPrice = input.ReadString();
            break;
          }
          case 66: {
            LowPrice = input.ReadString();
            break;
          }
          case 74: {
            LastPrice = input.ReadString();
            break;
          }
          // Tag 80 is the varint form of field 10; ReadInt32 reads the value, which may be
          // negative.
          case 80: {
            LotSize = input.ReadInt32();
            break;
          }
          case 90: {
            High52 = input.ReadString();
            break;
          }
          case 98: {
            Low52 = input.ReadString();
            break;
          }
          case 106: {
            Highest = input.ReadString();
            break;
          }
          case 114: {
            Lowest = input.ReadString();
            break;
          }
          case 122: {
            TurnOver = input.ReadString();
            break;
          }
          // Two-byte tags from 130 up decode to a single uint. The case labels therefore use the
          // full tag values (field * 8 + 2) rather than the byte pairs WriteTo writes.
          case 130: {
            Volume = input.ReadString();
            break;
          }
          case 138: {
            TotShr = input.ReadString();
            break;
          }
          case 146: {
            PerProfit = input.ReadString();
            break;
          }
          case 154: {
            TradeStatus = input.ReadString();
            break;
          }
          case 162: {
            SecurityStatus = input.ReadString();
            break;
          }
          case 170: {
            IssueShr = input.ReadString();
            break;
          }
          case 178: {
            PernetAssets = input.ReadString();
            break;
          }
          case 186: {
            MarketType = input.ReadString();
            break;
          }
          case 194: {
            RelativeRatio = input.ReadString();
            break;
          }
          case 202: {
            EntrustRatio = input.ReadString();
            break;
          }
          case 210: {
            BuyCount = input.ReadString();
            break;
          }
          case 218: {
            SellCount = input.ReadString();
            break;
          }
          case 226: {
            AvgCount = input.ReadString();
            break;
          }
          case 234: {
            UpCount = input.ReadString();
            break;
          }
          case 242: {
            DownCount = input.ReadString();
            break;
          }
          case 250: {
            StrikePrice = input.ReadString();
            break;
          }
          // Tag 258 is field 32. The step from 250 skips no field, since each field number adds 8
          // to the tag.
          case 258: {
            DueDate = input.ReadString();
            break;
          }
          case 266: {
            ExchangeRate = input.ReadString();
            break;
          }
          case 274: {
            RecoveryPrice = input.ReadString();
            break;
          }
          case 282: {
            StreetGoodRatio = input.ReadString();
            break;
          }
          case 290: {
            Delta = input.ReadString();
            break;
          }
          case 298: {
            LTradeDate = input.ReadString();
            break;
          }
          case 306: {
            WarrantType = input.ReadString();
            break;
          }
          case 314: {
            ImpliedVolatili = input.ReadString();
            break;
          }
          case 322: {
            SpreadLevel = input.ReadString();
            break;
          }
          case 330: {
            StockPrice = input.ReadString();
            break;
          }
          case 338: {
            IndustryCode = input.ReadString();
            break;
          }
          case 346: {
            CasFlag = input.ReadString();
            break;
          }
          case 354: {
            HuFlag = input.ReadString();
            break;
          }
          case 362: {
            EmptyFlag = input.ReadString();
            break;
          }
          // Tag 370, field 46, is the highest case; any tag beyond it falls to the default branch.
          case 370: {
            ShenFlag = input.ReadString();
            break;
          }
        }
      }
    }
  }

}

#endregion Designer generated code
