namespace JalvaDor.Contracts.Operations
{
    public enum OperationType
    {
		General,
		Load,
		Save,
		Delete
    }
}
