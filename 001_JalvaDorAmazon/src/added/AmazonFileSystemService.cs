// Missing from the first commit: the service that builds the Amazon file system provider of a connection
// (IAmazonFileSystemService has no implementation), and the factories that hand it to the host, written after the
// other storages' ones.
using System;
using System.ComponentModel.Composition;
using System.Runtime.CompilerServices;
using JalvaDor.Amazon.Contracts.Connection;
using JalvaDor.Amazon.Contracts.FileSystem;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.FileSystem.ContextInfo;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Projects;

[Export(typeof(IAmazonFileSystemService))]
internal sealed class AmazonFileSystemService : IAmazonFileSystemService
{
	[Import]
	private IComponentCompositionService compositionService = null;

	[Import]
	private IAmazonConnectionService connectionService = null;

	// One provider per connection, made again when the connection is edited (its ETag changes).
	private readonly ConditionalWeakTable<IProject, Tuple<string, AmazonFileSystemProvider>> providers = new ConditionalWeakTable<IProject, Tuple<string, AmazonFileSystemProvider>>();

	public IAmazonFileSystemProvider GetProvider(IProject project) => GetProviderCore(project);

	public IFileSystemContextInfoProvider GetContextInfoProvider(IProject project) => GetProviderCore(project);

	private AmazonFileSystemProvider GetProviderCore(IProject project)
	{
		if (!connectionService.IsProjectValid(project))
			throw new ArgumentException("Project is not valid.");

		lock (providers)
		{
			if (providers.TryGetValue(project, out var cached))
			{
				if (string.Equals(cached.Item1, project.ETag, StringComparison.Ordinal))
					return cached.Item2;

				providers.Remove(project);
			}

			var provider = new AmazonFileSystemProvider();
			compositionService.SatisfyImportsOnce(provider);
			provider.SetConfiguration(new AmazonFileSystemProviderConfiguration { Project = project });

			providers.Add(project, Tuple.Create(project.ETag, provider));
			return provider;
		}
	}
}

[Export(typeof(IFileSystemProviderFactory))]
[Export(typeof(IFileSystemContextInfoProviderFactory))]
internal sealed class AmazonFileSystemProviderFactory : IFileSystemProviderFactory, IFileSystemContextInfoProviderFactory
{
	[Import]
	private IAmazonFileSystemService fileSystemService = null;

	[Import]
	private IAmazonConnectionService connectionService = null;

	public bool TryGetProvider(IProject project, string serviceName, out IFileSystemProvider provider)
	{
		provider = connectionService.IsProjectValid(project) ? fileSystemService.GetProvider(project) : null;
		return provider != null;
	}

	public bool TryGetProvider(IProject project, string serviceName, out IFileSystemContextInfoProvider provider)
	{
		provider = connectionService.IsProjectValid(project) ? fileSystemService.GetContextInfoProvider(project) : null;
		return provider != null;
	}
}
