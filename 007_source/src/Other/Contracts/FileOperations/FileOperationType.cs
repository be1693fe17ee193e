/*
 * Kinds of single file operation: Copy, Move, Delete and CreateDirectory, numbered 0 to 3.
 */
namespace JalvaDor.Contracts.FileOperations
{
    public enum FileOperationType
    {
        Copy,
        Move,
        Delete,
        CreateDirectory
    }
}
