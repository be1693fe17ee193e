/*
 * Hands out queue providers for valid projects. Each call creates a fresh AzureQueuesProvider,
 * fills its imports through the composition service and binds it to the project; nothing is
 * cached.
 */
using JalvaDor.Azure.Contracts.Connection;
using JalvaDor.Azure.Contracts.Queues;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Projects;
using System;
using System.ComponentModel.Composition;
using System.Text;

/// <summary>
/// A queue service which is compatible with Azure Queues.
/// </summary>
[Export(typeof(IAzureQueuesService))]
internal sealed class QueuesService : IAzureQueuesService
{
    [Import]
    private IComponentCompositionService m_CompositionService = null;

    [Import]
    private IAzureConnectionService m_ConnectionService = null;

    public IAzureQueuesProvider GetProvider(IProject project)
    {
        // An invalid project throws ArgumentException before any provider is built.
        if (!m_ConnectionService.IsProjectValid(project))
            throw new ArgumentException(StringLookup.GetString(988785365));

        var r = new AzureQueuesProvider();
        // Imports are filled before the project is set and before the provider is returned.
        m_CompositionService.SatisfyImportsOnce(r);
        r.SetProject(project);
        return r;
    }
}
