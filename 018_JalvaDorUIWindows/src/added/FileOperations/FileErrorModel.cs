// Missing from the first commit: written from its caller (FileOperationErrorDialog in a99.xaml.cs) after FileOperationState,
// its sibling for the "file already exists" question: what the error dialog shows and the answer it gives back.
using System;
using JalvaDor.Contracts.Files.BulkOperations;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.Operations;

/// <summary>
/// An error of a bulk file operation, as the error dialog shows it, and the resolution chosen.
/// </summary>
internal sealed class FileErrorModel
{
    public FileErrorModel()
    {
        SetResolution(default(FileBulkOperationErrorResolution));
        SetAnnotations(new JalvaDor.Contracts.Annotations());
    }

    public FileOperationParameters GetOperationParameters() => parameters;

    public void SetOperationParameters(FileOperationParameters value) => parameters = value;

    public FileBulkOperationType GetBulkOperationType() => bulkOperationType;

    public void SetBulkOperationType(FileBulkOperationType value) => bulkOperationType = value;

    public IFileSystemNode GetSourceNode() => sourceNode;

    public void SetSourceNode(IFileSystemNode value) => sourceNode = value;

    public IFileSystemNode GetTargetNode() => targetNode;

    public void SetTargetNode(IFileSystemNode value) => targetNode = value;

    public string GetErrorMessage() => errorMessage;

    public void SetErrorMessage(string value) => errorMessage = value;

    public FileBulkOperationErrorResolution GetResolution() => resolution;

    public void SetResolution(FileBulkOperationErrorResolution value) => resolution = value;

    public JalvaDor.Contracts.Annotations GetAnnotations() => annotations;

    private void SetAnnotations(JalvaDor.Contracts.Annotations value) => annotations = value;

    private FileOperationParameters parameters;
    private FileBulkOperationType bulkOperationType;
    private IFileSystemNode sourceNode;
    private IFileSystemNode targetNode;
    private string errorMessage;
    private FileBulkOperationErrorResolution resolution;
    private JalvaDor.Contracts.Annotations annotations;
}
