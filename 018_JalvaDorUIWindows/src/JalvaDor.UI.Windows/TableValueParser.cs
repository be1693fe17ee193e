/*
 * Turns table cell text into typed property values and shows file-system node annotations as text.
 * AnnotationValueConverter is a one-way WPF converter that looks up its stored key in a node's
 * annotation map on each Convert call. TableValueParser keys a parser, a validity check built on
 * that parser and a matching default on the same type enum.
 */
using System;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Windows;

internal sealed class AnnotationValueConverter : System.Windows.Data.IValueConverter {
  /// <summary>
  /// Read on every Convert call, so the key should be set before the binding first converts; a
  /// later change affects only later conversions.
  /// </summary>
  private string annotationKey;
  public string GetAnnotationKey() {
    return this.annotationKey;
  }
  public void SetAnnotationKey(string key) {
    this.annotationKey = key;
  }
  /// <summary>
  /// A node of another type, a null map, a missing key and a null value all yield an empty string,
  /// so a bound cell shows blank instead of null.
  /// </summary>
  public object Convert(object node, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) {
    var file = node as JalvaDor.Contracts.Files.FileSystem.Provider.IFileSystemNode;
    if ((file == null) || (file.Annotations == null)) {
      return string.Empty;
    }

    object value;
    if (!file.Annotations.TryGetValue(this.GetAnnotationKey(), out value) || (value == null)) {
      return string.Empty;
    }

    return value.ToString();
  }

  public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) {
    throw new System.NotImplementedException();
  }
}

internal static class TableValueParser {
  /// <summary>
  /// Boolean and String are left out here, so IsValidOrUntyped accepts any text for them.
  /// </summary>
  public static bool IsTypedValue(JalvaDor.Contracts.Tables.Provider.TableEntityPropertyType type) {
    return type == JalvaDor.Contracts.Tables.Provider.TableEntityPropertyType.Int64
        || type == JalvaDor.Contracts.Tables.Provider.TableEntityPropertyType.Int32
        || type == JalvaDor.Contracts.Tables.Provider.TableEntityPropertyType.Guid
        || type == JalvaDor.Contracts.Tables.Provider.TableEntityPropertyType.Double
        || type == JalvaDor.Contracts.Tables.Provider.TableEntityPropertyType.DateTime;
  }

  public static bool IsBooleanType(JalvaDor.Contracts.Tables.Provider.TableEntityPropertyType type) {
    return type == JalvaDor.Contracts.Tables.Provider.TableEntityPropertyType.Boolean;
  }

  /// <summary>
  /// Returns true before parsing for untyped types, so a type outside TryParseValue's switch passes
  /// here instead of throwing.
  /// </summary>
  public static bool IsValidOrUntyped(JalvaDor.Contracts.Tables.Provider.TableEntityPropertyType type, string text) {
    object value;
    return !TableValueParser.IsTypedValue(type) || TableValueParser.TryParseValue(type, text, out value);
  }
  /// <summary>
  /// Parsing uses the current culture, and null text is treated as empty, so String always
  /// succeeds.
  /// </summary>
  public static bool TryParseValue(JalvaDor.Contracts.Tables.Provider.TableEntityPropertyType type, string text, out object value) {
    value = null;
    bool parsed = false;
    text = text ?? string.Empty;
    switch (type) {
    case JalvaDor.Contracts.Tables.Provider.TableEntityPropertyType.Boolean:
      bool flag;
      parsed = bool.TryParse(text, out flag);
      // A failed parse still leaves the type's default in value, e.g. Int32 text "abc" returns
      // false with value 0.
      value = flag;
      break;
    case JalvaDor.Contracts.Tables.Provider.TableEntityPropertyType.DateTime:
      System.DateTimeOffset dateTime;
      parsed = System.DateTimeOffset.TryParse(text, out dateTime);
      value = dateTime;
      break;
    case JalvaDor.Contracts.Tables.Provider.TableEntityPropertyType.Double:
      double @double;
      parsed = double.TryParse(text, out @double);
      value = @double;
      break;
    case JalvaDor.Contracts.Tables.Provider.TableEntityPropertyType.Guid:
      System.Guid guid;
      parsed = System.Guid.TryParse(text, out guid);
      value = guid;
      break;
    case JalvaDor.Contracts.Tables.Provider.TableEntityPropertyType.Int32:
      int @int;
      parsed = int.TryParse(text, out @int);
      value = @int;
      break;
    case JalvaDor.Contracts.Tables.Provider.TableEntityPropertyType.Int64:
      long @long;
      parsed = long.TryParse(text, out @long);
      value = @long;
      break;
    case JalvaDor.Contracts.Tables.Provider.TableEntityPropertyType.String:
      parsed = true;
      value = text;
      break;
    default:
      throw new System.ArgumentException(ResourceStrings.GetString(1711096250));
    }

    return parsed;
  }

  /// <summary>
  /// Boxed runtime types match TryParseValue's outputs (int, long, double, DateTimeOffset), so
  /// defaults and parsed values compare alike.
  /// </summary>
  public static object GetDefaultValue(JalvaDor.Contracts.Tables.Provider.TableEntityPropertyType type) {
    switch (type) {
    case JalvaDor.Contracts.Tables.Provider.TableEntityPropertyType.Boolean:
      return false;
    case JalvaDor.Contracts.Tables.Provider.TableEntityPropertyType.DateTime:
      // Not a constant: each call returns the current local time.
      return DateTimeOffset.Now;
    case JalvaDor.Contracts.Tables.Provider.TableEntityPropertyType.Double:
      return 0.0;
    case JalvaDor.Contracts.Tables.Provider.TableEntityPropertyType.Guid:
      return Guid.Empty;
    case JalvaDor.Contracts.Tables.Provider.TableEntityPropertyType.Int32:
      return 0;
    case JalvaDor.Contracts.Tables.Provider.TableEntityPropertyType.Int64:
      return 0L;
    case JalvaDor.Contracts.Tables.Provider.TableEntityPropertyType.String:
      return string.Empty;
    default:
      throw new System.ArgumentException(ResourceStrings.GetString(1711096250));
    }
  }
}
