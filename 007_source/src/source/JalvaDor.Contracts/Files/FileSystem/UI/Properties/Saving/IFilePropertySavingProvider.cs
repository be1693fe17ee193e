/*
 * Saves property changes asynchronously, reporting progress through a callback and accepting an
 * optional cancellation token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace JalvaDor.Contracts.Files.FileSystem.UI.Properties.Saving
{
    public interface IFilePropertySavingProvider
	{
		Task SaveChangesAsync(FilePropertyChangeInfo[] changes, Action<FilePropertySavingChangesProgressInfo> progressCallback, CancellationToken cancellationToken = default);
	}
}
