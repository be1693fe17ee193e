namespace JalvaDor.Azure.Contracts.FileSystem
{
	public interface IAzureFileOperationsLogicService
	{
		/// <summary>
		/// Determines whether when uploading blob, we should upload it as page blob.
		/// </summary>
		/// <returns><c>true</c> if file should be uploaded as page blob, regardless
		/// the source file type; otherwise, <c>false</c> if the blob type should follow
		/// the source file type.</returns>
		/// <param name="sourceConnectionString">Source file connection string.</param>
		/// <param name="sourceFileNodeId">Source file node identifier.</param>
		bool ShouldUploadAsPageBlob(string sourceConnectionString, string sourceFileNodeId);
	}
}
