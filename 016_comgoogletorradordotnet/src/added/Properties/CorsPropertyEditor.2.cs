// Missing from the first commit: the other half of CorsPropertyEditor's state (dd loads the bucket's CORS configuration
// in the operation UI, op cancels it, and dd, once loaded, opens the CORS editor and saves the edited configuration
// through the property saving UI), as the Amazon CORS editor does it.
using System.Threading.Tasks;
using JalvaDor.Contracts.Files.Cors;
using JalvaDor.Contracts.Files.FileSystem.UI.Properties.Saving;
using JalvaDor.Contracts.Operations;
using JalvaDor.Contracts.Shell.MessageBox;

internal sealed partial class CorsPropertyEditor
{
    private sealed partial class CorsEditorState
    {
        public Task<CorsConfiguration> dd()
        {
            return owner.corsConfigurationLoader(cancellationSource.Token);
        }

        public void op()
        {
            cancellationSource.Cancel();
        }

        public void dd(OperationStopEventArgs<CorsConfiguration> e)
        {
            if (e.IsCancelled)
                return;

            if (!e.IsSucceeded)
            {
                owner.messageBoxService.Value.Show(e.ErrorException.Message, owner.currentValue, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            CorsConfiguration cors = e.Result ?? new CorsConfiguration();
            if (!owner.corsEditorService.Value.ShowEditorUI(cors, owner.currentValue))
                return;

            owner.propertySavingUIService.Value.ShowSavingChangesUI(new FilePropertySavingChangesParameters
            {
                Project = owner.project,
                ServiceName = owner.currentValue,
                ChangeInfos = new[]
                {
                    new FilePropertyChangeInfo
                    {
                        FileNodeID = owner.originalValue,
                        NewValue = cors,
                        ChangeType = FilePropertyChangeTypes.BucketCORS
                    }
                }
            });
        }
    }
}
