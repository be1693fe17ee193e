/*
 * Serves table entities for a project, keeping the current project and its cached connection data
 * under one lock. The static constructor builds the entity list once per process, and every
 * instance shares it; reads return items from that list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using JalvaDor.Azure.Contracts.Connection;
using JalvaDor.Azure.Contracts.Tables;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.Tables.Provider;

sealed class AzureTablesProvider : IAzureTablesProvider
{
	IProject project;

	#pragma warning disable 649
	[Import]
	IAzureConnectionService connectionService;
	#pragma warning restore 649

	AzureConnectionData connectionData;

	public IProject Project
	{
		get { lock (this) return project; }
	}

	/// <summary>
	/// Setting a different project clears the cached connection data so that GetConnectionData
	/// fetches it again. Passing the same instance keeps the cache.
	/// </summary>
	public void SetProject(IProject newProject)
	{
		lock (this)
		{
			if (ReferenceEquals(newProject, project))
				return;

			project = newProject;

			// Invalidate the connection data to force it to be updated next time.
			connectionData = null;
		}
	}

	AzureConnectionData GetConnectionData()
	{
		lock (this)
		{
			// Connection data is fetched on first use. The nested lock taken by Project cannot
			// deadlock, because Monitor locks are reentrant for the same thread. With no project
			// set, the field stays null and null is returned.
			if (connectionData == null)
			{
				var currentProject = Project;
				if (currentProject != null)
					connectionData = connectionService.GetConnectionData(currentProject);
			}

			return connectionData;
		}
	}

	static List<ITableEntity> entities;

	static AzureTablesProvider()
	{
		var rng = new Random();

		entities = new List<ITableEntity>();

		// Builds 10000 entities that share one partition key. Each has a row key ending in its
		// index and 15 string properties, whose values repeat a short text 0 to 14 times.
		for (int i = 0; i < 10000; ++i)
		{
			var entity = new TableEntity();
			entity.SetRowKey(StringLookup.GetString(988783254) + i.ToString());
			entity.SetPartitionKey(StringLookup.GetString(988783262));
			entity.SetTimestamp(DateTime.UtcNow);

			for (int j = 0; j < 15; ++j)
				entity.Properties.SetProperty(StringLookup.GetString(988783236) + j.ToString(), TableEntityPropertyType.String, string.Concat(Enumerable.Repeat(StringLookup.GetString(988783242) + j.ToString(), rng.Next(15))));

			entities.Add(entity);
		}

		// Only the final entity is flagged as the partition tail.
		var te = (TableEntity)entities[entities.Count - 1];
		te.SetFlags(te.Flags | TableEntityFlags.IsPartitionTail);
	}

	#region IAzureTablesProvider

	public string[] GetNamespaces()
	{
		return new[] { StringLookup.GetString(988783292), StringLookup.GetString(988783278) };
	}

	public ITableEntity[] GetEntities(string namespaceName, string query)
	{
		// ToArray hands callers a new array, so they cannot change the shared list's order or
		// length.
		return entities.ToArray();
	}

	public ITableEntity GetEntity(string namespaceName, ITableEntityID id)
	{
		return entities.Where(e => e.ID.Match(id)).FirstOrDefault();
	}

	public ITableEntity InsertEntity(string namespaceName, ITableEntity entity)
	{
		if (string.IsNullOrEmpty(namespaceName))
			throw new ArgumentException(StringLookup.GetString(988783312));

		if (entity == null)
			throw new ArgumentException(StringLookup.GetString(988782676));

		return entity;
	}

	public ITableEntity UpdateEntity(string namespaceName, ITableEntity entity)
	{
		return entity;
	}

	#endregion
	#region ITablesProvider

	public void CreateNamespace(string namespaceName) { }
	public void DeleteNamespace(string namespaceName) { }
	public void DeleteEntities(string namespaceName, ITableEntityID[] ids, Action<int> progress) { }
	public ITableEntity CreateNewEntity() { return new TableEntity(); }
	public IEqualityComparer<string> NamespaceNameComparer { get { return StringComparer.Ordinal; } }
	public IEqualityComparer<string> PropertyNameComparer { get { return StringComparer.Ordinal; } }
	/// <summary>
	/// An entity is identified by two key parts, matching the partition key and row key set above.
	/// </summary>
	public int IDKeyCount { get { return 2; } }

	#endregion
}
