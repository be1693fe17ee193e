/*
 * Provides a read-only property editor that shows the timestamp of table entities, for projects
 * the Azure connection service accepts. The exported factory builds a
 * TablePropertiesServiceProvider, stores the project on it, and then composes it so that its
 * property editor service import is filled. LoadProperties then reads each entity's cached
 * timestamp and merges them into one non-editable property item.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JalvaDor.Azure.Contracts;
using JalvaDor.Azure.Contracts.Connection;
using JalvaDor.Contracts;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.PropertyEditor;
using JalvaDor.Contracts.Tables;
using JalvaDor.Contracts.Tables.Provider;
using JalvaDor.Contracts.Tables.UI.Properties;
using JalvaDor.Windows.Contracts;

[Export(typeof(ITablePropertiesServiceProviderFactory))]
internal sealed class TablePropertiesProviderFactory : ITablePropertiesServiceProviderFactory
{
	#region Private Fields

	[Import]
	private IComponentCompositionService compositionService = null;

	[Import]
	private IAzureConnectionService cloudConnectionService = null;

	#endregion

	#region Public Methods

	/// <summary>
	/// Each call builds and composes a new provider, and nothing is cached. A rejected project
	/// yields null and false.
	/// </summary>
	public bool TryGetProvider(IProject project, out ITablePropertiesServiceProvider provider)
	{
		if (!cloudConnectionService.IsProjectValid(project))
		{
			provider = null;

			return false;
		}

		var innerProvider = new TablePropertiesServiceProvider();

		innerProvider.SetProject(project);

		provider = innerProvider;

		// This has to happen before LoadProperties runs, because propertyEditorService stays null
		// until composition fills it.
		compositionService.SatisfyImportsOnce(provider);

		return true;
	}

	#endregion
}

internal sealed class TablePropertiesServiceProvider : ITablePropertiesServiceProvider
{
	#region Private Fields

	[Import]
	private IPropertyEditorService propertyEditorService = null;

	IProject project;

	#endregion

	#region Public Properties

	public IProject GetProject()
	{
		return project;
	}

	public void SetProject(IProject value)
	{
		project = value;
	}

	#endregion

	#region ITablePropertiesServiceProvider

	/// <summary>
	/// All the work runs synchronously on the caller's thread and the result is wrapped in a
	/// completed task. A cancellation is therefore thrown out of this call itself rather than
	/// coming back as a canceled task.
	/// </summary>
	public Task<PropertyEditorLoadingResult> LoadProperties(
		IReadOnlyList<ITableEntityID> entityIDs,
		ITablePropertyCache cache,
		string cachePropertyReloadReason,
		CancellationToken cancellationToken
		)
	{
		return Task.FromResult(DoLoadProperties(entityIDs, cache, cachePropertyReloadReason, cancellationToken));
	}

	private PropertyEditorLoadingResult DoLoadProperties(
		IReadOnlyList<ITableEntityID> entityIDs,
		ITablePropertyCache cache,
		string cachePropertyReloadReason,
		CancellationToken cancellationToken
		)
	{
		if (
			entityIDs == null ||
			entityIDs.Count == 0
			)
		{
			return null;
		}

		// The cache must already hold the timestamp column. Only cached values are read here;
		// nothing is fetched.
		if (
			cache == null ||
			!cache.CachedPropertyNames.Contains(CloudEntitySchemaProperties.TimestampPropertyName)
			)
		{
			throw new NotImplementedException();
		}

		var entityCaches = new List<ITableEntityPropertyCache>();

		// Every requested entity needs a cache entry, and a single missing entry stops the whole
		// load.
		foreach (var entityID in entityIDs)
		{
			var entityCache = cache.GetEntityCache(entityID);

			if (entityCache == null)
			{
				throw new InvalidOperationException(TextResources.TableUI_PropertyEditor_EntityCacheMissing);
			}

			entityCaches.Add(entityCache);
		}

		// Check all for equal values
		var distinctValues = entityCaches
			.Select(entityCache => new { Value = entityCache[CloudEntitySchemaProperties.TimestampPropertyName] })
			.ToArray();

		// The item built next shows a value only when all entities agree. With timestamps A, A, A
		// there is one group, so A is shown; with A, A, B there are two groups, so the value is
		// null.
		cancellationToken.ThrowIfCancellationRequested();

		// Prepare property items
		var timestampProperty = new PropertyItem()
		{
			ID = CloudEntitySchemaProperties.TimestampPropertyName,
			Name = CloudEntitySchemaProperties.TimestampPropertyName,
			IsEditable = false,
			ValueConverter = propertyEditorService.CreateDateTimePropertyValueConverter(),
			Value = distinctValues
				.GroupBy(
					v => v.Value
					)
				.Count() > 1
					? (object)null
					: distinctValues[0].Value,
			Description = TextResources.BlobProperty_LastModified,
		};

		cancellationToken.ThrowIfCancellationRequested();

		// Build result
		var result = new PropertyEditorLoadingResult();

		result.Properties = new[]
			{
				timestampProperty,
			};

		// Because of the `as` cast, the title is set only when the value is a string; otherwise,
		// including when the values differ, it is null.
		result.Title = timestampProperty.Value as string;

		return result;
	}

	#endregion
}
