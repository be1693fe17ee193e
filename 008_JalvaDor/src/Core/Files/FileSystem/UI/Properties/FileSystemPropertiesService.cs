/*
 * Sends a request to edit file-system properties to the first registered provider factory that
 * accepts the project and URI. The loading itself runs through the DebouncedEditorLoader base
 * class.
 */
using System.ComponentModel.Composition;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.PropertyEditor;
using JalvaDor.Contracts.Files.FileSystem;
using JalvaDor.Contracts.Files.FileSystem.UI.Properties;
using JalvaDor.Contracts.Projects;


namespace Services
{
	[Export(typeof(IFileSystemPropertiesService))]
	internal sealed class FileSystemPropertiesService :
		DebouncedEditorLoader<IFileSystemPropertiesServiceProvider>,
		IFileSystemPropertiesService
	{
		public FileSystemPropertiesService()
		{
		}

		[Import]
		private IComponentCompositionService m_ComponentCompositionService;


		protected override IFileSystemPropertiesServiceProvider CreateEditor(IProject project, string uri)
		{
			// Factories are asked in the order ResolveAll yields them. The method returns null
			// when none accepts the project and URI.
			foreach (IFileSystemPropertiesServiceProviderFactory i in m_ComponentCompositionService.ResolveAll<IFileSystemPropertiesServiceProviderFactory>())
			{
				if (i.TryGetProvider(project, uri, out IFileSystemPropertiesServiceProvider r))
					return r;
			}

			return null;
		}

		public void EditProperties(IProject project, string uri, string[] paths, string title = null)
		{
			// The lambda captures paths and title, so the provider loads them once it is given a
			// provider and a cancellation token.
			LoadEditor(project, uri, (pp, cancellationToken) => pp.LoadPropertiesAsync(paths, title, cancellationToken), title);
		}
	}
}
