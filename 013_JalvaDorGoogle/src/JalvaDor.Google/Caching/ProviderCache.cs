/*
 * Caches providers by type name and then by project, and reuses a cached provider only while the
 * project's ETag matches the one stored when it was created. TryGetProvider does the whole lookup
 * under a lock on the instance. A null type name is looked up as the empty string. When the lookup
 * misses, or the ETag has changed, the derived class's CreateProvider builds a new provider and it
 * is stored. Projects are held in ConditionalWeakTable instances, so cached entries do not keep a
 * project alive.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using JalvaDor.Contracts.Projects;

abstract class ProviderCache<T> where T : class
{
	/// <summary>
	/// The outer key is the type name, and the inner table maps each project to a pair of the ETag
	/// at creation and the provider. It is created lazily on the first successful creation.
	/// </summary>
	Dictionary<string, ConditionalWeakTable<IProject, Tuple<string, T>>> m_PropertyCache;

	protected abstract T CreateProvider(IProject project, string assemblyQualifiedTypeName);

	T CreateAndCacheAppProperty(IProject project, string assemblyQualifiedTypeName)
	{
		var assocProperty = CreateProvider(project, assemblyQualifiedTypeName);
		// A null provider is not cached, so the next call tries to create it again.
		if (assocProperty == null)
			return null;

		// Maps null to the same key that TryGetProvider looks up with.
		if (assemblyQualifiedTypeName == null)
			assemblyQualifiedTypeName = string.Empty;

		if (m_PropertyCache == null)
			m_PropertyCache = new Dictionary<string, ConditionalWeakTable<IProject, Tuple<string, T>>>();

		ConditionalWeakTable<IProject, Tuple<string, T>> projectCache;

		if (!m_PropertyCache.TryGetValue(assemblyQualifiedTypeName, out projectCache))
		{
			projectCache = new ConditionalWeakTable<IProject, Tuple<string, T>>();
			m_PropertyCache.Add(assemblyQualifiedTypeName, projectCache);
		}

		Tuple<string, T> value;
		// ConditionalWeakTable.Add throws on an existing key, so an existing entry is kept as it
		// is.
		if (!projectCache.TryGetValue(project, out value))
		{
			value = new Tuple<string, T>(project.ETag, assocProperty);
			projectCache.Add(project, value);
		}

		return assocProperty;
	}

	public bool TryGetProvider2(IProject project, out T value)
	{
		// A null type name makes this read the empty-string bucket.
		return TryGetProvider(project, null, out value);
	}

	public bool TryGetProvider(IProject project, string assemblyQualifiedTypeName, out T value)
	{
		value = null;

		// Creation also happens inside this lock, so concurrent callers cannot both miss and then
		// both insert.
		lock (this)
		{
			if (m_PropertyCache != null)
			{
				ConditionalWeakTable<IProject, Tuple<string, T>> projectCache;

				if (m_PropertyCache.TryGetValue(assemblyQualifiedTypeName ?? string.Empty, out projectCache))
				{
					Tuple<string, T> val;

					if (projectCache.TryGetValue(project, out val))
					{
						// For example, if the provider was cached under ETag "a" and the project
						// now reports "b", the entry is removed and the code falls through to
						// create and cache a new provider under "b".
						if (!val.Item1.Equals(project.ETag, StringComparison.Ordinal))
							projectCache.Remove(project);
						else
						{
							value = val.Item2;
							return true;
						}
					}
				}
			}

			value = CreateAndCacheAppProperty(project, assemblyQualifiedTypeName);
		}

		return value != null;
	}
}
