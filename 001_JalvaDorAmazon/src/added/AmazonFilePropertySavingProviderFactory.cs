// Missing from the first commit: the factory that hands the host the Amazon property saver (nothing made it).
using System.ComponentModel.Composition;
using JalvaDor.Amazon.Contracts.Connection;
using JalvaDor.Amazon.FileSystem.UI.Properties.Saving;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.FileSystem.UI.Properties.Saving;
using JalvaDor.Contracts.Projects;

[Export(typeof(IFilePropertySavingProviderFactory))]
internal sealed class AmazonFilePropertySavingProviderFactory : IFilePropertySavingProviderFactory
{
	[Import]
	private IComponentCompositionService compositionService = null;

	[Import]
	private IAmazonConnectionService connectionService = null;

	public bool TryGetProvider(IProject project, string serviceName, out IFilePropertySavingProvider provider)
	{
		provider = null;
		if (!connectionService.IsProjectValid(project))
			return false;

		var saver = new AmazonFilePropertySavingProvider();
		compositionService.SatisfyImportsOnce(saver);
		saver.Project(project);
		provider = saver;
		return true;
	}
}
