/*
 * Exports a factory that hands out a file-system UI support provider only for projects the Azure
 * connection service accepts. Each successful call creates a new FileSystemUISupportProvider and
 * has the composition service fill its imports before returning it. A rejected project gets null
 * and false.
 */
using System.ComponentModel.Composition;
using JalvaDor.Azure.Contracts.Connection;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.FileSystem.UI.Support;
using JalvaDor.Contracts.Projects;

[Export(typeof(IFileSystemUISupportProviderFactory))]
internal sealed class FileSystemUISupportProviderFactory : IFileSystemUISupportProviderFactory
{
	#region Private Fields

	[Import]
	private IComponentCompositionService compositionService = null;

	[Import]
	private IAzureConnectionService cloudConnectionService = null;

	#endregion

	#region Public Methods

	public bool TryGetProvider(IProject project, out IFileSystemUISupportProvider provider)
	{
		if (!cloudConnectionService.IsProjectValid(project))
		{
			provider = null;

			return false;
		}

		provider = new FileSystemUISupportProvider();

		compositionService.SatisfyImportsOnce(provider);

		return true;
	}

	#endregion
}
