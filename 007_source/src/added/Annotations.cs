// Missing from the first commit: written from its callers.
using System;
using System.Collections.Generic;

namespace JalvaDor.Contracts
{
    /// <summary>String-keyed bag of extra values attached to nodes, items and operation parameters.</summary>
    public class Annotations : Dictionary<string, object>
    {
        public Annotations() : base(StringComparer.Ordinal) { }

        public object SyncRoot { get; } = new object();

        public void SetAnnotation(string key, object value) => this[key] = value;

        public void RemoveKey(string key) => Remove(key);

        public bool GetFlag(string key) => TryGetValue(key, out var v) && v is bool b && b;

        public T GetValueOrDefault<T>(string key, T defaultValue = default(T)) => TryGetValue(key, out var v) && v is T t ? t : defaultValue;
        public object GetValue(string key) => TryGetValue(key, out var v) ? v : null;

        public void MergeWith(Annotations other)
        {
            if (other == null) return;
            foreach (var kv in other) this[kv.Key] = kv.Value;
        }
    }
}
