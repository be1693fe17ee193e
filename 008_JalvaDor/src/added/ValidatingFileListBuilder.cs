// Missing from the first commit: written from its caller (FileBulkOperationsService.CreateParametersValidationWrapper...).
// Checks the copy/move parameters, then lets the wrapped builder make the list.
using System;
using System.ComponentModel.Composition;
using JalvaDor.Contracts.Files.BulkOperations;
using JalvaDor.Contracts.Files.BulkOperations.UniformCopyOrMove;
using JalvaDor.Contracts.Files.FileSystem.ContextInfo;
using JalvaDor.Contracts.Files.FileSystem.Provider;

sealed class ValidatingFileListBuilder : IUniformCopyOrMoveFileListBuilder
{
    readonly IUniformCopyOrMoveFileListBuilder baseBuilder;

    [Import]
    IFileSystemProviderService m_FileSystemProviderService;

    [Import]
    IFileSystemContextInfoProviderService m_FileSystemContextInfoProviderService;

    public ValidatingFileListBuilder(IUniformCopyOrMoveFileListBuilder baseBuilder)
    {
        this.baseBuilder = baseBuilder;
        baseBuilder.Stopped += (sender, e) => Stopped?.Invoke(this, e);
    }

    public UniformBulkCopyOrMoveParameters Parameters
    {
        get { return baseBuilder.Parameters; }
        set { baseBuilder.Parameters = value; }
    }

    public FileBulkOperationType? OperationType => baseBuilder.OperationType;

    public bool IsRunning => baseBuilder.IsRunning;

    public event EventHandler<FileBulkOperationPreparationStopEventArgs> Stopped;

    public void Start()
    {
        try
        {
            Validate(Parameters);
        }
        catch (Exception ex)
        {
            Stopped?.Invoke(this, new FileBulkOperationPreparationStopEventArgs { ErrorException = ex });
            return;
        }

        baseBuilder.Start();
    }

    public void Cancel() => baseBuilder.Cancel();

    void Validate(UniformBulkCopyOrMoveParameters p)
    {
        if (p == null || p.SourceFilesNodeIDsHint == null || p.TargetBaseContainerNodeID == null)
            throw new InvalidOperationException("The copy or move parameters are incomplete.");

        var source = m_FileSystemProviderService.GetProvider(p.SourceProject, p.SourceServiceName);
        var target = m_FileSystemProviderService.GetProvider(p.TargetProject, p.TargetServiceName);
        var sameStorage = Equals(source.Project, target.Project) && p.SourceServiceName == p.TargetServiceName;
        var allowedTypes = p.ValidateTargetContainerAllowedNodeTypes ?
            m_FileSystemContextInfoProviderService.GetProvider(p.TargetProject, p.TargetServiceName).GetAllowedChildNodeTypes(p.TargetBaseContainerNodeID) :
            FileSystemNodeType.All;

        foreach (var id in p.SourceFilesNodeIDsHint)
        {
            if (p.ValidateSourceItemsBaseContainer && !source.CompareNodesByID(source.GetParentNodeID(id), p.SourceBaseContainerNodeID, IDComparisonType.Normalized))
                throw new InvalidOperationException("The selected items are not in the same folder.");

            var nodeType = source.GetNodeByID(id, FileSystemNodeProperties.Type).NodeType;

            if ((allowedTypes & nodeType) == 0)
                throw new InvalidOperationException("The target folder cannot hold this kind of item.");

            if (sameStorage && nodeType == FileSystemNodeType.Container &&
                (source.CompareNodesByID(id, p.TargetBaseContainerNodeID, IDComparisonType.Normalized) ||
                 source.IsNodeAncestorOf(source.GetNodeIDComparisonKey(id, IDComparisonType.Normalized), p.TargetBaseContainerNodeID)))
                throw new InvalidOperationException("A folder cannot be copied or moved into itself.");
        }
    }
}
