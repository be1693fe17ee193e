// Missing from the first commit: written from its implementer (008 WorkspaceManager) and callers.
using System;
using JalvaDor.Contracts.Projects;

namespace JalvaDor.Contracts.Workspace
{
    /// <summary>The workspace: the solution of connections that is loaded at the start and saved when it changes.</summary>
    public interface IWorkspaceManagementService
    {
        ISolution Solution { get; }
        event EventHandler SolutionChanging;
        event EventHandler SolutionChanged;
        void Initialize();
        void Save(WorkspaceSaveParameters parameters);
    }
}
