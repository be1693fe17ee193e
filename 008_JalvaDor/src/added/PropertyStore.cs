// Missing from the first commit: the property store types PropertyStoreService builds on (the dictionary adapters,
// the store and the bag that says where it is saved) and a small property-list (plist) reader and writer.
// Both PlistType values are written as XML property lists, the one format its reader and writer share.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using JalvaDor.Contracts.Data.Properties;

namespace Services
{
    /// <summary>Where a property store lives: its service, type, disk and file name.</summary>
    internal sealed class PropertyBag
    {
        public PropertyStoreService Service;
        public PropertyStoreType Type;
        public string DiskName;
        public string FileName;

        public void Attach(PropertyStoreService service) => Service = service;
        public void Attach(PropertyStoreType type) => Type = type;
        public void Attach(string diskName) => DiskName = diskName;
        public void AttachName(string fileName) => FileName = fileName;
    }

    /// <summary>A property dictionary over any string-keyed dictionary, with the typed getters.</summary>
    internal class PropertyStoreDictionaryAdapter : IPropertyStoreDictionary
    {
        internal readonly IDictionary<string, object> Inner;
        readonly object _syncRoot = new object();

        public PropertyStoreDictionaryAdapter(IDictionary<string, object> inner) { Inner = inner; }

        T? Get<T>(string name, Func<object, T> convert) where T : struct
        {
            if (!Inner.TryGetValue(name, out var value) || value == null) return null;
            try { return convert(value); } catch { return null; }
        }

        public bool? GetBoolean(string n) => Get(n, v => Convert.ToBoolean(v, CultureInfo.InvariantCulture));
        public byte? GetByte(string n) => Get(n, v => Convert.ToByte(v, CultureInfo.InvariantCulture));
        public sbyte? GetSByte(string n) => Get(n, v => Convert.ToSByte(v, CultureInfo.InvariantCulture));
        public short? GetInt16(string n) => Get(n, v => Convert.ToInt16(v, CultureInfo.InvariantCulture));
        public ushort? GetUInt16(string n) => Get(n, v => Convert.ToUInt16(v, CultureInfo.InvariantCulture));
        public int? GetInt32(string n) => Get(n, v => Convert.ToInt32(v, CultureInfo.InvariantCulture));
        public uint? GetUInt32(string n) => Get(n, v => Convert.ToUInt32(v, CultureInfo.InvariantCulture));
        public long? GetInt64(string n) => Get(n, v => Convert.ToInt64(v, CultureInfo.InvariantCulture));
        public ulong? GetUInt64(string n) => Get(n, v => Convert.ToUInt64(v, CultureInfo.InvariantCulture));
        public double? GetDouble(string n) => Get(n, v => Convert.ToDouble(v, CultureInfo.InvariantCulture));
        public float? GetSingle(string n) => Get(n, v => Convert.ToSingle(v, CultureInfo.InvariantCulture));
        public DateTime? GetDateTime(string n) => Get(n, v => Convert.ToDateTime(v, CultureInfo.InvariantCulture));
        public string GetString(string n) => Inner.TryGetValue(n, out var v) && v != null ? Convert.ToString(v, CultureInfo.InvariantCulture) : null;

        public IPropertyStoreDictionary GetDictionary(string n) =>
            Inner.TryGetValue(n, out var v) && v is IDictionary<string, object> d ? new PropertyStoreDictionaryAdapter(d) : null;

        public object this[string key] { get => Inner[key]; set => Inner[key] = value; }
        public ICollection<string> Keys => Inner.Keys;
        public ICollection<object> Values => Inner.Values;
        public int Count => Inner.Count;
        public bool IsReadOnly => false;
        public void Add(string key, object value) => Inner.Add(key, value);
        public void Add(KeyValuePair<string, object> item) => Inner.Add(item);
        public void Clear() => Inner.Clear();
        public bool Contains(KeyValuePair<string, object> item) => Inner.Contains(item);
        public bool ContainsKey(string key) => Inner.ContainsKey(key);
        public void CopyTo(KeyValuePair<string, object>[] array, int index) => Inner.CopyTo(array, index);
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => Inner.GetEnumerator();
        public bool Remove(string key) => Inner.Remove(key);
        public bool Remove(KeyValuePair<string, object> item) => Inner.Remove(item);
        public bool TryGetValue(string key, out object value) => Inner.TryGetValue(key, out value);

        object IDictionary.this[object key] { get => Inner.TryGetValue((string)key, out var v) ? v : null; set => Inner[(string)key] = value; }
        ICollection IDictionary.Keys => Inner.Keys.ToArray();
        ICollection IDictionary.Values => Inner.Values.ToArray();
        bool IDictionary.IsFixedSize => false;
        bool ICollection.IsSynchronized => false;
        object ICollection.SyncRoot => _syncRoot;
        void IDictionary.Add(object key, object value) => Inner.Add((string)key, value);
        bool IDictionary.Contains(object key) => key is string s && Inner.ContainsKey(s);
        void IDictionary.Remove(object key) => Inner.Remove((string)key);
        IDictionaryEnumerator IDictionary.GetEnumerator() => ((IDictionary)Inner.ToDictionary(p => (object)p.Key, p => p.Value)).GetEnumerator();
        void ICollection.CopyTo(Array array, int index) => ((ICollection)Inner.ToArray()).CopyTo(array, index);
        IEnumerator IEnumerable.GetEnumerator() => Inner.GetEnumerator();
    }

    /// <summary>A property store: empty when created, or read from a file; it saves back where its bag says.</summary>
    internal sealed class EmptyPropertyStore : PropertyStoreDictionaryAdapter, IPropertyStore
    {
        readonly PropertyBag _options;

        public EmptyPropertyStore(PropertyBag options) : base(new Dictionary<string, object>(StringComparer.Ordinal)) { _options = options; }

        public EmptyPropertyStore(PropertyStoreDictionaryAdapter items, PropertyBag options) : base(items.Inner) { _options = options; }

        public bool CanSave => _options?.Service != null;

        public void Save()
        {
            if (!CanSave) throw new NotSupportedException("This property store is not bound to a file.");
            _options.Service.Save(this, _options.DiskName, _options.FileName, _options.Type);
        }
    }

    /// <summary>A string-keyed copy of a dictionary with keys of another type.</summary>
    internal sealed class StringKeyDictionaryAdapter<TKey> : Dictionary<string, object>
    {
        public StringKeyDictionaryAdapter(IDictionary<object, object> source) : base(StringComparer.Ordinal)
        {
            foreach (var pair in source) this[Convert.ToString(pair.Key, CultureInfo.InvariantCulture)] = pair.Value;
        }
    }
}

namespace PropertyList
{
    internal enum PlistType { Binary, Xml }

    /// <summary>Reads and writes property lists: dict, array, string, integer, real, true/false, date, data.</summary>
    internal static class Plist
    {
        public static object ReadPlist(Stream stream, PlistType type)
        {
            var root = XDocument.Load(stream).Root;
            var first = root?.Elements().FirstOrDefault();
            return first == null ? new Dictionary<string, object>(StringComparer.Ordinal) : Read(first);
        }

        static object Read(XElement e)
        {
            switch (e.Name.LocalName)
            {
                case "dict":
                    var dict = new Dictionary<string, object>(StringComparer.Ordinal);
                    var nodes = e.Elements().ToArray();
                    for (int i = 0; i + 1 < nodes.Length; i += 2) dict[nodes[i].Value] = Read(nodes[i + 1]);
                    return dict;
                case "array": return e.Elements().Select(Read).ToList();
                case "integer": return long.Parse(e.Value, CultureInfo.InvariantCulture);
                case "real": return double.Parse(e.Value, CultureInfo.InvariantCulture);
                case "true": return true;
                case "false": return false;
                case "date": return DateTime.Parse(e.Value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
                case "data": return Convert.FromBase64String(e.Value);
                default: return e.Value;
            }
        }

        public static void WriteXml(IDictionary value, Stream stream) =>
            new XDocument(new XElement("plist", new XAttribute("version", "1.0"), Write(value))).Save(stream);

        public static void WriteBinary(IDictionary value, Stream stream) => WriteXml(value, stream);

        static XElement Write(object value)
        {
            switch (value)
            {
                case null: return new XElement("string");
                case string s: return new XElement("string", s);
                case bool b: return new XElement(b ? "true" : "false");
                case DateTime d: return new XElement("date", d.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture));
                case byte[] data: return new XElement("data", Convert.ToBase64String(data));
                case float _: case double _: case decimal _: return new XElement("real", Convert.ToString(value, CultureInfo.InvariantCulture));
                case IDictionary dict:
                    var e = new XElement("dict");
                    foreach (DictionaryEntry pair in dict) e.Add(new XElement("key", pair.Key), Write(pair.Value));
                    return e;
                case IEnumerable list: return new XElement("array", list.Cast<object>().Select(Write));
                case IConvertible _: return new XElement("integer", Convert.ToString(value, CultureInfo.InvariantCulture));
                default: return new XElement("string", value.ToString());
            }
        }
    }
}
