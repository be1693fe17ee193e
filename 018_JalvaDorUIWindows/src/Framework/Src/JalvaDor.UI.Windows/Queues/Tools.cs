/*
 * Builds a fresh queue system UI on every GetQueueSystemUI call. The instance gets its imports
 * from the composition service, then Setup runs, and the prepared object is returned as IQueuesUI.
 */
using System.ComponentModel.Composition;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Queues.UI;
using Dialogs;

namespace App.Shell
{
    [Export(typeof(IQueuesUIService))]
    internal sealed class QueuesUIService : IQueuesUIService
    {
        #region Dependencies

        [Import]
        private IComponentCompositionService ComponentCompositionService { get; set; }

        #endregion

        #region IQueuesUIService

        public IQueuesUI GetQueueSystemUI()
        {
            var queueSystem = new QueueSystemUI();
            this.ComponentCompositionService.SatisfyImportsOnce(queueSystem);
            // Setup comes after composition so it can use the imported dependencies.
            queueSystem.Setup();

            return queueSystem;
        }

        #endregion
    }
}
