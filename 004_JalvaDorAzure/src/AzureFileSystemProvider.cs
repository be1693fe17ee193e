/*
 * Turns a flat Azure blob listing into blobs plus directory references, and maps listing items to
 * file system nodes. ListBlobItems keeps a set of directory paths already seen and yields missing
 * ancestor directories before each blob, filtered by node type and the records flag. GetNodes
 * converts a blob or CloudBlobDirectory into a node and, in ExtendedInfoForAllChildren mode,
 * recurses into each directory's listing. Both are lazy iterators that run only as callers
 * enumerate.
 */
using JalvaDor.Azure.Contracts.FileSystem;
using JalvaDor.Contracts.FileSystem.Provider;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.WindowsAzure.Storage.Blob;
using JalvaDor.Framework;
using JalvaDor.Contracts.FileSystem.ContextInfo;

internal sealed partial class AzureFileSystemProvider : FileSystemProviderBase, IAzureFileSystemProvider, IFileSystemProvider, IFileSystemContextInfoProvider
{
  private IEnumerable<IListBlobItem> ListBlobItems(CloudBlobClient client, string prefix, FileSystemNodeRetrievalOptions options, IEnumerable<IListBlobItem> items)
  {
    string delimiter = client.DefaultDelimiter;
    HashSet<string> knownDirectories = new HashSet<string>();
    // Seeding the prefix stops the listing root itself from being yielded as a directory and ends
    // the ancestor climb there.
    knownDirectories.Add(prefix);
    // A NodeTypeFilter of None means no filter, so files and directories both pass.
    bool includeFiles = options.NodeTypeFilter == FileSystemNodeType.None || (options.NodeTypeFilter & FileSystemNodeType.File) == FileSystemNodeType.File;
    bool includeDirectories = options.NodeTypeFilter == FileSystemNodeType.None || (options.NodeTypeFilter & FileSystemNodeType.Directory) == FileSystemNodeType.Directory;
    bool includeRecords = (options.Flags & FileSystemNodeRetrievalFlags.IncludeRecords) != FileSystemNodeRetrievalFlags.None;
    foreach (IListBlobItem item in items)
    {
      ICloudBlob blob = item as ICloudBlob;
      if (blob == null)
        continue;

      bool isRecord = false;
      string path = this.od(blob.Uri.AbsoluteUri, true);
      // A blob whose path ends in the delimiter is a directory placeholder: it is yielded once as
      // a directory, then treated as a record.
      if (path.EndsWith(delimiter, StringComparison.Ordinal))
      {
        // The non-short-circuit & makes Add always run, so the directory is registered even when
        // directories are excluded.
        if (knownDirectories.Add(path) & includeDirectories)
          yield return GetBlobDirectoryReference(StringTable.xd(1536783311) + path.TrimEnd(delimiter[0]));

        isRecord = true;
        if (!includeRecords)
          continue;
      }

      if (!isRecord)
        isRecord = tg(path);

      // For "a/b/c.txt" with "/" this gives "a/b/".
      string parentPath = path.Substring(0, path.LastIndexOf(delimiter) + 1);
      if (knownDirectories.Contains(parentPath))
      {
        if (!includeFiles || (isRecord && !includeRecords))
          continue;
        yield return blob;

        continue;
      }

      List<string> missingDirectories = new List<string>();
      string directory = parentPath;
      // Climbs from the parent until it reaches a known path, so "a/b/" adds "a/b/", then "a/",
      // then stops at "" when "" is the prefix.
      while (knownDirectories.Add(directory))
      {
        missingDirectories.Add(directory);
        // Below two characters, Length - 2 would be negative for LastIndexOf, so the climb stops.
        if (directory.Length < 2)
          break;
        directory = directory.Substring(0, directory.LastIndexOf(delimiter, directory.Length - 2) + 1);
      }

      // Walking backwards yields the outermost missing directory first, before its children.
      for (int index = missingDirectories.Count - 1; index >= 0; index--)
      {
        if (includeDirectories)
        {
          yield return GetBlobDirectoryReference(StringTable.xd(1536783311) + missingDirectories[index].TrimEnd(delimiter[0]));
        }
      }

      if (includeFiles && (!isRecord || includeRecords))
      {
        yield return blob;
      }
    }
  }

  private IEnumerable<IAzureFileSystemNode> GetNodes(Microsoft.WindowsAzure.Storage.Blob.CloudBlobClient client, FileSystemNodeRetrievalOptions options, bool withDetails, FileSystemNodeRetrievalOptions nodeOptions, IListBlobItem item)
  {
    if (item is ICloudBlob)
    {
      if (options.NodeTypeFilter == FileSystemNodeType.None || (options.NodeTypeFilter & FileSystemNodeType.File) == FileSystemNodeType.File)
      {
        string path = od(((ICloudBlob)item).Uri.AbsoluteUri, true);
        if ((options.Flags & FileSystemNodeRetrievalFlags.IncludeRecords) != FileSystemNodeRetrievalFlags.None
          || !tg(path))
        {
          yield return tg(client, StringTable.xd(1536783298) + path, (ICloudBlob)item, withDetails, nodeOptions);
        }
      }
    }
    else if (item is CloudBlobDirectory)
    {
      if (options.NodeTypeFilter == FileSystemNodeType.None || (options.NodeTypeFilter & FileSystemNodeType.Directory) == FileSystemNodeType.Directory)
      {
        yield return th(client, StringTable.xd(1536783311) + od(((CloudBlobDirectory)item).Uri.AbsoluteUri, true).TrimEnd(client.DefaultDelimiter[0]), withDetails, nodeOptions);
      }

      // Recursion uses a non-flat listing, so each nested directory is expanded in turn.
      if (options.RetrievalMode == FileSystemChildNodeRetrievalMode.ExtendedInfoForAllChildren)
      {
        foreach (IAzureFileSystemNode node in ((CloudBlobDirectory)item).ListBlobs(false, BlobListingDetails.None, null, null).SelectMany(x => GetNodes(client, options, withDetails, nodeOptions, x)))
        {
          yield return node;
        }
      }
    }
  }
}
