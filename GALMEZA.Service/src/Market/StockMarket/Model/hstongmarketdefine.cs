/*
 * Defines four protobuf message classes: HqRealTimeQueryTenLevelRequest carries a security code
 * and a data type, and HqLevelListDataResponse carries a previous close price plus one nested
 * HqLevelDataListVO. That list object holds two ordered repeated collections of HqLevelDataVO
 * rows, one for ask and one for bid, plus a spread string, and each row holds four strings.
 * Writing recurses top-down (response, then list, then each row), and MergeFrom(CodedInputStream)
 * on the read side creates the nested objects on demand. Every field is a string, a message or a
 * repeated message, so no numeric value is checked or converted here.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace GALMEZA.Service.Market.StockMarket.Model {

/// <summary>
/// Request message with two string fields; both default to empty, and an empty value is never put
/// on the wire, so "empty" and "not sent" cannot be told apart after a round trip.
/// </summary>
public sealed class HqRealTimeQueryTenLevelRequest : pb::IMessage<HqRealTimeQueryTenLevelRequest>
{
  /// <summary>
  /// Shared parser whose factory builds a fresh instance for each parse, so parsed messages never
  /// share state with each other.
  /// </summary>
  private static readonly pb::MessageParser<HqRealTimeQueryTenLevelRequest> _parser = new pb::MessageParser<HqRealTimeQueryTenLevelRequest>(() => new HqRealTimeQueryTenLevelRequest());
  /// <summary>
  /// Holds wire fields whose tags this class does not recognise; it stays null until such a field
  /// is read, and it is written back out so unrecognised data survives a parse and re-serialise
  /// cycle.
  /// </summary>
  private pb::UnknownFieldSet _unknownFields;

  [global::System.Diagnostics.DebuggerNonUserCode]
  public static pb::MessageParser<HqRealTimeQueryTenLevelRequest> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCode]
  public static pbr::MessageDescriptor Descriptor {
    // Resolves the schema descriptor by its position (33) in the message list of the
    // RenvavanMarketDefineReflection file descriptor; each class in this file reads a different
    // index, 33 through 36.
    get { return RenvavanMarketDefineReflection.Descriptor.MessageTypes[33]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  public HqRealTimeQueryTenLevelRequest() {
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  public HqRealTimeQueryTenLevelRequest(HqRealTimeQueryTenLevelRequest other) : this() {
    securityCode_ = other.securityCode_;
    dataType_ = other.dataType_;
    // Strings are immutable, so copying the references is enough; only the unknown-field set needs
    // a real clone so that the two objects do not share it.
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  public HqRealTimeQueryTenLevelRequest Clone() {
    return new HqRealTimeQueryTenLevelRequest(this);
  }

  /// <summary>Field number for the "securityCode" field.</summary>
  public const int SecurityCodeFieldNumber = 1;
  /// <summary>
  /// Starts as empty rather than null, and the setter rejects null, so the Length checks in the
  /// methods below never need a null guard.
  /// </summary>
  private string securityCode_ = "";
  [global::System.Diagnostics.DebuggerNonUserCode]
  public string SecurityCode {
    get { return securityCode_; }
    set {
      // CheckNotNull throws ArgumentNullException for null; use an empty string to clear the
      // field.
      securityCode_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "dataType" field.</summary>
  public const int DataTypeFieldNumber = 2;
  private string dataType_ = "";
  [global::System.Diagnostics.DebuggerNonUserCode]
  public string DataType {
    get { return dataType_; }
    set {
      dataType_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  public override bool Equals(object other) {
    return Equals(other as HqRealTimeQueryTenLevelRequest);
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  public bool Equals(HqRealTimeQueryTenLevelRequest other) {
    // Null never equals an instance, and the reference check short-circuits the field comparison
    // when an object is compared with itself.
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    if (SecurityCode != other.SecurityCode) return false;
    if (DataType != other.DataType) return false;
    // Unknown fields take part in equality, so two messages with identical known fields can still
    // compare unequal if one carries extra wire data.
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  public override int GetHashCode() {
    int hash = 1;
    // Empty strings are skipped when hashing; this stays consistent with Equals because two empty
    // strings are equal and both leave the hash unchanged.
    if (SecurityCode.Length != 0) hash ^= SecurityCode.GetHashCode();
    if (DataType.Length != 0) hash ^= DataType.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  public override string ToString() {
    // Produces the JSON diagnostic form of the message for logging; it is not the binary wire
    // format written by WriteTo.
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  public void WriteTo(pb::CodedOutputStream output) {
    if (SecurityCode.Length != 0) {
      // Tag 10 is field number 1 shifted left three bits, combined with wire type 2
      // (length-delimited): 1<<3|2 = 10. Likewise, field 2 gives 18, field 3 gives 26 and field 4
      // gives 34.
      output.WriteRawTag(10);
      output.WriteString(SecurityCode);
    }
    if (DataType.Length != 0) {
      output.WriteRawTag(18);
      output.WriteString(DataType);
    }
    // Unknown fields are appended after the known ones, preserving anything read earlier that this
    // class could not interpret.
    if (_unknownFields != null) {
      _unknownFields.WriteTo(output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  public int CalculateSize() {
    int size = 0;
    if (SecurityCode.Length != 0) {
      // Each string costs one tag byte plus its length prefix and UTF-8 bytes; for example, a
      // six-character ASCII code needs 1 + (1 + 6) = 8 bytes. The conditions here must match
      // WriteTo exactly, or the computed size will disagree with the bytes written.
      size += 1 + pb::CodedOutputStream.ComputeStringSize(SecurityCode);
    }
    if (DataType.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(DataType);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  public void MergeFrom(HqRealTimeQueryTenLevelRequest other) {
    // Merging from null is a no-op rather than an error.
    if (other == null) {
      return;
    }
    // Only non-empty values overwrite, so merging a message whose field is empty leaves the
    // current value in place.
    if (other.SecurityCode.Length != 0) {
      SecurityCode = other.SecurityCode;
    }
    if (other.DataType.Length != 0) {
      DataType = other.DataType;
    }
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  public void MergeFrom(pb::CodedInputStream input) {
    uint tag;
    // ReadTag returns 0 at the end of the input (or at the end of an enclosing sub-message's
    // length), which ends the loop; if a tag repeats, the last value read wins for the string
    // fields.
    while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
        default:
          // Unrecognised tags are stored rather than skipped, so the data is kept and re-emitted
          // by WriteTo.
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
          break;
        case 10: {
          SecurityCode = input.ReadString();
          break;
        }
        case 18: {
          DataType = input.ReadString();
          break;
        }
      }
    }
  }
}

/// <summary>
/// Response message that pairs one optional nested HqLevelDataListVO with a previous close price
/// string.
/// </summary>
public sealed class HqLevelListDataResponse : pb::IMessage<HqLevelListDataResponse>
{
  private static readonly pb::MessageParser<HqLevelListDataResponse> _parser = new pb::MessageParser<HqLevelListDataResponse>(() => new HqLevelListDataResponse());
  private pb::UnknownFieldSet _unknownFields;

  [global::System.Diagnostics.DebuggerNonUserCode]
  public static pb::MessageParser<HqLevelListDataResponse> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCode]
  public static pbr::MessageDescriptor Descriptor {
    get { return RenvavanMarketDefineReflection.Descriptor.MessageTypes[34]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  public HqLevelListDataResponse() {
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  public HqLevelListDataResponse(HqLevelListDataResponse other) : this() {
    // The nested message is deep-cloned so that editing the copy's lists cannot change the
    // original; null stays null, meaning the field is absent.
    data_ = other.data_ != null ? other.data_.Clone() : null;
    preClosePrice_ = other.preClosePrice_;
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  public HqLevelListDataResponse Clone() {
    return new HqLevelListDataResponse(this);
  }

  /// <summary>Field number for the "data" field.</summary>
  public const int DataFieldNumber = 1;
  /// <summary>
  /// Unlike the string fields, this may be null, and null is the only way the code marks the nested
  /// message as not present.
  /// </summary>
  private HqLevelDataListVO data_;
  [global::System.Diagnostics.DebuggerNonUserCode]
  public HqLevelDataListVO Data {
    get { return data_; }
    set {
      // No null check is applied here, so assigning null clears the field and WriteTo will then
      // omit it.
      data_ = value;
    }
  }

  /// <summary>Field number for the "preClosePrice" field.</summary>
  public const int PreClosePriceFieldNumber = 2;
  private string preClosePrice_ = "";
  [global::System.Diagnostics.DebuggerNonUserCode]
  public string PreClosePrice {
    get { return preClosePrice_; }
    set {
      preClosePrice_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  public override bool Equals(object other) {
    return Equals(other as HqLevelListDataResponse);
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  public bool Equals(HqLevelListDataResponse other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // object.Equals handles the case where one or both sides are null before it falls back to the
    // nested message's own Equals.
    if (!object.Equals(Data, other.Data)) return false;
    if (PreClosePrice != other.PreClosePrice) return false;
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  public override int GetHashCode() {
    int hash = 1;
    // The nested hash is included only when a message is present; an empty but non-null
    // HqLevelDataListVO still changes the hash, just as it makes Equals differ from a null one.
    if (data_ != null) hash ^= Data.GetHashCode();
    if (PreClosePrice.Length != 0) hash ^= PreClosePrice.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  public override string ToString() {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  public void WriteTo(pb::CodedOutputStream output) {
    // A present nested message is written even if all of its own fields are empty; that produces
    // tag 10 followed by a zero length.
    if (data_ != null) {
      output.WriteRawTag(10);
      output.WriteMessage(Data);
    }
    if (PreClosePrice.Length != 0) {
      output.WriteRawTag(18);
      output.WriteString(PreClosePrice);
    }
    if (_unknownFields != null) {
      _unknownFields.WriteTo(output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  public int CalculateSize() {
    int size = 0;
    if (data_ != null) {
      // ComputeMessageSize covers the nested message's length prefix plus its own CalculateSize
      // result, so this recurses through the list and every row.
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(Data);
    }
    if (PreClosePrice.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(PreClosePrice);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  public void MergeFrom(HqLevelListDataResponse other) {
    if (other == null) {
      return;
    }
    if (other.data_ != null) {
      // An absent nested message is created before merging, so the result owns its own instance
      // instead of sharing other.Data.
      if (data_ == null) {
        Data = new HqLevelDataListVO();
      }
      // Merging is recursive: the lists inside are appended to and the spread string is
      // overwritten only if it is non-empty, as in HqLevelDataListVO.MergeFrom.
      Data.MergeFrom(other.Data);
    }
    if (other.PreClosePrice.Length != 0) {
      PreClosePrice = other.PreClosePrice;
    }
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  public void MergeFrom(pb::CodedInputStream input) {
    uint tag;
    while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
        default:
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
          break;
        case 10: {
          // If tag 10 appears more than once, the later occurrences merge into the existing nested
          // message rather than replacing it.
          if (data_ == null) {
            Data = new HqLevelDataListVO();
          }
          // ReadMessage reads the length prefix and limits the nested MergeFrom to that many
          // bytes, which is why the inner loop sees tag 0 at the sub-message's end.
          input.ReadMessage(Data);
          break;
        }
        case 18: {
          PreClosePrice = input.ReadString();
          break;
        }
      }
    }
  }
}

/// <summary>
/// Holds the ask and bid row lists in wire order, plus a spread string; the list fields are
/// read-only references, so callers change the contents but never swap the collections.
/// </summary>
public sealed class HqLevelDataListVO : pb::IMessage<HqLevelDataListVO>
{
  private static readonly pb::MessageParser<HqLevelDataListVO> _parser = new pb::MessageParser<HqLevelDataListVO>(() => new HqLevelDataListVO());
  private pb::UnknownFieldSet _unknownFields;

  [global::System.Diagnostics.DebuggerNonUserCode]
  public static pb::MessageParser<HqLevelDataListVO> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCode]
  public static pbr::MessageDescriptor Descriptor {
    get { return RenvavanMarketDefineReflection.Descriptor.MessageTypes[35]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  public HqLevelDataListVO() {
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  public HqLevelDataListVO(HqLevelDataListVO other) : this() {
    // Clone copies each list and, because the row type is a protobuf message, clones its elements,
    // so the new object shares no rows with the original.
    askLevelList_ = other.askLevelList_.Clone();
    bidLevelList_ = other.bidLevelList_.Clone();
    spreadLevel_ = other.spreadLevel_;
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  public HqLevelDataListVO Clone() {
    return new HqLevelDataListVO(this);
  }

  /// <summary>Field number for the "askLevelList" field.</summary>
  public const int AskLevelListFieldNumber = 1;
  /// <summary>
  /// The codec fixes tag 10 for every element, so each ask row is written as its own tag-10 entry
  /// rather than being packed into one.
  /// </summary>
  private static readonly pb::FieldCodec<HqLevelDataVO> _repeated_askLevelList_codec
      = pb::FieldCodec.ForMessage(10, HqLevelDataVO.Parser);
  /// <summary>
  /// Created once and never replaced, which is why Equals, GetHashCode and WriteTo use it without a
  /// null check.
  /// </summary>
  private readonly pbc::RepeatedField<HqLevelDataVO> askLevelList_ = new pbc::RepeatedField<HqLevelDataVO>();
  [global::System.Diagnostics.DebuggerNonUserCode]
  public pbc::RepeatedField<HqLevelDataVO> AskLevelList {
    get { return askLevelList_; }
  }

  /// <summary>Field number for the "bidLevelList" field.</summary>
  public const int BidLevelListFieldNumber = 2;
  private static readonly pb::FieldCodec<HqLevelDataVO> _repeated_bidLevelList_codec
      = pb::FieldCodec.ForMessage(18, HqLevelDataVO.Parser);
  private readonly pbc::RepeatedField<HqLevelDataVO> bidLevelList_ = new pbc::RepeatedField<HqLevelDataVO>();
  [global::System.Diagnostics.DebuggerNonUserCode]
  public pbc::RepeatedField<HqLevelDataVO> BidLevelList {
    get { return bidLevelList_; }
  }

  /// <summary>Field number for the "spreadLevel" field.</summary>
  public const int SpreadLevelFieldNumber = 3;
  private string spreadLevel_ = "";
  [global::System.Diagnostics.DebuggerNonUserCode]
  public string SpreadLevel {
    get { return spreadLevel_; }
    set {
      spreadLevel_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  public override bool Equals(object other) {
    return Equals(other as HqLevelDataListVO);
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  public bool Equals(HqLevelDataListVO other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // List equality is element by element and in order, so the same rows in a different order make
    // the messages unequal.
    if(!askLevelList_.Equals(other.askLevelList_)) return false;
    if(!bidLevelList_.Equals(other.bidLevelList_)) return false;
    if (SpreadLevel != other.SpreadLevel) return false;
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  public override int GetHashCode() {
    int hash = 1;
    // The lists are hashed unconditionally, since an empty list has a stable hash and Equals
    // always compares them.
    hash ^= askLevelList_.GetHashCode();
    hash ^= bidLevelList_.GetHashCode();
    if (SpreadLevel.Length != 0) hash ^= SpreadLevel.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  public override string ToString() {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  public void WriteTo(pb::CodedOutputStream output) {
    // An empty list writes nothing; otherwise each row is written with tag 10, then bid rows with
    // tag 18, so on the wire all ask rows come before all bid rows.
    askLevelList_.WriteTo(output, _repeated_askLevelList_codec);
    bidLevelList_.WriteTo(output, _repeated_bidLevelList_codec);
    if (SpreadLevel.Length != 0) {
      output.WriteRawTag(26);
      output.WriteString(SpreadLevel);
    }
    if (_unknownFields != null) {
      _unknownFields.WriteTo(output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  public int CalculateSize() {
    int size = 0;
    // The codec adds one tag byte plus the length-prefixed size for each row; two ask rows of 12
    // bytes each give 2 × (1 + 1 + 12) = 28 bytes.
    size += askLevelList_.CalculateSize(_repeated_askLevelList_codec);
    size += bidLevelList_.CalculateSize(_repeated_bidLevelList_codec);
    if (SpreadLevel.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(SpreadLevel);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  public void MergeFrom(HqLevelDataListVO other) {
    if (other == null) {
      return;
    }
    // Lists are appended, not replaced, so merging two objects with three ask rows each leaves six
    // ask rows.
    askLevelList_.Add(other.askLevelList_);
    bidLevelList_.Add(other.bidLevelList_);
    if (other.SpreadLevel.Length != 0) {
      SpreadLevel = other.SpreadLevel;
    }
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  public void MergeFrom(pb::CodedInputStream input) {
    uint tag;
    while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
        default:
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
          break;
        case 10: {
          // Each tag-10 occurrence adds one parsed row to the end of the ask list, so the order in
          // the list follows the order on the wire.
          askLevelList_.AddEntriesFrom(input, _repeated_askLevelList_codec);
          break;
        }
        case 18: {
          bidLevelList_.AddEntriesFrom(input, _repeated_bidLevelList_codec);
          break;
        }
        // Tag 26 is field 3; a repeated spread value simply overwrites the previous one.
        case 26: {
          SpreadLevel = input.ReadString();
          break;
        }
      }
    }
  }
}

/// <summary>
/// One row of a level list with four string fields; its field numbers 1 to 4 map to tags 10, 18, 26
/// and 34.
/// </summary>
public sealed class HqLevelDataVO : pb::IMessage<HqLevelDataVO>
{
  private static readonly pb::MessageParser<HqLevelDataVO> _parser = new pb::MessageParser<HqLevelDataVO>(() => new HqLevelDataVO());
  private pb::UnknownFieldSet _unknownFields;

  [global::System.Diagnostics.DebuggerNonUserCode]
  public static pb::MessageParser<HqLevelDataVO> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCode]
  public static pbr::MessageDescriptor Descriptor {
    get { return RenvavanMarketDefineReflection.Descriptor.MessageTypes[36]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  public HqLevelDataVO() {
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  public HqLevelDataVO(HqLevelDataVO other) : this() {
    // All four fields are immutable strings, so copying the references gives a fully independent
    // copy apart from the unknown-field set.
    priceLevel_ = other.priceLevel_;
    numberOfOrders_ = other.numberOfOrders_;
    price_ = other.price_;
    aggregateQuantity_ = other.aggregateQuantity_;
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  public HqLevelDataVO Clone() {
    return new HqLevelDataVO(this);
  }

  /// <summary>Field number for the "priceLevel" field.</summary>
  public const int PriceLevelFieldNumber = 1;
  /// <summary>
  /// Held as text, like the three fields after it, so any numeric meaning is left to code that
  /// reads the row.
  /// </summary>
  private string priceLevel_ = "";
  [global::System.Diagnostics.DebuggerNonUserCode]
  public string PriceLevel {
    get { return priceLevel_; }
    set {
      priceLevel_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "numberOfOrders" field.</summary>
  public const int NumberOfOrdersFieldNumber = 2;
  private string numberOfOrders_ = "";
  [global::System.Diagnostics.DebuggerNonUserCode]
  public string NumberOfOrders {
    get { return numberOfOrders_; }
    set {
      numberOfOrders_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "price" field.</summary>
  public const int PriceFieldNumber = 3;
  private string price_ = "";
  [global::System.Diagnostics.DebuggerNonUserCode]
  public string Price {
    get { return price_; }
    set {
      price_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "aggregateQuantity" field.</summary>
  public const int AggregateQuantityFieldNumber = 4;
  private string aggregateQuantity_ = "";
  [global::System.Diagnostics.DebuggerNonUserCode]
  public string AggregateQuantity {
    get { return aggregateQuantity_; }
    set {
      aggregateQuantity_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  public override bool Equals(object other) {
    return Equals(other as HqLevelDataVO);
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  public bool Equals(HqLevelDataVO other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // All four strings must match exactly, so text that represents the same number in a different
    // form counts as a different row.
    if (PriceLevel != other.PriceLevel) return false;
    if (NumberOfOrders != other.NumberOfOrders) return false;
    if (Price != other.Price) return false;
    if (AggregateQuantity != other.AggregateQuantity) return false;
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  public override int GetHashCode() {
    // XORing the four string hashes means that swapping two equal-hashing values between fields
    // yields the same hash; Equals still tells the rows apart.
    int hash = 1;
    if (PriceLevel.Length != 0) hash ^= PriceLevel.GetHashCode();
    if (NumberOfOrders.Length != 0) hash ^= NumberOfOrders.GetHashCode();
    if (Price.Length != 0) hash ^= Price.GetHashCode();
    if (AggregateQuantity.Length != 0) hash ^= AggregateQuantity.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  public override string ToString() {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  public void WriteTo(pb::CodedOutputStream output) {
    // Fields are written in ascending field-number order, and empty ones are left out entirely.
    if (PriceLevel.Length != 0) {
      output.WriteRawTag(10);
      output.WriteString(PriceLevel);
    }
    if (NumberOfOrders.Length != 0) {
      output.WriteRawTag(18);
      output.WriteString(NumberOfOrders);
    }
    if (Price.Length != 0) {
      output.WriteRawTag(26);
      output.WriteString(Price);
    }
    if (AggregateQuantity.Length != 0) {
      // Tag 34 is field 4 with wire type 2: 4<<3|2 = 34.
      output.WriteRawTag(34);
      output.WriteString(AggregateQuantity);
    }
    if (_unknownFields != null) {
      _unknownFields.WriteTo(output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  public int CalculateSize() {
    int size = 0;
    // A row with all four fields empty and no unknown fields has size 0, which is why the list
    // codec still counts its tag and zero-length prefix for such a row.
    if (PriceLevel.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(PriceLevel);
    }
    if (NumberOfOrders.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(NumberOfOrders);
    }
    if (Price.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(Price);
    }
    if (AggregateQuantity.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(AggregateQuantity);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  public void MergeFrom(HqLevelDataVO other) {
    if (other == null) {
      return;
    }
    // Each of the four fields is overwritten only by a non-empty value, so a partial row merged in
    // fills only the fields it carries.
    if (other.PriceLevel.Length != 0) {
      PriceLevel = other.PriceLevel;
    }
    if (other.NumberOfOrders.Length != 0) {
      NumberOfOrders = other.NumberOfOrders;
    }
    if (other.Price.Length != 0) {
      Price = other.Price;
    }
    if (other.AggregateQuantity.Length != 0) {
      AggregateQuantity = other.AggregateQuantity;
    }
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  public void MergeFrom(pb::CodedInputStream input) {
    uint tag;
    // Reads until the enclosing length limit or end of input; fields may appear in any order on
    // the wire, and the switch handles each tag independently.
    while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
        default:
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
          break;
        case 10: {
          PriceLevel = input.ReadString();
          break;
        }
        case 18: {
          NumberOfOrders = input.ReadString();
          break;
        }
        case 26: {
          Price = input.ReadString();
          break;
        }
        // Field 4 is the last known tag; any higher field number falls to the default branch and
        // is preserved as an unknown field.
        case 34: {
          AggregateQuantity = input.ReadString();
          break;
        }
      }
    }
  }
}

}

#endregion Designer generated code
