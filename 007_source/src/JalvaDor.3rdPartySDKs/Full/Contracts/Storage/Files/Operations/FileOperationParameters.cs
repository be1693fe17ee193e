/*
 * Describes a file operation by type, mode, source location and target location. Its Operations
 * array can hold further instances of the same class, so operations can nest into a tree. Only
 * Annotations gets a value when an instance is built.
 */
namespace JalvaDor.Contracts.Files.Operations
{
	public class FileOperationParameters
	{
		private FileOperationType _operationType;
		private FileOperationMode _mode;
		private FileOperationLocation _sourceLocation;
		private FileOperationLocation _targetLocation;
		private FileOperationParameters[] _operations;
		/// <summary>
		/// A new object is made for each instance, but the public setter can still replace it with
		/// null.
		/// </summary>
		private Annotations _annotations = new Annotations();
		public FileOperationParameters()
		{
		}
		public FileOperationType OperationType
		{
			get { return _operationType; }
			set { _operationType = value; }
		}
		public FileOperationMode Mode
		{
			get { return _mode; }
			set { _mode = value; }
		}
		public FileOperationLocation SourceLocation
		{
			get { return _sourceLocation; }
			set { _sourceLocation = value; }
		}
		public FileOperationLocation TargetLocation
		{
			get { return _targetLocation; }
			set { _targetLocation = value; }
		}
		public FileOperationParameters[] Operations
		{
			get { return _operations; }
			set { _operations = value; }
		}
		public Annotations Annotations
		{
			get { return _annotations; }
			set { _annotations = value; }
		}
	}
}
