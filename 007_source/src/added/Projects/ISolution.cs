// Missing from the first commit: written from its callers.
using System;
using System.Security;

namespace JalvaDor.Contracts.Projects
{
    public interface ISolution
    {
        Guid ID { get; }
        Annotations Annotations { get; }
        string FilePath { get; set; }
        Version Version { get; }
        Version MinimumVersion { get; }
        ISolutionFolder RootFolder { get; }
        ISolutionFolder CreateFolder(ISolutionFolder parent);
        ISolutionItem TryGetItem(Guid itemId);
        bool HasPassword { get; }
        void SetPassword(SecureString newPassword);
    }

    /// <summary>Asked for the password of the encrypted solution being loaded; <c>null</c> means cancelled.</summary>
    public delegate SecureString SolutionPasswordProvider(Guid solutionID);
}
