/*
 * Hands out the builders, agents and controllers used for bulk file operations. Every object it
 * creates itself gets its imports satisfied through the composition service before it is
 * configured and returned. For copy/move, deletion, rename and directory creation it asks the
 * registered factories in turn and takes the first builder a factory accepts. When none accepts,
 * copy/move, rename and directory creation fall back to a built-in builder, while deletion throws.
 * Every method goes through the imported composition service, so the class only works as a
 * composed part.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.BulkOperations;
using JalvaDor.Contracts.Files.BulkOperations.CreateDirectory;
using JalvaDor.Contracts.Files.BulkOperations.Delete;
using JalvaDor.Contracts.Files.BulkOperations.Rename;
using JalvaDor.Contracts.Files.BulkOperations.UniformCopyOrMove;

namespace Services
{
    [Export(typeof(IFileBulkOperationsService))]
    internal sealed class FileBulkOperationsService : IFileBulkOperationsService
    {
        #region Constructor

        public FileBulkOperationsService()
        {
        }

        #endregion


        #region Services

        /// <summary>
        /// The only dependency: it injects imports into objects created here and enumerates the
        /// registered factories.
        /// </summary>
        [Import]
        private IComponentCompositionService m_ComponentCompositionService;

        #endregion


        #region IFileBulkOperationsService

        #region Generic Parameters Validation

        public IUniformCopyOrMoveFileListBuilder CreateParametersValidationWrapperForUniformCopyOrMoveFileListBuilder(IUniformCopyOrMoveFileListBuilder baseBuilder)
        {
            // The wrapper gets its imports satisfied here, because it is created with new rather
            // than by composition.
            var result = new ValidatingFileListBuilder(baseBuilder);

            m_ComponentCompositionService.SatisfyImportsOnce(result);
            return result;
        }

        #endregion

        #region Bulk Operation Agent

        public IFileBulkOperationAgent GetBulkOperationAgent(FileBulkOperationParameters parameters)
        {
            var result = new FileBulkOperationAgent();

            // Order here is imports first, then parameters, then context.
            m_ComponentCompositionService.SatisfyImportsOnce(result);
            result.SetParameters(parameters);

            IFileBulkOperationContext context = null;
            // Factories are tried in resolution order, with no sorting, and the loop stops at the
            // first whose TryGetContext returns true.
            var contextFactories = m_ComponentCompositionService.ResolveAll<IFileBulkOperationContextFactory>();
            foreach (var contextFactory in contextFactories)
            {
                if (contextFactory.TryGetContext(parameters, out context))
                {
                    break;
                }
            }

            // If no factory accepts, context holds whatever the last factory wrote to its out
            // argument, or null when no factories are registered.
            result.SetContext(context);
            return result;
        }

        #endregion

        #region Bulk Operation Controller

        public IFileBulkOperationController GetBulkOperationController(IFileBulkOperationPreparationAgent preparationAgent)
        {
            var controller = new BulkOperationController(preparationAgent);

            m_ComponentCompositionService.SatisfyImportsOnce(controller);

            return controller;
        }

        #endregion

        #region Uniform Copy or Move

        public IUniformCopyOrMoveFileListBuilder GetUniformCopyOrMoveFileListBuilder(UniformBulkCopyOrMoveParameters parameters)
        {
            // Ascending Priority, so a lower value is asked first; with priorities 10 and 0, the
            // factory with 0 goes first. OrderBy is stable, so ties keep resolution order.
            var builderFactories = m_ComponentCompositionService.ResolveAll<IUniformCopyOrMoveFileListBuilderFactory>().OrderBy(x => x.Priority);

            foreach (var builderFactory in builderFactories)
            {
                if (builderFactory.TryGetBuilder(parameters, out var builder))
                {
                    return builder;
                }
            }

            // Reached only when no factory produced a builder.
            return this.GetDefaultUniformCopyOrMoveFileListBuilder(parameters);
        }
        /// <summary>
        /// Builds the built-in copy/move builder; callers can use it directly to skip the factory
        /// search.
        /// </summary>
        public IUniformCopyOrMoveFileListBuilder GetDefaultUniformCopyOrMoveFileListBuilder(UniformBulkCopyOrMoveParameters parameters)
        {
            var builder = new FileBulkOperationPreparer();

            m_ComponentCompositionService.SatisfyImportsOnce(builder);

            builder.Parameters = parameters;

            return builder;
        }

        #endregion

        #region File Deletion

        public IDeletionFileListBuilder GetDeletionFileListBuilder(DeletionFileListBuilderParameters parameters)
        {
            // Unlike copy/move, these factories are not sorted by priority.
            var builderFactories = m_ComponentCompositionService.ResolveAll<IDeletionFileListBuilderFactory>();

            foreach (var builderFactory in builderFactories)
            {
                if (builderFactory.TryGetBuilder(parameters, out var builder))
                {
                    return builder;
                }
            }

            // There is no built-in deletion builder, so an unmatched request ends in a plain
            // Exception carrying a resource message.
            throw new Exception(ResourceStrings.GetResourceText(461353140));
        }

        #endregion

        #region File Rename

        public IRenameFileListBuilder GetRenameFileListBuilder(RenameFileListBuilderParameters parameters)
        {
            var builderFactories = m_ComponentCompositionService.ResolveAll<IRenameFileListBuilderFactory>();

            foreach (var builderFactory in builderFactories)
            {
                if (builderFactory.TryGetBuilder(parameters, out var builder))
                {
                    return builder;
                }
            }

            // Same fallback pattern as copy/move, without priority ordering of the factories
            // above.
            return this.GetDefaultRenameFileListBuilder(parameters);
        }

        public IRenameFileListBuilder GetDefaultRenameFileListBuilder(RenameFileListBuilderParameters parameters)
        {
            var builder = new RenameFileListBuilder();

            m_ComponentCompositionService.SatisfyImportsOnce(builder);

            builder.Parameters = parameters;

            return builder;
        }

        #endregion

        #region Directory Creation

        public IDirectoryCreationFileListBuilder GetDirectoryCreationFileListBuilder(DirectoryCreationParameters parameters)
        {
            var builderFactories = m_ComponentCompositionService.ResolveAll<IDirectoryCreationFileListBuilderFactory>();
            foreach (var builderFactory in builderFactories)
            {
                if (builderFactory.TryGetBuilder(parameters, out var builder))
                {
                    return builder;
                }
            }

            // Default builder follows the same order as the others: create, satisfy imports, then
            // set Parameters.
            var factoryImpl = new DefaultDirectoryCreationFileListBuilder();

            m_ComponentCompositionService.SatisfyImportsOnce(factoryImpl);
            factoryImpl.Parameters = parameters;
            return factoryImpl;
        }

        #endregion

        #endregion
    }
}
