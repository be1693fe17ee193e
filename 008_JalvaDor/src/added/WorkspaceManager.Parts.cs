// The pieces of WorkspaceManager lost from the first commit: the bodies of its closure classes (load, ask for the
// password, report a failure, upload in the background) and the cached delegates, written from their callers.
using System;
using System.Security;
using JalvaDor.Contracts.Data.Storage.Synchronized;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.Shell.MessageBox;
using JalvaDor.Contracts.Workspace;
using JalvaDor.Contracts.Workspace.UI;
using Services;

namespace Services
{
    partial class WorkspaceManager
    {
        partial class DelegateCache
        {
            public Guid GetProjectSliceID(IProject project) => project.ID;

            public Guid GetProviderID(ISynchronizedStorageProvider provider) => provider.ID;

            public int GetProviderOrder(ISynchronizedStorageProvider provider)
            {
                try { return Convert.ToInt32(provider.Metadata[SynchronizedStorageProviderMetadataKeys.PriorityKey]); }
                catch { return 0; }
            }
        }

        partial class LoadFailureContext
        {
            public void ShowReadError() =>
                Manager._messageBoxService.Value.Show(Manager._shellService.Value.DialogOwner,
                    "The workspace could not be read: " + Failure.Message, ResourceStrings.GetResourceText(461344416),
                    MessageBoxButton.OK, MessageBoxImage.Error);
        }

        partial class SolutionPathContext
        {
            public Solution2 Load(SolutionPasswordProvider passwordProvider) =>
                (Solution2)Manager._projectService.LoadSolution(Path, passwordProvider);
        }

        partial class StreamLoadContext
        {
            public Solution2 Load(SolutionPasswordProvider passwordProvider) =>
                (Solution2)Manager._projectService.LoadSolution(Stream, passwordProvider);
        }

        partial class PasswordLoopContext
        {
            /// <summary>Tells that the password given was not correct (it is then asked again).</summary>
            public void ShowLoadFailure() =>
                Manager._messageBoxService.Value.Show(Manager._shellService.Value.DialogOwner,
                    "The password is not correct.", ResourceStrings.GetResourceText(461344416),
                    MessageBoxButton.OK, MessageBoxImage.Error);
        }

        partial class PasswordAttemptContext
        {
            /// <summary>
            /// The first attempt tries the password already known (this session's, the remembered one, the current
            /// workspace's); then the user is asked. Null means the user cancelled.
            /// </summary>
            public SecureString ProvidePassword(Guid solutionID)
            {
                var manager = Loop.Manager;

                if (++Loop.Attempts == 1)
                {
                    SecureString known;
                    lock (manager._passwordCache)
                        manager._passwordCache.TryGetValue(solutionID, out known);
                    if (known == null)
                    {
                        try { known = manager._passwordManagerService.Value.GetPassword(manager.GetPasswordCacheKey(solutionID)); }
                        catch { }
                    }
                    if (known == null && Loop.PreviousSolution != null)
                        known = Loop.PreviousSolution.GetPassword();
                    if (known != null)
                        return Password = known;
                }

                var parameters = new WorkspacePasswordProvidingUIParameters
                {
                    DialogOwner = manager._shellService.Value.DialogOwner,
                    CurrentWorkspace = Loop.PreviousSolution,
                    Context = Loop.LoadOptions.Context,
                    ShowRememberPasswordOption = true
                };

                if (!manager._workspaceUIService.Value.ShowWorkspacePasswordProvidingUI(parameters))
                {
                    Loop.Cancelled = true;
                    return null;
                }

                if (parameters.UseProvidedPassword && Loop.PreviousSolution != null && Loop.PreviousSolution.HasPassword)
                    return Password = Loop.PreviousSolution.GetPassword();

                Loop.RememberPassword = true;
                Loop.PersistPassword = parameters.RememberPassword;
                Loop.ApplyToCurrentSolution = Loop.LoadOptions.Context == WorkspaceLoadingContext.AttemptingSyncOpen ||
                                              Loop.LoadOptions.Context == WorkspaceLoadingContext.AttemptingSyncOverwrite;
                return Password = parameters.Password;
            }
        }

        partial class AnnotationSaveContext
        {
            public void Upload() => Manager.UploadSolution(Solution, Token);
        }
    }
}
