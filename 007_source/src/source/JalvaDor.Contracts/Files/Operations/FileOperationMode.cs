/*
 * Single, multiple, or multiple parallel operation.
 */
namespace JalvaDor.Contracts.Files.Operations
{
    public enum FileOperationMode
    {
        Single,
		Multiple,
		MultipleParallel
	}
}
