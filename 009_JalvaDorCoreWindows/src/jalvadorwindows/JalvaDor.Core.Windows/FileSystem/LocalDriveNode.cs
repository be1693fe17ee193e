/*
 * Local file-system node that holds a drive-info reference set through SetDriveInfo; its
 * CacheControl property throws on both read and write.
 */
using System;
using JalvaDor.Contracts.Files.FileSystem.Local;
using JalvaDor.Contracts.Files.FileSystem.Provider;

internal sealed class LocalFileSystemNode : FileSystemNodeBase, ILocalFileSystemNode
{
	public ILocalDriveInfo DriveInfo => driveInfo;

	public void SetDriveInfo(ILocalDriveInfo value)
	{
	    driveInfo = value;
	}

	public override string CacheControl
	{
		get {throw new NotSupportedException();}
		set {throw new NotSupportedException();}
	}

	ILocalDriveInfo driveInfo;
}
