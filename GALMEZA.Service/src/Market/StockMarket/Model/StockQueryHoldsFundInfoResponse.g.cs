#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace GALMEZA.Service.Market.StockMarket.Model {

  /// <summary>
  ///查询持仓资金返回
  /// </summary>
  public sealed class StockQueryHoldsFundInfoResponse : pb::IMessage<StockQueryHoldsFundInfoResponse>
  {
    private static readonly pb::MessageParser<StockQueryHoldsFundInfoResponse> _parser = new pb::MessageParser<StockQueryHoldsFundInfoResponse>(() => new StockQueryHoldsFundInfoResponse());
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<StockQueryHoldsFundInfoResponse> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::GALMEZA.Service.Market.StockMarket.Model.RenvavanMarketDefineReflection.Descriptor.MessageTypes[66]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public StockQueryHoldsFundInfoResponse() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public StockQueryHoldsFundInfoResponse(StockQueryHoldsFundInfoResponse other) : this() {
      fundInfo_ = other.fundInfo_ != null ? other.fundInfo_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public StockQueryHoldsFundInfoResponse Clone() {
      return new StockQueryHoldsFundInfoResponse(this);
    }

    /// <summary>Field number for the "fundInfo" field.</summary>
    public const int FundInfoFieldNumber = 1;
    private global::GALMEZA.Service.Market.StockMarket.Model.FundInfoVo fundInfo_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::GALMEZA.Service.Market.StockMarket.Model.FundInfoVo FundInfo {
      get { return fundInfo_; }
      set {
        fundInfo_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as StockQueryHoldsFundInfoResponse);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(StockQueryHoldsFundInfoResponse other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (!object.Equals(FundInfo, other.FundInfo)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      if (fundInfo_ != null) hash ^= FundInfo.GetHashCode();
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
      if (fundInfo_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(FundInfo);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (fundInfo_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(FundInfo);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(StockQueryHoldsFundInfoResponse other) {
      if (other == null) {
        return;
      }
      if (other.fundInfo_ != null) {
        if (fundInfo_ == null) {
          FundInfo = new global::GALMEZA.Service.Market.StockMarket.Model.FundInfoVo();
        }
        FundInfo.MergeFrom(other.FundInfo);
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
            if (fundInfo_ == null) {
              FundInfo = new global::GALMEZA.Service.Market.StockMarket.Model.FundInfoVo();
            }
            input.ReadMessage(FundInfo);
            break;
          }
        }
      }
    }

  }

}

#endregion Designer generated code
