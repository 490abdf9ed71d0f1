/*
 * Holds one record of twelve text fields and converts it to and from the protobuf binary wire
 * format. Input goes through Parser or MergeFrom(CodedInputStream), which sends each recognised
 * tag to a property setter and keeps any other tag in _unknownFields. Output goes through
 * CalculateSize and WriteTo, which visit the fields in field-number order, skip empty strings and
 * append the unknown fields last. Equals, GetHashCode, Clone and MergeFrom(other) cover the same
 * twelve fields plus the unknown set, so a field added to one must be added to all of them.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace GALMEZA.Service.Market.StockMarket.Model {

  /// <summary>
  /// Every field is a string that starts empty and cannot be set to null, so code that reads the
  /// properties needs no null check, and an empty string means the field is absent on the wire.
  /// </summary>
  public sealed class StockDeliverNotify : pb::IMessage<StockDeliverNotify>
  {
    /// <summary>
    /// One parser shared by all callers; its factory lambda builds a fresh empty message for each
    /// parse, which the parser then fills through MergeFrom.
    /// </summary>
    private static readonly pb::MessageParser<StockDeliverNotify> _parser = new pb::MessageParser<StockDeliverNotify>(() => new StockDeliverNotify());
    /// <summary>
    /// Holds fields read from the wire whose tags this type does not recognise. It stays null until
    /// the first such field arrives, and WriteTo writes it back out, so relaying a message keeps
    /// data this type cannot interpret.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<StockDeliverNotify> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Index 44 in the reflection class's message list; it has to stay aligned with the order of
      // messages in the schema that class was built from, or descriptor-based code such as JSON
      // formatting will describe the wrong type.
      get { return global::GALMEZA.Service.Market.StockMarket.Model.RenvavanMarketDefineReflection.Descriptor.MessageTypes[44]; }
    }

    /// <summary>
    /// Explicit interface member, so code that holds only an IMessage reaches the same static
    /// descriptor.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public StockDeliverNotify() {
    }

    /// <summary>
    /// Strings are immutable, so copying the references is enough for the twelve fields; the
    /// unknown field set is cloned so that a later merge into one message does not show up in the
    /// other.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public StockDeliverNotify(StockDeliverNotify other) : this() {
      fundAccount_ = other.fundAccount_;
      stockCode_ = other.stockCode_;
      stockName_ = other.stockName_;
      entrustbs_ = other.entrustbs_;
      businessPrice_ = other.businessPrice_;
      businessAmount_ = other.businessAmount_;
      businessDate_ = other.businessDate_;
      businessTime_ = other.businessTime_;
      exchangeType_ = other.exchangeType_;
      entrustStatus_ = other.entrustStatus_;
      clientId_ = other.clientId_;
      entrustNo_ = other.entrustNo_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    /// <summary>
    /// Returns an independent copy through the copy constructor above.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public StockDeliverNotify Clone() {
      return new StockDeliverNotify(this);
    }

    /// <summary>Field number for the "FundAccount" field.</summary>
    public const int FundAccountFieldNumber = 1;
    /// <summary>
    /// Wire field 1; because WriteTo skips empty strings, this default is never written and reads
    /// back as empty.
    /// </summary>
    private string fundAccount_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string FundAccount {
      get { return fundAccount_; }
      set {
        // Null throws ArgumentNullException; assign an empty string to clear the field instead.
        // Every property below follows the same rule.
        fundAccount_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "StockCode" field.</summary>
    public const int StockCodeFieldNumber = 2;
    private string stockCode_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string StockCode {
      get { return stockCode_; }
      set {
        stockCode_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "StockName" field.</summary>
    public const int StockNameFieldNumber = 3;
    private string stockName_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string StockName {
      get { return stockName_; }
      set {
        stockName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "Entrustbs" field.</summary>
    public const int EntrustbsFieldNumber = 4;
    private string entrustbs_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Entrustbs {
      get { return entrustbs_; }
      set {
        entrustbs_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "BusinessPrice" field.</summary>
    public const int BusinessPriceFieldNumber = 5;
    /// <summary>
    /// Price, amount, date and time are all carried as text; nothing in this type checks or parses
    /// their format.
    /// </summary>
    private string businessPrice_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string BusinessPrice {
      get { return businessPrice_; }
      set {
        businessPrice_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "BusinessAmount" field.</summary>
    public const int BusinessAmountFieldNumber = 6;
    private string businessAmount_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string BusinessAmount {
      get { return businessAmount_; }
      set {
        businessAmount_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "BusinessDate" field.</summary>
    public const int BusinessDateFieldNumber = 7;
    private string businessDate_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string BusinessDate {
      get { return businessDate_; }
      set {
        businessDate_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "BusinessTime" field.</summary>
    public const int BusinessTimeFieldNumber = 8;
    private string businessTime_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string BusinessTime {
      get { return businessTime_; }
      set {
        businessTime_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "ExchangeType" field.</summary>
    public const int ExchangeTypeFieldNumber = 9;
    private string exchangeType_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string ExchangeType {
      get { return exchangeType_; }
      set {
        exchangeType_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "EntrustStatus" field.</summary>
    public const int EntrustStatusFieldNumber = 10;
    private string entrustStatus_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string EntrustStatus {
      get { return entrustStatus_; }
      set {
        entrustStatus_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "ClientId" field.</summary>
    public const int ClientIdFieldNumber = 11;
    private string clientId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string ClientId {
      get { return clientId_; }
      set {
        clientId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "EntrustNo" field.</summary>
    public const int EntrustNoFieldNumber = 12;
    private string entrustNo_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string EntrustNo {
      get { return entrustNo_; }
      set {
        entrustNo_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>
    /// The 'as' cast turns any argument of another type into null, which the typed overload answers
    /// with false.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as StockDeliverNotify);
    }

    /// <summary>
    /// Same-reference messages return true before any field check; otherwise each field is compared
    /// by ordinal string value in field order, stopping at the first difference.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(StockDeliverNotify other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (FundAccount != other.FundAccount) return false;
      if (StockCode != other.StockCode) return false;
      if (StockName != other.StockName) return false;
      if (Entrustbs != other.Entrustbs) return false;
      if (BusinessPrice != other.BusinessPrice) return false;
      if (BusinessAmount != other.BusinessAmount) return false;
      if (BusinessDate != other.BusinessDate) return false;
      if (BusinessTime != other.BusinessTime) return false;
      if (ExchangeType != other.ExchangeType) return false;
      if (EntrustStatus != other.EntrustStatus) return false;
      if (ClientId != other.ClientId) return false;
      if (EntrustNo != other.EntrustNo) return false;
      // The static object.Equals treats two null sets as equal, so two messages that never
      // received unknown fields match here.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      // Starts at 1 and XORs in the hash of each non-empty field, so a message with only StockCode
      // set hashes to 1 ^ StockCode.GetHashCode(). Skipping empty strings keeps equal messages at
      // equal hashes. String hashes in .NET can differ between processes, so this value is not
      // meant to be stored.
      int hash = 1;
      if (FundAccount.Length != 0) hash ^= FundAccount.GetHashCode();
      if (StockCode.Length != 0) hash ^= StockCode.GetHashCode();
      if (StockName.Length != 0) hash ^= StockName.GetHashCode();
      if (Entrustbs.Length != 0) hash ^= Entrustbs.GetHashCode();
      if (BusinessPrice.Length != 0) hash ^= BusinessPrice.GetHashCode();
      if (BusinessAmount.Length != 0) hash ^= BusinessAmount.GetHashCode();
      if (BusinessDate.Length != 0) hash ^= BusinessDate.GetHashCode();
      if (BusinessTime.Length != 0) hash ^= BusinessTime.GetHashCode();
      if (ExchangeType.Length != 0) hash ^= ExchangeType.GetHashCode();
      if (EntrustStatus.Length != 0) hash ^= EntrustStatus.GetHashCode();
      if (ClientId.Length != 0) hash ^= ClientId.GetHashCode();
      if (EntrustNo.Length != 0) hash ^= EntrustNo.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      // Renders the message as JSON text for logging and debugging; it is not the binary format
      // WriteTo produces.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    /// <summary>
    /// Writes each non-empty field as a one-byte tag followed by a length-prefixed UTF-8 string, in
    /// ascending field-number order, then any unknown fields.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      if (FundAccount.Length != 0) {
        // Tag 10 is (field 1 << 3) | wire type 2, which marks a length-delimited value; each later
        // field adds 8, giving 18 for field 2 up to 98 for field 12.
        output.WriteRawTag(10);
        output.WriteString(FundAccount);
      }
      if (StockCode.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(StockCode);
      }
      if (StockName.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(StockName);
      }
      if (Entrustbs.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(Entrustbs);
      }
      if (BusinessPrice.Length != 0) {
        output.WriteRawTag(42);
        output.WriteString(BusinessPrice);
      }
      if (BusinessAmount.Length != 0) {
        output.WriteRawTag(50);
        output.WriteString(BusinessAmount);
      }
      if (BusinessDate.Length != 0) {
        output.WriteRawTag(58);
        output.WriteString(BusinessDate);
      }
      if (BusinessTime.Length != 0) {
        output.WriteRawTag(66);
        output.WriteString(BusinessTime);
      }
      if (ExchangeType.Length != 0) {
        output.WriteRawTag(74);
        output.WriteString(ExchangeType);
      }
      if (EntrustStatus.Length != 0) {
        output.WriteRawTag(82);
        output.WriteString(EntrustStatus);
      }
      if (ClientId.Length != 0) {
        output.WriteRawTag(90);
        output.WriteString(ClientId);
      }
      if (EntrustNo.Length != 0) {
        output.WriteRawTag(98);
        output.WriteString(EntrustNo);
      }
      // Unknown fields are emitted after all known ones, whatever position they had in the input.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    /// <summary>
    /// Has to agree byte for byte with WriteTo, because the library sizes its output buffers from
    /// this result; any change to a condition in one method needs the same change in the other.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (FundAccount.Length != 0) {
        // The 1 is the tag byte, since every tag here is at most 98 and fits in one varint byte;
        // ComputeStringSize adds the length prefix and the UTF-8 bytes, so "ABC" costs 1 + (1 + 3)
        // = 5 bytes.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(FundAccount);
      }
      if (StockCode.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(StockCode);
      }
      if (StockName.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(StockName);
      }
      if (Entrustbs.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Entrustbs);
      }
      if (BusinessPrice.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(BusinessPrice);
      }
      if (BusinessAmount.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(BusinessAmount);
      }
      if (BusinessDate.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(BusinessDate);
      }
      if (BusinessTime.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(BusinessTime);
      }
      if (ExchangeType.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ExchangeType);
      }
      if (EntrustStatus.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(EntrustStatus);
      }
      if (ClientId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ClientId);
      }
      if (EntrustNo.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(EntrustNo);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    /// <summary>
    /// A null argument is ignored. Only non-empty fields of other are copied, so a merge can set or
    /// overwrite a field but can never reset it to empty.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(StockDeliverNotify other) {
      if (other == null) {
        return;
      }
      if (other.FundAccount.Length != 0) {
        FundAccount = other.FundAccount;
      }
      if (other.StockCode.Length != 0) {
        StockCode = other.StockCode;
      }
      if (other.StockName.Length != 0) {
        StockName = other.StockName;
      }
      if (other.Entrustbs.Length != 0) {
        Entrustbs = other.Entrustbs;
      }
      if (other.BusinessPrice.Length != 0) {
        BusinessPrice = other.BusinessPrice;
      }
      if (other.BusinessAmount.Length != 0) {
        BusinessAmount = other.BusinessAmount;
      }
      if (other.BusinessDate.Length != 0) {
        BusinessDate = other.BusinessDate;
      }
      if (other.BusinessTime.Length != 0) {
        BusinessTime = other.BusinessTime;
      }
      if (other.ExchangeType.Length != 0) {
        ExchangeType = other.ExchangeType;
      }
      if (other.EntrustStatus.Length != 0) {
        EntrustStatus = other.EntrustStatus;
      }
      if (other.ClientId.Length != 0) {
        ClientId = other.ClientId;
      }
      if (other.EntrustNo.Length != 0) {
        EntrustNo = other.EntrustNo;
      }
      // Unknown fields from both messages are combined rather than replaced.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Reads tags until ReadTag returns 0 at the end of the input. A known tag assigns its
    /// property, so when a field appears twice the last value wins, and parsing into an existing
    /// message overwrites only the fields present in the data.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          // Any other tag is stored in _unknownFields instead of being rejected. This includes a
          // known field number sent with another wire type, since field 1 as a varint arrives as
          // tag 8, not 10.
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          // ReadString decodes the length-prefixed bytes as UTF-8 and never returns null, so the
          // setter's null check cannot fail here.
          case 10: {
            FundAccount = input.ReadString();
            break;
          }
          case 18: {
            StockCode = input.ReadString();
            break;
          }
          case 26: {
            StockName = input.ReadString();
            break;
          }
          case 34: {
            Entrustbs = input.ReadString();
            break;
          }
          case 42: {
            BusinessPrice = input.ReadString();
            break;
          }
          case 50: {
            BusinessAmount = input.ReadString();
            break;
          }
          case 58: {
            BusinessDate = input.ReadString();
            break;
          }
          case 66: {
            BusinessTime = input.ReadString();
            break;
          }
          case 74: {
            ExchangeType = input.ReadString();
            break;
          }
          case 82: {
            EntrustStatus = input.ReadString();
            break;
          }
          case 90: {
            ClientId = input.ReadString();
            break;
          }
          // Field 12 is the last known tag; adding a field means adding a case here and matching
          // branches in WriteTo, CalculateSize, both MergeFrom methods, Equals, GetHashCode and
          // the copy constructor.
          case 98: {
            EntrustNo = input.ReadString();
            break;
          }
        }
      }
    }
  }

}

#endregion Designer generated code
