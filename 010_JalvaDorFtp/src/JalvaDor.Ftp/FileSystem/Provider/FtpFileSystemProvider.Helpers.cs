/*
 * Converts a Rebex file-system item into an FtpNode. Directory paths get a trailing slash, so /pub
 * becomes /pub/, and the type, name, size and times are copied over. Permission bits then set
 * read-only (0x100) and hidden (0x80); an FTP item without permissions is marked both, and any
 * other item type throws. The ID is assigned last so that it includes these flags.
 */
using System;
using JalvaDor.Contracts.Files.FileSystem.Provider;

static class NodeMapping
{
	public static FtpNode ToNode (this Rebex.IO.FileSystemItem item)
	{
		var path = item.Path;
		if (item.IsDirectory && path[path.Length - 1] != '/')
			path += "/";

		var file = new FtpNode { Path = path };

		file.NodeType = item.IsDirectory ? FileSystemNodeType.Container : FileSystemNodeType.File;
		file.Name = item.Name;
		file.Size = item.Length;
		file.LastModificationTimeUtc = item.LastWriteTime;
		file.CreationTimeUtc = item.CreationTime;
		ApplyPermissions (file, item);
		NodeIdentityExtensions.AssignId (file);
		return file;
	}

	static void ApplyPermissions (this FtpNode file, Rebex.IO.FileSystemItem item)
	{
		if (item is Rebex.Net.FtpItem) {
			var ftpItem = (Rebex.Net.FtpItem)item;

			if (ftpItem.Permissions != null) {
				file.SetReadOnly (((int)ftpItem.Permissions.Value & 0x100) == 0x100);
				file.SetHidden (((int)ftpItem.Permissions.Value & 0x80) == 0x80);
			} else {
				file.SetReadOnly (true);
				file.SetHidden (true);
			}
		} else if (item is Rebex.Net.SftpItem) {
			var sftpItem = (Rebex.Net.SftpItem)item;

			file.SetReadOnly (((int)sftpItem.Permissions & 0x100) == 0x100);
			file.SetHidden (((int)sftpItem.Permissions & 0x80) == 0x80);
		} else
			throw new ArgumentException (ResourceStrings.GetString (-1251514298));

		// Hidden nodes get no attributes; every other node is marked Readonly, whatever its
		// read-only flag says.
		file.Attributes = file.GetHidden () ? FileSystemNodeAttributes.None : FileSystemNodeAttributes.Readonly;
	}
}
