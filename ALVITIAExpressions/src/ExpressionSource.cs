/*
 * Describes where a piece of expression code came from: a code table row, a test, a page hook, a
 * form event or a class method, plus the window it runs for. Identity is defined by
 * _combinedFields, so equality, hashing and ordering all read the same tuple. WriteJson emits the
 * set fields as one flat JSON object.
 */
using System;
using System.Collections.Immutable;

using Newtonsoft.Json;

using ALVITIA.Standard;
using ALVITIA.Crypto;

using Log = ALVITIA.Logging.Log;

namespace ALVITIA.Expressions
{
  /// <summary>
  /// A value type with public mutable fields, so each copy is changed independently. Two copies
  /// with the same identifying fields are equal even if their WindowContext or CodeModules differ,
  /// since neither of those is part of _combinedFields.
  /// </summary>
  public struct ExpressionSource : IComparable, IComparable<ExpressionSource>, IEquatable<ExpressionSource>
  {
    /// <summary>
    /// A source nothing is known of (no code row, test, hook or form).
    /// </summary>
    public static readonly ExpressionSource Unknown = default;

    public IBaseWindowHandle WindowContext;

    public string Description;

    public ImmutableArray<string> CodeModules;
    public string CodeTableName;
    public string CodeColumnName;
    public RowIdentifier CodeEntityId;

    public string TestName;
    public string TestBody;

    public Identifier HookPageName;
    public Identifier HookElementName;
    public Identifier HookEventName;

    public Identifier FormPageName;
    public Identifier FormEventName;
    public Identifier FormElementName;

    public string ClassName;
    public string MethodName;

    // not exhaustive list, just what we see as unique identifiers
    private (string Description, string CodeTableName, string CodeColumnName, RowIdentifier CodeEntityId, string TestName, string TestBody, Identifier HookPageName, (Identifier HookElementName, Identifier HookEventName, Identifier FormPageName, Identifier FormEventName, Identifier FormElementName, string ClassName, string MethodName) rest) _combinedFields =>
      (Description, CodeTableName, CodeColumnName, CodeEntityId, TestName, TestBody, HookPageName, (HookElementName, HookEventName, FormPageName, FormEventName, FormElementName, ClassName, MethodName));

    /// <summary>
    /// Writes only fields that are set: strings and identifiers when non-empty, and CodeEntityId
    /// when not 0, so Unknown writes {}. Keys are snake_case forms of the field names, and
    /// form_element_name comes before form_event_name. WindowContext and CodeModules are never
    /// written. The caller owns the writer and any surrounding JSON.
    /// </summary>
    internal void WriteJson(JsonTextWriter json)
    {
      json.WriteStartObject();
      if (!string.IsNullOrEmpty(Description))
      {
        json.WritePropertyName("description");
        json.WriteValue(Description);
      }

      if (!string.IsNullOrEmpty(CodeTableName))
      {
        json.WritePropertyName("code_table_name");
        json.WriteValue(CodeTableName);
      }

      if (!string.IsNullOrEmpty(CodeColumnName))
      {
        json.WritePropertyName("code_column_name");
        json.WriteValue(CodeColumnName);
      }

      if (CodeEntityId != 0)
      {
        json.WritePropertyName("code_entity_id");
        // Cast to object so the WriteValue(object) overload receives the RowIdentifier.
        json.WriteValue((object)CodeEntityId);
      }

      if (!string.IsNullOrEmpty(TestName))
      {
        json.WritePropertyName("test_name");
        json.WriteValue(TestName);
      }

      if (!string.IsNullOrEmpty(TestBody))
      {
        json.WritePropertyName("test_body");
        json.WriteValue(TestBody);
      }

      // Identifiers are converted to string both for the emptiness check and for the written
      // value.
      if (!string.IsNullOrEmpty((string)HookPageName))
      {
        json.WritePropertyName("hook_page_name");
        json.WriteValue((string)HookPageName);
      }

      if (!string.IsNullOrEmpty((string)HookElementName))
      {
        json.WritePropertyName("hook_element_name");
        json.WriteValue((string)HookElementName);
      }

      if (!string.IsNullOrEmpty((string)HookEventName))
      {
        json.WritePropertyName("hook_event_name");
        json.WriteValue((string)HookEventName);
      }

      if (!string.IsNullOrEmpty((string)FormPageName))
      {
        json.WritePropertyName("form_page_name");
        json.WriteValue((string)FormPageName);
      }

      if (!string.IsNullOrEmpty((string)FormElementName))
      {
        json.WritePropertyName("form_element_name");
        json.WriteValue((string)FormElementName);
      }

      if (!string.IsNullOrEmpty((string)FormEventName))
      {
        json.WritePropertyName("form_event_name");
        json.WriteValue((string)FormEventName);
      }

      if (!string.IsNullOrEmpty(ClassName))
      {
        json.WritePropertyName("class_name");
        json.WriteValue(ClassName);
      }

      if (!string.IsNullOrEmpty(MethodName))
      {
        json.WritePropertyName("method_name");
        json.WriteValue(MethodName);
      }
      json.WriteEndObject();
    }

    #region Operators

    /// <summary>
    /// The nested tuples are compared field by field with default equality, so strings compare
    /// ordinally and case matters.
    /// </summary>
    public override bool Equals(object obj)
    {
      if (obj is ExpressionSource)
      {
        var data = (ExpressionSource) obj;
        return _combinedFields.Equals(data._combinedFields);
      }
      return false;
    }

    // IEquatable interface for EXPressionSource
    public bool Equals(ExpressionSource other)
    {
      return _combinedFields.Equals(other._combinedFields);
    }

    // IEquatable interface for EXPressionSource
    public static bool Equals(ExpressionSource t1, ExpressionSource t2)
    {
      return t1._combinedFields.Equals(t2._combinedFields);
    }

    public override int GetHashCode()
    {
      return _combinedFields.GetHashCode();
    }

    /// <summary>
    /// Orders by the hash of _combinedFields only, not by any field value. Two different sources
    /// whose hashes are equal therefore compare as 0.
    /// </summary>
    public static int Compare(ExpressionSource t1, ExpressionSource t2)
    {
      var hash_code1 = t1._combinedFields.GetHashCode();
      var hash_code2 = t2._combinedFields.GetHashCode();
      if (hash_code1 > hash_code2)
      {
        return 1;
      }
      if (hash_code1 < hash_code2)
      {
        return -1;
      }
      return 0;
    }

    // IComparable interface for ExpressionSource
    public int CompareTo(object value)
    {
      // if value is null, return 
      if (value == null)
      {
        // Null sorts before any source.
        return 1;
      }

      if (!(value is ExpressionSource))
      {
        // A value of another type compares as 0 rather than throwing.
        return 0;
      }

      // The hash is widened to long, which leaves the result the same as comparing the two ints.
      long cast_data = ((ExpressionSource)value)._combinedFields.GetHashCode();
      var data_hash_code = _combinedFields.GetHashCode();

      if (data_hash_code > cast_data)
      {
        return 1;
      }

      if (data_hash_code < cast_data)
      {
        return -1;
      }

      return 0;
    }

    // IComparable<T> interface for ExpressionSource type value
    public int CompareTo(ExpressionSource value)
    {
      long cast_data = value._combinedFields.GetHashCode();
      var data_hash_code = _combinedFields.GetHashCode();

      if (data_hash_code > cast_data)
      {
        return 1;
      }

      if (data_hash_code < cast_data)
      {
        return -1;
      }

      return 0;
    }

    #endregion
  }
}
