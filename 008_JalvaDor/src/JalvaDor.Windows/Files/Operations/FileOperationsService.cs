/*
 * Returns the agent for a file operation by asking factories in ascending Priority order and
 * taking the first that accepts the parameters. If none accepts, a single-item move falls back to
 * a built-in FileOperationAgent. Any other case throws.
 */
namespace Services
{
    using JalvaDor.Contracts.ComponentModel.Composition;
    using JalvaDor.Contracts.Files.Operations;
    using JalvaDor.Contracts.Projects;
    using System;
    using System.ComponentModel.Composition;
    using System.Linq;

    /// <summary>
    /// Initializes and returns file operation agents.
    /// </summary>
    [Export(typeof(IFileOperationsService))]
    internal sealed class FileOperationsService : IFileOperationsService
    {
        #region identity

        [Import]
        private IComponentCompositionService _compositionService;


        #endregion

        #region interfaces


        public IFileOperationAgent GetFileOperationAgent(FileOperationParameters parameters)
        {
            // OrderBy is ascending and stable, so a factory with Priority 1 is asked before one
            // with Priority 5. Equal priorities keep their resolution order.
            var factories = _compositionService.ResolveAll<IFileOperationAgentFactory>().OrderBy(t => t.Priority);
            foreach (var factory in factories)
            {
                if (factory.TryGetFileOperationAgent(parameters, out var agent))
                    return agent;
            }
            // A move in a mode other than Single reaches this fallback and throws
            // ArgumentException there, not the generic exception below.
            if (parameters.OperationType == FileOperationType.Move)
                return GetDefaultMoveFileOperationAgent(parameters);

            throw new Exception(ResourceStrings.GetResourceText(461352439));
        }

        public IFileOperationAgent GetDefaultMoveFileOperationAgent(FileOperationParameters parameters)
        {
            if (parameters.OperationType != FileOperationType.Move || parameters.Mode != FileOperationMode.Single)
                throw new ArgumentException();

            var agent = new FileOperationAgent();
            // The new agent gets its imports from the composition service before Parameters is
            // assigned and it is returned.
            _compositionService.SatisfyImportsOnce(agent);
            agent.Parameters = parameters;

            return agent;
        }
        #endregion

    }
}
