/*
 * Operation kinds such as load, save, delete, encryption and decryption.
 */
namespace JalvaDor.Contracts.Operations
{
    public enum OperationType
    {
		General,
		Load,
		Save,
		Delete,
		Encryption,
		Decryption,
		Indeterminate
    }
}
