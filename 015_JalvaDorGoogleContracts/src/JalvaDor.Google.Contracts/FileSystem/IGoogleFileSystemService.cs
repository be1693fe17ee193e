/*
 * Per-project entry point that returns the Google file-system provider and a context-info provider
 * for the given project.
 */
using JalvaDor.Contracts.Files.FileSystem.ContextInfo;
using JalvaDor.Contracts.Projects;

namespace JalvaDor.Google.Contracts.FileSystem
{
  public interface IGoogleFileSystemService
  {
    IGoogleFileSystemProvider GetProvider(IProject project);

    IFileSystemContextInfoProvider GetContextInfoProvider(IProject project);
  }
}
