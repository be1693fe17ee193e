// The rest of BulkOperationProgressWindow2 (Compatibility/JobProgress/JobProgressDialog.cs): the title while a folder is
// being created, named after the folder it is created in, as TryTitleWithSourceFolder names it once the operation runs.
using JalvaDor.Contracts.Files.BulkOperations.CreateDirectory;

namespace Dialogs
{
    internal sealed partial class BulkOperationProgressWindow2
    {
        void TryTitleWithTargetFolder(IDirectoryCreationFileListBuilder builder)
        {
            var parameters = builder.Parameters;
            if (parameters != null)
                TryTitleWithSourceFolder(parameters.Project, parameters.ServiceName, parameters.ParentFileNodeID);
        }
    }
}
