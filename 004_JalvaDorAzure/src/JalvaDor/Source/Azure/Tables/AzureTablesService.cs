/*
 * Builds a tables provider for a project. The connection service first checks the project and an
 * ArgumentException is thrown if it is rejected. Otherwise a new AzureTablesProvider2 gets its
 * imports from the composition service and is then bound to the project.
 */
using System.ComponentModel.Composition;
using JalvaDor.Azure.Contracts.Connection;
using JalvaDor.Azure.Contracts.Tables;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Projects;

[Export(typeof(IAzureTablesService))]
sealed class AzureTablesService : IAzureTablesService
{
    [Import]
    JalvaDor.Contracts.ComponentModel.Composition.IComponentCompositionService m_ComponentCompositionService;

    [Import]
    JalvaDor.Azure.Contracts.Connection.IAzureConnectionService m_ConnectionService;

    public IAzureTablesProvider GetProvider(IProject project)
    {
        if (!m_ConnectionService.IsProjectValid(project))
            throw new System.ArgumentException(StringLookup.GetString(988785365));
        var p = new AzureTablesProvider2();
        // Imports are filled before SetProject runs, and each call returns a fresh provider, so no
        // provider instance is handed out twice.
        m_ComponentCompositionService.SatisfyImportsOnce(p);
        p.SetProject(project);
        return p;
    }
}
