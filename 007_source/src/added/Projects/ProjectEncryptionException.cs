// Missing from the first commit: written from its callers (008 WorkspaceManager, ProjectService).
using System;

namespace JalvaDor.Contracts.Projects
{
    public enum ProjectEncryptionErrorCode { InvalidPassword }

    /// <summary>An encrypted solution file could not be decrypted.</summary>
    public class ProjectEncryptionException : Exception
    {
        public ProjectEncryptionException(ProjectEncryptionErrorCode code, string message) : base(message)
        {
            EncryptionErrorCode = code;
        }

        public ProjectEncryptionErrorCode EncryptionErrorCode { get; }
    }
}
