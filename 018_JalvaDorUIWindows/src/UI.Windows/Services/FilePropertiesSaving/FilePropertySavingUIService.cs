/*
 * Saves file property changes in the background while an operation UI shows a status label.
 * ShowSavingChangesUI checks its parameters and takes a saving provider from the first composed
 * factory that accepts the project and service name. It then builds operation parameters whose
 * async worker calls the provider's SaveChangesAsync. Each progress report only stores the latest
 * info and calls StateChanged on a FrameLimitedActionState, which was started with an action that
 * passes that info to the dialog's PrepareOperation. Starting that state and showing the operation
 * UI are queued to the owner window's dispatcher, so the method returns before any saving begins.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Threading;

using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.FileSystem.UI.Properties.Saving;
using JalvaDor.Contracts.Operations;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.Shell;
using System.Threading.Tasks;

namespace App.Shell
{
    [Export(typeof(IFilePropertySavingUIService))]
    internal sealed class FilePropertySavingUIService : IFilePropertySavingUIService
    {
        [Import]
        private IShellService shellService = null;

        [Import]
        private IComponentCompositionService compositionService = null;

        [Import]
        private IOperationService operationService = null;

        [Import]
        private IComponentCompositionService compositionService2 = null;

        public void ShowSavingChangesUI(FilePropertySavingChangesParameters parameters)
        {
            // Each check puts the missing part into the exception's parameter name, for example
            // "parameters.Project".
            if (parameters == null)
                throw new ArgumentNullException(nameof(parameters));
            else if (parameters.Project == null)
                throw new ArgumentNullException($"{nameof(parameters)}.{nameof(parameters.Project)}");
            else if (parameters.ChangeInfos == null)
                throw new ArgumentNullException($"{nameof(parameters)}.{nameof(parameters.ChangeInfos)}");

            var progressDialog = new Dialogs.StatusLabelView();
            this.compositionService.SatisfyImportsOnce(progressDialog);
            
            var initialized = false;
            // The flag becomes true once the status dialog has loaded. PrepareOperation and the
            // final delay both read it.
            progressDialog.Loaded += (sender, e) => initialized = true;
            
            var owner = (Window)shellService.DialogOwner;
            FilePropertySavingChangesProgressInfo lastProgressInfo = null;
            var flsas = new FrameLimitedActionState();
            // This callback may run on whatever thread the provider reports from. It only keeps
            // the newest info and signals a change, and the dialog is updated through flsas.
            Action<FilePropertySavingChangesProgressInfo> savingChangeProgress =
                (p) =>
                    {
                        lastProgressInfo = p;
                        flsas.StateChanged();
                    };

            // The provider is resolved before anything is shown, so when no factory accepts the
            // project the exception reaches the caller and no UI opens.
            var propertySavingProvider =
                GetFilePropertySavingProvider(parameters.Project, parameters.ServiceName);

            // The operation's cancel callback cancels this source, and its token is passed to both
            // SaveChangesAsync and the 200 ms delay.
            var cancellationTokenSource = new CancellationTokenSource();

            var operationParameters =
                new OperationParameters<object>()
                    {
                        Type = OperationType.General,
                        CustomUI = progressDialog,
                        AsyncWorker =
                            async () =>
                                {
                                    await
                                        propertySavingProvider.SaveChangesAsync(parameters.ChangeInfos,
                                                                                savingChangeProgress,
                                                                                cancellationTokenSource.Token).ConfigureAwait(false);

                                    // Display the last state for at least 200 milliseconds
                                    if (initialized)
                                        await Task.Delay(200, cancellationTokenSource.Token).ConfigureAwait(false);

                                    // The operation produces no result value.
                                    return null;
                                },
                        CancellationRequestedCallback = () => cancellationTokenSource.Cancel(),
                        StoppedCallback =
                            (result) =>
                                {
                                }
                    };

            // BeginInvoke only queues this work, so the prepare action and ShowOperationUI run
            // later on the owner's dispatcher thread.
            owner.Dispatcher.BeginInvoke(
                new Action(
                    () =>
                        {
                            var invokePrepareAction = new Action(
                                () =>
                                    {
                                        progressDialog.PrepareOperation(initialized, lastProgressInfo);
                                    }
                                );
                            // flsas receives the prepare action before the operation UI is shown.
                            flsas.Start(invokePrepareAction);

                            this.operationService.ShowOperationUI(operationParameters);
                        })
                );
        }

        private IFilePropertySavingProvider GetFilePropertySavingProvider(IProject project, string serviceName)
        {
            // Factories are asked in resolve order, and the first one that returns true supplies
            // the provider. If none accepts, an exception naming the project ID is thrown.
            foreach (var factory in this.compositionService2.ResolveAll<IFilePropertySavingProviderFactory>())
            {
                IFilePropertySavingProvider service;
                if (factory.TryGetProvider(project, serviceName, out service))
                    return service;
            }

            throw new Exception("There was not an available service that could save the properties of " + project.ID.ToString());
        }
    }
}
