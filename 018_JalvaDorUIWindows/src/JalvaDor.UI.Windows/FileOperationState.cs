/*
 * Holds the inputs and choices for one bulk file operation: the operation parameters, a primary
 * and a secondary file system node, the rule for a target that already exists, and a set of
 * annotations. The constructor sets the resolution to its default enum value and creates an empty
 * annotations object, so GetAnnotations never returns null. Parameters and both nodes start as
 * null until their setters are called.
 */
using JalvaDor.Contracts.Files.BulkOperations;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.Operations;

/// <summary>
/// State of a bulk file operation.
/// </summary>
internal sealed class FileOperationState
{
    #region construction
    public FileOperationState ()
    {
        // Starts from the default resolution value; callers replace it with SetResolution once a
        // choice is made.
        SetResolution ( default (FileBulkOperationFileAlreadyExistsResolution) );
        // Annotations are created here and cannot be replaced from outside because SetAnnotations
        // is private; callers change the returned object instead.
        SetAnnotations ( new JalvaDor.Contracts.Annotations () );
    }

    #endregion

    #region properties

    public FileOperationParameters GetOperationParameters ()
    {
        return Parameters_;
    }

    public void SetOperationParameters ( FileOperationParameters value )
    {
        Parameters_ = value;
    }

    public IFileSystemNode GetPrimaryNode ()
    {
        return SourceNode_;
    }

    /// <summary>
    /// The primary node is stored in SourceNode_ and the secondary node in TargetNode_.
    /// </summary>
    public void SetPrimaryNode ( IFileSystemNode value )
    {
        SourceNode_ = value;
    }

    public IFileSystemNode GetSecondaryNode ()
    {
        return TargetNode_;
    }

    public void SetSecondaryNode ( IFileSystemNode value )
    {
        TargetNode_ = value;
    }

    public FileBulkOperationFileAlreadyExistsResolution GetResolution ()
    {
        return FileAlreadyExistsResolution_;
    }

    public void SetResolution ( FileBulkOperationFileAlreadyExistsResolution value )
    {
        FileAlreadyExistsResolution_ = value;
    }

    /// <summary>
    /// Annotations.
    /// </summary>
    public JalvaDor.Contracts.Annotations GetAnnotations ()
    {
        return Annotations_;
    }

    private void SetAnnotations ( JalvaDor.Contracts.Annotations value )
    {
        Annotations_ = value;
    }

    #endregion
    #region fields
    private FileOperationParameters                                          Parameters_;
    private IFileSystemNode                                                  SourceNode_;
    private IFileSystemNode                                                  TargetNode_;
    private FileBulkOperationFileAlreadyExistsResolution                     FileAlreadyExistsResolution_;
    private JalvaDor.Contracts.Annotations                               Annotations_;

    #endregion
}
