/*
 * Holds an order-style request of six text fields and converts it to and from the protobuf binary
 * wire format. Parser and MergeFrom(CodedInputStream) read tags into the property setters and keep
 * any tag they do not recognise in _unknownFields. CalculateSize and WriteTo emit the non-empty
 * fields in field-number order, followed by the unknown ones. Cloning, merging, equality and
 * hashing all walk the same six fields plus the unknown set.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace GALMEZA.Service.Market.StockMarket.Model {

  /// <summary>
  /// All six fields are non-null strings that default to empty, and empty means absent on the wire.
  /// </summary>
  public sealed class StockEntrustRequest : pb::IMessage<StockEntrustRequest>
  {
    /// <summary>
    /// Shared parser whose factory creates a new empty request for each message it reads.
    /// </summary>
    private static readonly pb::MessageParser<StockEntrustRequest> _parser = new pb::MessageParser<StockEntrustRequest>(() => new StockEntrustRequest());
    /// <summary>
    /// Null until an unrecognised tag is read; it is written back after the known fields, so
    /// forwarding a request keeps that data.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<StockEntrustRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Index 45 in the reflection class's message list, and it must match the position of this
      // message in the schema behind that class.
      get { return global::GALMEZA.Service.Market.StockMarket.Model.RenvavanMarketDefineReflection.Descriptor.MessageTypes[45]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public StockEntrustRequest() {
    }

    /// <summary>
    /// Copies the six string references, which is enough because strings are immutable, and clones
    /// the unknown set so the two requests can be changed independently.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public StockEntrustRequest(StockEntrustRequest other) : this() {
      stockCode_ = other.stockCode_;
      entrustPrice_ = other.entrustPrice_;
      entrustAmount_ = other.entrustAmount_;
      entrustBs_ = other.entrustBs_;
      entrustType_ = other.entrustType_;
      exchangeType_ = other.exchangeType_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public StockEntrustRequest Clone() {
      return new StockEntrustRequest(this);
    }

    /// <summary>Field number for the "StockCode" field.</summary>
    public const int StockCodeFieldNumber = 1;
    private string stockCode_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string StockCode {
      get { return stockCode_; }
      set {
        // Passing null throws ArgumentNullException, as in every setter of this type; use an empty
        // string to mark a field as unset.
        stockCode_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "EntrustPrice" field.</summary>
    public const int EntrustPriceFieldNumber = 2;
    /// <summary>
    /// Price and amount are stored as text; nothing here validates them as numbers.
    /// </summary>
    private string entrustPrice_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string EntrustPrice {
      get { return entrustPrice_; }
      set {
        entrustPrice_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "EntrustAmount" field.</summary>
    public const int EntrustAmountFieldNumber = 3;
    private string entrustAmount_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string EntrustAmount {
      get { return entrustAmount_; }
      set {
        entrustAmount_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "EntrustBs" field.</summary>
    public const int EntrustBsFieldNumber = 4;
    private string entrustBs_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string EntrustBs {
      get { return entrustBs_; }
      set {
        entrustBs_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "EntrustType" field.</summary>
    public const int EntrustTypeFieldNumber = 5;
    private string entrustType_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string EntrustType {
      get { return entrustType_; }
      set {
        entrustType_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "ExchangeType" field.</summary>
    public const int ExchangeTypeFieldNumber = 6;
    private string exchangeType_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string ExchangeType {
      get { return exchangeType_; }
      set {
        exchangeType_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as StockEntrustRequest);
    }

    /// <summary>
    /// A null argument gives false and the same reference gives true; otherwise each of the six
    /// fields is compared by ordinal string value, and finally the unknown sets, where two nulls
    /// count as equal.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(StockEntrustRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (StockCode != other.StockCode) return false;
      if (EntrustPrice != other.EntrustPrice) return false;
      if (EntrustAmount != other.EntrustAmount) return false;
      if (EntrustBs != other.EntrustBs) return false;
      if (EntrustType != other.EntrustType) return false;
      if (ExchangeType != other.ExchangeType) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      // XORs the hashes of the non-empty fields into a seed of 1, so a request with no fields set
      // and no unknown fields hashes to 1, and equal requests always produce equal hashes.
      int hash = 1;
      if (StockCode.Length != 0) hash ^= StockCode.GetHashCode();
      if (EntrustPrice.Length != 0) hash ^= EntrustPrice.GetHashCode();
      if (EntrustAmount.Length != 0) hash ^= EntrustAmount.GetHashCode();
      if (EntrustBs.Length != 0) hash ^= EntrustBs.GetHashCode();
      if (EntrustType.Length != 0) hash ^= EntrustType.GetHashCode();
      if (ExchangeType.Length != 0) hash ^= ExchangeType.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    /// <summary>
    /// Each non-empty field is written as a single tag byte followed by a length-prefixed UTF-8
    /// string, and empty fields produce no bytes at all.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      if (StockCode.Length != 0) {
        // Tag 10 is (field 1 << 3) | 2, the length-delimited wire type; the tags rise by 8 per
        // field, ending at 50 for field 6.
        output.WriteRawTag(10);
        output.WriteString(StockCode);
      }
      if (EntrustPrice.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(EntrustPrice);
      }
      if (EntrustAmount.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(EntrustAmount);
      }
      if (EntrustBs.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(EntrustBs);
      }
      if (EntrustType.Length != 0) {
        output.WriteRawTag(42);
        output.WriteString(EntrustType);
      }
      if (ExchangeType.Length != 0) {
        output.WriteRawTag(50);
        output.WriteString(ExchangeType);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    /// <summary>
    /// Must match WriteTo exactly; for example, a request with only StockCode "ABC" and
    /// EntrustAmount "100" sizes to (1 + 1 + 3) + (1 + 1 + 3) = 10 bytes.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (StockCode.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(StockCode);
      }
      if (EntrustPrice.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(EntrustPrice);
      }
      if (EntrustAmount.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(EntrustAmount);
      }
      if (EntrustBs.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(EntrustBs);
      }
      if (EntrustType.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(EntrustType);
      }
      if (ExchangeType.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ExchangeType);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    /// <summary>
    /// Non-empty fields of other overwrite this request's values and empty ones leave them
    /// unchanged, so a merge cannot clear a field; a null argument does nothing.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(StockEntrustRequest other) {
      if (other == null) {
        return;
      }
      if (other.StockCode.Length != 0) {
        StockCode = other.StockCode;
      }
      if (other.EntrustPrice.Length != 0) {
        EntrustPrice = other.EntrustPrice;
      }
      if (other.EntrustAmount.Length != 0) {
        EntrustAmount = other.EntrustAmount;
      }
      if (other.EntrustBs.Length != 0) {
        EntrustBs = other.EntrustBs;
      }
      if (other.EntrustType.Length != 0) {
        EntrustType = other.EntrustType;
      }
      if (other.ExchangeType.Length != 0) {
        ExchangeType = other.ExchangeType;
      }
      // Combines both unknown sets instead of keeping only one.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Loops until ReadTag returns 0 at the end of input; a repeated field keeps its last value,
    /// and a field missing from the data keeps whatever value the request already had.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          // Unrecognised tags, including a known field number sent with an unexpected wire type,
          // are kept in _unknownFields rather than causing an error.
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            StockCode = input.ReadString();
            break;
          }
          case 18: {
            EntrustPrice = input.ReadString();
            break;
          }
          case 26: {
            EntrustAmount = input.ReadString();
            break;
          }
          case 34: {
            EntrustBs = input.ReadString();
            break;
          }
          case 42: {
            EntrustType = input.ReadString();
            break;
          }
          // Field 6 is the last known tag; a new field needs a case here and matching changes in
          // WriteTo, CalculateSize, both MergeFrom methods, Equals, GetHashCode and the copy
          // constructor.
          case 50: {
            ExchangeType = input.ReadString();
            break;
          }
        }
      }
    }
  }

}

#endregion Designer generated code
