/*
 * Holds seventeen string-valued account figures as one Google.Protobuf message and implements the
 * IMessage contract, so instances can be parsed, serialized, cloned, merged and compared. Parser
 * creates an empty instance and fills it through MergeFrom(CodedInputStream). That method routes
 * each wire tag to the matching property and keeps unrecognized tags in _unknownFields. WriteTo
 * emits only non-empty strings in ascending field-number order, followed by any retained unknown
 * fields, and CalculateSize must predict that exact byte count. WriteTo, CalculateSize,
 * GetHashCode and MergeFrom(FundInfoVo) all treat the empty string as the unset value, so a
 * field's number, tag and size have to be changed together in every method.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace GALMEZA.Service.Market.StockMarket.Model {

  #region Messages

  /// <summary>
  /// Every member is keyed by field numbers 1 to 17, and the descriptor returned by Descriptor must
  /// list the same fields, because JSON formatting in ToString reads field names from it.
  /// </summary>
  public sealed class FundInfoVo : pb::IMessage<FundInfoVo>
  {

    /// <summary>
    /// Holds tags read by MergeFrom(CodedInputStream) that match no known field, so they survive a
    /// parse-and-write round trip. It stays null until such a tag is read, merged or cloned in.
    /// </summary>
    pb::UnknownFieldSet _unknownFields;
    
    public FundInfoVo() {
    }

    /// <summary>
    /// Copy constructor used by Clone. Strings can be assigned directly because .NET strings are
    /// immutable. The unknown-field set is the only member passed through a clone call instead of
    /// being assigned.
    /// </summary>
    public FundInfoVo(FundInfoVo other) : this() {
      incomeBalance_ = other.incomeBalance_;
      assetBalance_ = other.assetBalance_;
      enableBalance_ = other.enableBalance_;
      marketValue_ = other.marketValue_;
      gfFetchBalanceT_ = other.gfFetchBalanceT_;
      cashOnHold_ = other.cashOnHold_;
      frozenBalance_ = other.frozenBalance_;
      marginCall_ = other.marginCall_;
      marginValue_ = other.marginValue_;
      maxExposure_ = other.maxExposure_;
      fineIntegral_ = other.fineIntegral_;
      tradedayBalance_ = other.tradedayBalance_;
      loanValue_ = other.loanValue_;
      creditRatio_ = other.creditRatio_;
      loanLimit_ = other.loanLimit_;
      leftLoanValue_ = other.leftLoanValue_;
      marginRatio_ = other.marginRatio_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    /// <summary>
    /// The returned instance compares Equal to this one until either side is changed.
    /// </summary>
    public FundInfoVo Clone() {
      return new FundInfoVo(this);
    }

    /// <summary>Field number for the "income_balance" field.</summary>
    public const int IncomeBalanceFieldNumber = 1;
    /// <summary>
    /// Every field starts as the empty string, which serves as the unset value: it is never
    /// written, never added to the hash and never copied by MergeFrom(FundInfoVo).
    /// </summary>
    private string incomeBalance_ = "";
    public string IncomeBalance {
      get { return incomeBalance_; }
      set {
        // CheckNotNull throws ArgumentNullException for null, so the backing string is never null,
        // and the Length checks in the other methods rely on that. Assigning the empty string is
        // allowed and returns the field to its unset state.
        incomeBalance_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "asset_balance" field.</summary>
    public const int AssetBalanceFieldNumber = 2;
    private string assetBalance_ = "";
    public string AssetBalance {
      get { return assetBalance_; }
      set {
        assetBalance_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "enable_balance" field.</summary>
    public const int EnableBalanceFieldNumber = 3;
    private string enableBalance_ = "";
    public string EnableBalance {
      get { return enableBalance_; }
      set {
        enableBalance_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "market_value" field.</summary>
    public const int MarketValueFieldNumber = 4;
    private string marketValue_ = "";
    public string MarketValue {
      get { return marketValue_; }
      set {
        marketValue_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "gf_fetch_balance_t" field.</summary>
    public const int GfFetchBalanceTFieldNumber = 5;
    private string gfFetchBalanceT_ = "";
    public string GfFetchBalanceT {
      get { return gfFetchBalanceT_; }
      set {
        // Each of the seventeen string properties follows the same not-null rule and
        // empty-means-unset behaviour; only the field number and wire tag differ.
        gfFetchBalanceT_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "cash_on_hold" field.</summary>
    public const int CashOnHoldFieldNumber = 6;
    private string cashOnHold_ = "";
    public string CashOnHold {
      get { return cashOnHold_; }
      set {
        cashOnHold_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "frozen_balance" field.</summary>
    public const int FrozenBalanceFieldNumber = 7;
    private string frozenBalance_ = "";
    public string FrozenBalance {
      get { return frozenBalance_; }
      set {
        frozenBalance_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "margin_call" field.</summary>
    public const int MarginCallFieldNumber = 8;
    private string marginCall_ = "";
    public string MarginCall {
      get { return marginCall_; }
      set {
        marginCall_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "margin_value" field.</summary>
    public const int MarginValueFieldNumber = 9;
    private string marginValue_ = "";
    public string MarginValue {
      get { return marginValue_; }
      set {
        marginValue_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "max_exposure" field.</summary>
    public const int MaxExposureFieldNumber = 10;
    private string maxExposure_ = "";
    public string MaxExposure {
      get { return maxExposure_; }
      set {
        maxExposure_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "fine_integral" field.</summary>
    public const int FineIntegralFieldNumber = 11;
    private string fineIntegral_ = "";
    public string FineIntegral {
      get { return fineIntegral_; }
      set {
        fineIntegral_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "tradeday_balance" field.</summary>
    public const int TradedayBalanceFieldNumber = 12;
    private string tradedayBalance_ = "";
    public string TradedayBalance {
      get { return tradedayBalance_; }
      set {
        tradedayBalance_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "loan_value" field.</summary>
    public const int LoanValueFieldNumber = 13;
    private string loanValue_ = "";
    public string LoanValue {
      get { return loanValue_; }
      set {
        loanValue_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "credit_ratio" field.</summary>
    public const int CreditRatioFieldNumber = 14;
    private string creditRatio_ = "";
    public string CreditRatio {
      get { return creditRatio_; }
      set {
        creditRatio_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "loan_limit" field.</summary>
    public const int LoanLimitFieldNumber = 15;
    private string loanLimit_ = "";
    public string LoanLimit {
      get { return loanLimit_; }
      set {
        loanLimit_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "left_loan_value" field.</summary>
    public const int LeftLoanValueFieldNumber = 16;
    /// <summary>
    /// Field numbers 16 and 17 are above 15, so their tags need two bytes on the wire instead of
    /// one; WriteTo and CalculateSize both account for that.
    /// </summary>
    private string leftLoanValue_ = "";
    public string LeftLoanValue {
      get { return leftLoanValue_; }
      set {
        leftLoanValue_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "margin_ratio" field.</summary>
    public const int MarginRatioFieldNumber = 17;
    private string marginRatio_ = "";
    public string MarginRatio {
      get { return marginRatio_; }
      set {
        marginRatio_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>
    /// Shared parser whose factory supplies a fresh empty instance for each parse, which is then
    /// filled from the input.
    /// </summary>
    private static readonly pb::MessageParser<FundInfoVo> _parser = new pb::MessageParser<FundInfoVo>(() => new FundInfoVo());
    public static pb::MessageParser<FundInfoVo> Parser { get { return _parser; } }

    public static pbr::MessageDescriptor Descriptor {
      // Index 64 must be this message's position among the message types of the reflection class's
      // file descriptor. A mismatch would pair this class with another message's field metadata.
      get { return global::GALMEZA.Service.Market.StockMarket.Model.RenvavanMarketDefineReflection.Descriptor.MessageTypes[64]; }
    }

    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    /// <summary>
    /// The cast uses as, so null or an object of another type becomes null, and the typed overload
    /// then returns false.
    /// </summary>
    public override bool Equals(object other) {
      return Equals(other as FundInfoVo);
    }

    /// <summary>
    /// Compares field by field with ordinal string equality and then compares the unknown fields.
    /// Two messages with identical known fields but different retained unknown tags are therefore
    /// not equal.
    /// </summary>
    public bool Equals(FundInfoVo other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (IncomeBalance != other.IncomeBalance) return false;
      if (AssetBalance != other.AssetBalance) return false;
      if (EnableBalance != other.EnableBalance) return false;
      if (MarketValue != other.MarketValue) return false;
      if (GfFetchBalanceT != other.GfFetchBalanceT) return false;
      if (CashOnHold != other.CashOnHold) return false;
      if (FrozenBalance != other.FrozenBalance) return false;
      if (MarginCall != other.MarginCall) return false;
      if (MarginValue != other.MarginValue) return false;
      if (MaxExposure != other.MaxExposure) return false;
      if (FineIntegral != other.FineIntegral) return false;
      if (TradedayBalance != other.TradedayBalance) return false;
      if (LoanValue != other.LoanValue) return false;
      if (CreditRatio != other.CreditRatio) return false;
      if (LoanLimit != other.LoanLimit) return false;
      if (LeftLoanValue != other.LeftLoanValue) return false;
      if (MarginRatio != other.MarginRatio) return false;
      // Object.Equals also returns true when both unknown-field sets are null.
      return Equals(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Starts at 1 and XORs in the hash of each non-empty field. An empty field adds nothing, which
    /// keeps the result consistent with Equals. Example: with only IncomeBalance set to "5", the
    /// result is 1 ^ "5".GetHashCode().
    /// </summary>
    public override int GetHashCode() {
      int hash = 1;
      if (IncomeBalance.Length != 0) hash ^= IncomeBalance.GetHashCode();
      if (AssetBalance.Length != 0) hash ^= AssetBalance.GetHashCode();
      if (EnableBalance.Length != 0) hash ^= EnableBalance.GetHashCode();
      if (MarketValue.Length != 0) hash ^= MarketValue.GetHashCode();
      if (GfFetchBalanceT.Length != 0) hash ^= GfFetchBalanceT.GetHashCode();
      if (CashOnHold.Length != 0) hash ^= CashOnHold.GetHashCode();
      if (FrozenBalance.Length != 0) hash ^= FrozenBalance.GetHashCode();
      if (MarginCall.Length != 0) hash ^= MarginCall.GetHashCode();
      if (MarginValue.Length != 0) hash ^= MarginValue.GetHashCode();
      if (MaxExposure.Length != 0) hash ^= MaxExposure.GetHashCode();
      if (FineIntegral.Length != 0) hash ^= FineIntegral.GetHashCode();
      if (TradedayBalance.Length != 0) hash ^= TradedayBalance.GetHashCode();
      if (LoanValue.Length != 0) hash ^= LoanValue.GetHashCode();
      if (CreditRatio.Length != 0) hash ^= CreditRatio.GetHashCode();
      if (LoanLimit.Length != 0) hash ^= LoanLimit.GetHashCode();
      if (LeftLoanValue.Length != 0) hash ^= LeftLoanValue.GetHashCode();
      if (MarginRatio.Length != 0) hash ^= MarginRatio.GetHashCode();
      // Null-checked because the set exists only after unknown tags were read, merged or cloned
      // in.
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    /// <summary>
    /// Formats the message through JsonFormatter.ToDiagnosticString, which uses the field names
    /// from Descriptor.
    /// </summary>
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    /// <summary>
    /// Writes each non-empty field as a tag followed by a length-prefixed UTF-8 string, in
    /// field-number order. The tag is the field number shifted left by three, combined with wire
    /// type 2. For example, field 1 gives 1*8+2 = 10 and field 15 gives 15*8+2 = 122, and each fits
    /// in one varint byte.
    /// </summary>
    public void WriteTo(pb::CodedOutputStream output) {
      if (IncomeBalance.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(IncomeBalance);
      }
      if (AssetBalance.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(AssetBalance);
      }
      if (EnableBalance.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(EnableBalance);
      }
      if (MarketValue.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(MarketValue);
      }
      if (GfFetchBalanceT.Length != 0) {
        output.WriteRawTag(42);
        output.WriteString(GfFetchBalanceT);
      }
      if (CashOnHold.Length != 0) {
        output.WriteRawTag(50);
        output.WriteString(CashOnHold);
      }
      if (FrozenBalance.Length != 0) {
        output.WriteRawTag(58);
        output.WriteString(FrozenBalance);
      }
      if (MarginCall.Length != 0) {
        output.WriteRawTag(66);
        output.WriteString(MarginCall);
      }
      if (MarginValue.Length != 0) {
        output.WriteRawTag(74);
        output.WriteString(MarginValue);
      }
      if (MaxExposure.Length != 0) {
        output.WriteRawTag(82);
        output.WriteString(MaxExposure);
      }
      if (FineIntegral.Length != 0) {
        output.WriteRawTag(90);
        output.WriteString(FineIntegral);
      }
      if (TradedayBalance.Length != 0) {
        output.WriteRawTag(98);
        output.WriteString(TradedayBalance);
      }
      if (LoanValue.Length != 0) {
        output.WriteRawTag(106);
        output.WriteString(LoanValue);
      }
      if (CreditRatio.Length != 0) {
        output.WriteRawTag(114);
        output.WriteString(CreditRatio);
      }
      if (LoanLimit.Length != 0) {
        output.WriteRawTag(122);
        output.WriteString(LoanLimit);
      }
      if (LeftLoanValue.Length != 0) {
        // Field 16 gives 16*8+2 = 130, which needs more than seven bits. As a varint it becomes
        // 130 (low bits 2 plus the continuation bit) followed by 1. Field 17 likewise gives 138
        // followed by 1.
        output.WriteRawTag(130, 1);
        output.WriteString(LeftLoanValue);
      }
      if (MarginRatio.Length != 0) {
        output.WriteRawTag(138, 1);
        output.WriteString(MarginRatio);
      }
      // Unknown fields are written after all known fields, whatever order they arrived in.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    /// <summary>
    /// Must match the byte count WriteTo produces exactly. Each non-empty field costs its tag bytes
    /// plus ComputeStringSize, which covers the length prefix and the UTF-8 bytes of the string.
    /// </summary>
    public int CalculateSize() {
      int size = 0;
      if (IncomeBalance.Length != 0) {
        // Example: an IncomeBalance of "12.50" costs 1 tag byte + 1 length byte + 5 UTF-8 bytes =
        // 7.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(IncomeBalance);
      }
      if (AssetBalance.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(AssetBalance);
      }
      if (EnableBalance.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(EnableBalance);
      }
      if (MarketValue.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(MarketValue);
      }
      if (GfFetchBalanceT.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(GfFetchBalanceT);
      }
      if (CashOnHold.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(CashOnHold);
      }
      if (FrozenBalance.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(FrozenBalance);
      }
      if (MarginCall.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(MarginCall);
      }
      if (MarginValue.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(MarginValue);
      }
      if (MaxExposure.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(MaxExposure);
      }
      if (FineIntegral.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(FineIntegral);
      }
      if (TradedayBalance.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(TradedayBalance);
      }
      if (LoanValue.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(LoanValue);
      }
      if (CreditRatio.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(CreditRatio);
      }
      if (LoanLimit.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(LoanLimit);
      }
      if (LeftLoanValue.Length != 0) {
        // Two tag bytes here, matching the 130, 1 pair that WriteTo emits; field 17 below works
        // the same way with 138, 1.
        size += 2 + pb::CodedOutputStream.ComputeStringSize(LeftLoanValue);
      }
      if (MarginRatio.Length != 0) {
        size += 2 + pb::CodedOutputStream.ComputeStringSize(MarginRatio);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    /// <summary>
    /// Copies only the non-empty fields of other over this instance, so an empty string in other
    /// never clears a value here. A null other leaves this instance unchanged. Unknown fields from
    /// both instances are combined.
    /// </summary>
    public void MergeFrom(FundInfoVo other) {
      if (other == null) {
        return;
      }
      // A Length check is enough because the setters keep every property non-null.
      if (other.IncomeBalance.Length != 0) {
        IncomeBalance = other.IncomeBalance;
      }
      if (other.AssetBalance.Length != 0) {
        AssetBalance = other.AssetBalance;
      }
      if (other.EnableBalance.Length != 0) {
        EnableBalance = other.EnableBalance;
      }
      if (other.MarketValue.Length != 0) {
        MarketValue = other.MarketValue;
      }
      if (other.GfFetchBalanceT.Length != 0) {
        GfFetchBalanceT = other.GfFetchBalanceT;
      }
      if (other.CashOnHold.Length != 0) {
        CashOnHold = other.CashOnHold;
      }
      if (other.FrozenBalance.Length != 0) {
        FrozenBalance = other.FrozenBalance;
      }
      if (other.MarginCall.Length != 0) {
        MarginCall = other.MarginCall;
      }
      if (other.MarginValue.Length != 0) {
        MarginValue = other.MarginValue;
      }
      if (other.MaxExposure.Length != 0) {
        MaxExposure = other.MaxExposure;
      }
      if (other.FineIntegral.Length != 0) {
        FineIntegral = other.FineIntegral;
      }
      if (other.TradedayBalance.Length != 0) {
        TradedayBalance = other.TradedayBalance;
      }
      if (other.LoanValue.Length != 0) {
        LoanValue = other.LoanValue;
      }
      if (other.CreditRatio.Length != 0) {
        CreditRatio = other.CreditRatio;
      }
      if (other.LoanLimit.Length != 0) {
        LoanLimit = other.LoanLimit;
      }
      if (other.LeftLoanValue.Length != 0) {
        LeftLoanValue = other.LeftLoanValue;
      }
      if (other.MarginRatio.Length != 0) {
        MarginRatio = other.MarginRatio;
      }
      // The static helper returns the combined set, so its result is assigned back to
      // _unknownFields.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Reads tags until ReadTag returns 0 at the end of the input. Fields absent from the input
    /// keep their current values, so calling this on a filled instance merges the input into it
    /// rather than replacing it. A field that appears twice keeps the last value read.
    /// </summary>
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            // A tag not listed here, including a known field number sent with a wire type other
            // than 2, is stored in _unknownFields instead of causing an error.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            IncomeBalance = input.ReadString();
            break;
          }
          case 18: {
            AssetBalance = input.ReadString();
            break;
          }
          case 26: {
            EnableBalance = input.ReadString();
            break;
          }
          case 34: {
            MarketValue = input.ReadString();
            break;
          }
          case 42: {
            GfFetchBalanceT = input.ReadString();
            break;
          }
          case 50: {
            CashOnHold = input.ReadString();
            break;
          }
          case 58: {
            FrozenBalance = input.ReadString();
            break;
          }
          case 66: {
            MarginCall = input.ReadString();
            break;
          }
          case 74: {
            MarginValue = input.ReadString();
            break;
          }
          case 82: {
            MaxExposure = input.ReadString();
            break;
          }
          case 90: {
            FineIntegral = input.ReadString();
            break;
          }
          case 98: {
            TradedayBalance = input.ReadString();
            break;
          }
          case 106: {
            LoanValue = input.ReadString();
            break;
          }
          case 114: {
            CreditRatio = input.ReadString();
            break;
          }
          case 122: {
            LoanLimit = input.ReadString();
            break;
          }
          // ReadTag returns the whole decoded tag, so the two bytes 130, 1 written by WriteTo
          // arrive here as the single value 130. Field 17 arrives as 138 in the same way.
          case 130: {
            LeftLoanValue = input.ReadString();
            break;
          }
          case 138: {
            MarginRatio = input.ReadString();
            break;
          }
        }
      }
    }

  }

  #endregion
}

#endregion Designer generated code
