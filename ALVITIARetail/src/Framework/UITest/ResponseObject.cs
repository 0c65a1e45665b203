/*
 * Defines the JSON shapes of the UI test protocol: ProtocolMessage carries an id and a message
 * text in, and ResponseObject carries error and message text out. Serialize keeps one cached JSON
 * string per type code in a static dictionary shared by all instances. It reuses that string only
 * while the stored content code still matches the current one; otherwise it serializes again and
 * overwrites the entry.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Newtonsoft.Json;

namespace Framework.UITest {
  public class ProtocolMessage {
    public static int MessageCounter = 0;

    [JsonProperty("message_id")]
    public long ID { get; set; }

    [JsonProperty("message")]
    public string Message { get; set; }
  }

  public class ResponseObject {
    private readonly long typeCode = 0L;

    // ========================================================================== //

    public ResponseObject() {}

    public ResponseObject(long typeCode)
      => this.typeCode = typeCode;

    // ========================================================================== //

    [JsonProperty("error")]
    public string Error { get; set; } = string.Empty;

    [JsonProperty("message")]
    public string Message { get; set; } = string.Empty;

    // ========================================================================== //

    public virtual string GetContentCode()
      => $"{(Error ?? string.Empty).GetHashCode()}_{(Message ?? string.Empty).GetHashCode()}";

    /// <summary>
    /// A non-zero type code given to the constructor wins; otherwise the code is a 17/31 hash of
    /// Error and Message, wrapped by unchecked on overflow, so two uncoded objects with equal text
    /// share one cache slot.
    /// </summary>
    public virtual long GetTypeCode() {
      if (typeCode != 0L)
        return typeCode;
      unchecked {
        int hash = 17;
        hash = hash * 31 + (Error ?? string.Empty).GetHashCode();
        hash = hash * 31 + (Message ?? string.Empty).GetHashCode();
        return hash;
      }
    }

    private static readonly Dictionary<long, (string contentCode, string response)> cacheSerialized
      = new Dictionary<long, (string, string)>();

    public string Serialize() {
      long typeCode = GetTypeCode();
      string contentCode = GetContentCode();
      // A hit whose content code differs means the text changed since caching, so it falls through
      // to a fresh serialization that replaces the entry.
      if (cacheSerialized.TryGetValue(typeCode, out var item)) {
        var (cc, r) = item;
        if (contentCode == cc) {
          Log.Debug($"[SERIALIZE] RE-USE: typeCode: {typeCode} => contentCode hash: {contentCode.GetHashCode()}");
          return r;
        }
        else {
          Log.Debug($"[SERIALIZE] OUTDATED: typeCode: {typeCode} => contentCode hash: {contentCode.GetHashCode()} vs {cc.GetHashCode()}");
        }
      }
      string result = this.ToJson();
      // save
      cacheSerialized[typeCode] = (contentCode, result);
      Log.Debug($"[SERIALIZE] SAVE: typeCode: {typeCode} => contentCode hash: {contentCode.GetHashCode()}");
      return result;
    }
  }
}
