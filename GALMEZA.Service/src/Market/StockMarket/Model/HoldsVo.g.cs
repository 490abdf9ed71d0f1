#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace GALMEZA.Service.Market.StockMarket.Model {

  /// <summary>
  ///持仓
  /// </summary>
  public sealed class HoldsVo : pb::IMessage<HoldsVo>
  {
    private static readonly pb::MessageParser<HoldsVo> _parser = new pb::MessageParser<HoldsVo>(() => new HoldsVo());
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<HoldsVo> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::GALMEZA.Service.Market.StockMarket.Model.RenvavanMarketDefineReflection.Descriptor.MessageTypes[65]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public HoldsVo() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public HoldsVo(HoldsVo other) : this() {
      stockName_ = other.stockName_;
      enableAmount_ = other.enableAmount_;
      currentAmount_ = other.currentAmount_;
      stockCode_ = other.stockCode_;
      lastPrice_ = other.lastPrice_;
      incomeBalance_ = other.incomeBalance_;
      costPrice_ = other.costPrice_;
      marketValue_ = other.marketValue_;
      marketValueRate_ = other.marketValueRate_;
      incomeRatio_ = other.incomeRatio_;
      dayCostPrice_ = other.dayCostPrice_;
      dayInComeAmount_ = other.dayInComeAmount_;
      dayOutComeAmount_ = other.dayOutComeAmount_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public HoldsVo Clone() {
      return new HoldsVo(this);
    }

    /// <summary>Field number for the "StockName" field.</summary>
    public const int StockNameFieldNumber = 1;
    private string stockName_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string StockName {
      get { return stockName_; }
      set {
        stockName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "EnableAmount" field.</summary>
    public const int EnableAmountFieldNumber = 2;
    private string enableAmount_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string EnableAmount {
      get { return enableAmount_; }
      set {
        enableAmount_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "currentAmount" field.</summary>
    public const int CurrentAmountFieldNumber = 3;
    private string currentAmount_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string CurrentAmount {
      get { return currentAmount_; }
      set {
        currentAmount_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "StockCode" field.</summary>
    public const int StockCodeFieldNumber = 4;
    private string stockCode_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string StockCode {
      get { return stockCode_; }
      set {
        stockCode_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "LastPrice" field.</summary>
    public const int LastPriceFieldNumber = 5;
    private string lastPrice_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string LastPrice {
      get { return lastPrice_; }
      set {
        lastPrice_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "IncomeBalance" field.</summary>
    public const int IncomeBalanceFieldNumber = 6;
    private string incomeBalance_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string IncomeBalance {
      get { return incomeBalance_; }
      set {
        incomeBalance_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "CostPrice" field.</summary>
    public const int CostPriceFieldNumber = 7;
    private string costPrice_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string CostPrice {
      get { return costPrice_; }
      set {
        costPrice_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "MarketValue" field.</summary>
    public const int MarketValueFieldNumber = 8;
    private string marketValue_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string MarketValue {
      get { return marketValue_; }
      set {
        marketValue_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "MarketValueRate" field.</summary>
    public const int MarketValueRateFieldNumber = 9;
    private string marketValueRate_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string MarketValueRate {
      get { return marketValueRate_; }
      set {
        marketValueRate_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "IncomeRatio" field.</summary>
    public const int IncomeRatioFieldNumber = 10;
    private string incomeRatio_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string IncomeRatio {
      get { return incomeRatio_; }
      set {
        incomeRatio_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "DayCostPrice" field.</summary>
    public const int DayCostPriceFieldNumber = 11;
    private string dayCostPrice_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string DayCostPrice {
      get { return dayCostPrice_; }
      set {
        dayCostPrice_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "DayInComeAmount" field.</summary>
    public const int DayInComeAmountFieldNumber = 12;
    private string dayInComeAmount_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string DayInComeAmount {
      get { return dayInComeAmount_; }
      set {
        dayInComeAmount_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "DayOutComeAmount" field.</summary>
    public const int DayOutComeAmountFieldNumber = 13;
    private string dayOutComeAmount_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string DayOutComeAmount {
      get { return dayOutComeAmount_; }
      set {
        dayOutComeAmount_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as HoldsVo);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(HoldsVo other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (StockName != other.StockName) return false;
      if (EnableAmount != other.EnableAmount) return false;
      if (CurrentAmount != other.CurrentAmount) return false;
      if (StockCode != other.StockCode) return false;
      if (LastPrice != other.LastPrice) return false;
      if (IncomeBalance != other.IncomeBalance) return false;
      if (CostPrice != other.CostPrice) return false;
      if (MarketValue != other.MarketValue) return false;
      if (MarketValueRate != other.MarketValueRate) return false;
      if (IncomeRatio != other.IncomeRatio) return false;
      if (DayCostPrice != other.DayCostPrice) return false;
      if (DayInComeAmount != other.DayInComeAmount) return false;
      if (DayOutComeAmount != other.DayOutComeAmount) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      if (StockName.Length != 0) hash ^= StockName.GetHashCode();
      if (EnableAmount.Length != 0) hash ^= EnableAmount.GetHashCode();
      if (CurrentAmount.Length != 0) hash ^= CurrentAmount.GetHashCode();
      if (StockCode.Length != 0) hash ^= StockCode.GetHashCode();
      if (LastPrice.Length != 0) hash ^= LastPrice.GetHashCode();
      if (IncomeBalance.Length != 0) hash ^= IncomeBalance.GetHashCode();
      if (CostPrice.Length != 0) hash ^= CostPrice.GetHashCode();
      if (MarketValue.Length != 0) hash ^= MarketValue.GetHashCode();
      if (MarketValueRate.Length != 0) hash ^= MarketValueRate.GetHashCode();
      if (IncomeRatio.Length != 0) hash ^= IncomeRatio.GetHashCode();
      if (DayCostPrice.Length != 0) hash ^= DayCostPrice.GetHashCode();
      if (DayInComeAmount.Length != 0) hash ^= DayInComeAmount.GetHashCode();
      if (DayOutComeAmount.Length != 0) hash ^= DayOutComeAmount.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      if (StockName.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(StockName);
      }
      if (EnableAmount.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(EnableAmount);
      }
      if (CurrentAmount.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(CurrentAmount);
      }
      if (StockCode.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(StockCode);
      }
      if (LastPrice.Length != 0) {
        output.WriteRawTag(42);
        output.WriteString(LastPrice);
      }
      if (IncomeBalance.Length != 0) {
        output.WriteRawTag(50);
        output.WriteString(IncomeBalance);
      }
      if (CostPrice.Length != 0) {
        output.WriteRawTag(58);
        output.WriteString(CostPrice);
      }
      if (MarketValue.Length != 0) {
        output.WriteRawTag(66);
        output.WriteString(MarketValue);
      }
      if (MarketValueRate.Length != 0) {
        output.WriteRawTag(74);
        output.WriteString(MarketValueRate);
      }
      if (IncomeRatio.Length != 0) {
        output.WriteRawTag(82);
        output.WriteString(IncomeRatio);
      }
      if (DayCostPrice.Length != 0) {
        output.WriteRawTag(90);
        output.WriteString(DayCostPrice);
      }
      if (DayInComeAmount.Length != 0) {
        output.WriteRawTag(98);
        output.WriteString(DayInComeAmount);
      }
      if (DayOutComeAmount.Length != 0) {
        output.WriteRawTag(106);
        output.WriteString(DayOutComeAmount);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (StockName.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(StockName);
      }
      if (EnableAmount.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(EnableAmount);
      }
      if (CurrentAmount.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(CurrentAmount);
      }
      if (StockCode.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(StockCode);
      }
      if (LastPrice.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(LastPrice);
      }
      if (IncomeBalance.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(IncomeBalance);
      }
      if (CostPrice.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(CostPrice);
      }
      if (MarketValue.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(MarketValue);
      }
      if (MarketValueRate.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(MarketValueRate);
      }
      if (IncomeRatio.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(IncomeRatio);
      }
      if (DayCostPrice.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(DayCostPrice);
      }
      if (DayInComeAmount.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(DayInComeAmount);
      }
      if (DayOutComeAmount.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(DayOutComeAmount);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(HoldsVo other) {
      if (other == null) {
        return;
      }
      if (other.StockName.Length != 0) {
        StockName = other.StockName;
      }
      if (other.EnableAmount.Length != 0) {
        EnableAmount = other.EnableAmount;
      }
      if (other.CurrentAmount.Length != 0) {
        CurrentAmount = other.CurrentAmount;
      }
      if (other.StockCode.Length != 0) {
        StockCode = other.StockCode;
      }
      if (other.LastPrice.Length != 0) {
        LastPrice = other.LastPrice;
      }
      if (other.IncomeBalance.Length != 0) {
        IncomeBalance = other.IncomeBalance;
      }
      if (other.CostPrice.Length != 0) {
        CostPrice = other.CostPrice;
      }
      if (other.MarketValue.Length != 0) {
        MarketValue = other.MarketValue;
      }
      if (other.MarketValueRate.Length != 0) {
        MarketValueRate = other.MarketValueRate;
      }
      if (other.IncomeRatio.Length != 0) {
        IncomeRatio = other.IncomeRatio;
      }
      if (other.DayCostPrice.Length != 0) {
        DayCostPrice = other.DayCostPrice;
      }
      if (other.DayInComeAmount.Length != 0) {
        DayInComeAmount = other.DayInComeAmount;
      }
      if (other.DayOutComeAmount.Length != 0) {
        DayOutComeAmount = other.DayOutComeAmount;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            StockName = input.ReadString();
            break;
          }
          case 18: {
            EnableAmount = input.ReadString();
            break;
          }
          case 26: {
            CurrentAmount = input.ReadString();
            break;
          }
          case 34: {
            StockCode = input.ReadString();
            break;
          }
          case 42: {
            LastPrice = input.ReadString();
            break;
          }
          case 50: {
            IncomeBalance = input.ReadString();
            break;
          }
          case 58: {
            CostPrice = input.ReadString();
            break;
          }
          case 66: {
            MarketValue = input.ReadString();
            break;
          }
          case 74: {
            MarketValueRate = input.ReadString();
            break;
          }
          case 82: {
            IncomeRatio = input.ReadString();
            break;
          }
          case 90: {
            DayCostPrice = input.ReadString();
            break;
          }
          case 98: {
            DayInComeAmount = input.ReadString();
            break;
          }
          case 106: {
            DayOutComeAmount = input.ReadString();
            break;
          }
        }
      }
    }

  }

}

#endregion Designer generated code
