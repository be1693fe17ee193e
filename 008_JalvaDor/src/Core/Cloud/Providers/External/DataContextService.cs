/*
 * Holds a shared string-keyed bag of arbitrary objects, and every method locks the dictionary
 * itself so that callers on different threads never see a half-finished change.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using JalvaDor.Contracts.Data.DataContext;


namespace Services
{
	[Export(typeof(IDataContextService))]
	internal sealed class DataContextService : IDataContextService
	{
		public DataContextService()
		{
		}

		private readonly Dictionary<string, object> m_DataContext = new Dictionary<string, object>();

		public void AddData(string key, object value, bool replaceIfPresent = false)
		{
			lock (m_DataContext)
			{
				// Without replaceIfPresent, Dictionary.Add throws ArgumentException on a duplicate
				// key, while the indexer overwrites the old value.
				if (replaceIfPresent)
					m_DataContext[key] = value;
				else
					m_DataContext.Add(key, value);
			}
		}

		public bool RemoveData(string key)
		{
			lock (m_DataContext)
			{
				return m_DataContext.Remove(key);
			}
		}

		public bool IsDataPresent(string key)
		{
			lock (m_DataContext)
			{
				return m_DataContext.ContainsKey(key);
			}
		}

		public object GetData(string key)
		{
			lock (m_DataContext)
			{
				// The indexer throws KeyNotFoundException for an absent key; TryGetData is the
				// non-throwing path.
				return m_DataContext[key];
			}
		}

		public bool TryGetData(string key, out object value)
		{
			lock (m_DataContext)
			{
				return m_DataContext.TryGetValue(key, out value);
			}
		}
	}
}
