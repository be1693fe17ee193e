// What a public link is asked for (missing from the first commit): the project, the node and the mode.
using JalvaDor.Contracts.Projects;

namespace JalvaDor.Google.Contracts.PublicLink
{
  public sealed class GooglePublicLinkRetrievalConfiguration
  {
    public IProject Project { get; set; }

    public string FileSystemNodeID { get; set; }

    public GooglePublicLinkRetrievalMode Mode { get; set; }
  }
}
