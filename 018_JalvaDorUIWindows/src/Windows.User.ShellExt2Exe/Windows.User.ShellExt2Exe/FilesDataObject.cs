using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.IO;
using System.Linq;

using JalvaDor.Windows.Contracts.Files.FileSystem.Local;
using JalvaDor.UI.Windows.Utilities.Data;
using JalvaDor.UI.Windows.Utilities.Native.Types;
using JalvaDor.UI.Windows.Utilities.Win32;

using DF = System.Windows.Forms.DataFormats;

using IDO = System.Runtime.InteropServices.ComTypes.IDataObject;

internal sealed class DataObjectFileSource : IVirtualDirectoryMedium
{
	public readonly System.Windows.IDataObject DataObject;
	private readonly IDO System_Runtime_InteropServices_ComTypes_IDataObject;

	private bool cachedFilesGot;
	private FileDescriptor[] cachedFiles;
	private Dictionary<string, int> cachedFilesIndicesByName = new Dictionary<string, int>();

	public DataObjectFileSource(System.Windows.IDataObject dataObject)
	{
		if (dataObject == null)
			throw new ArgumentNullException(nameof(dataObject));

		if (!IsPresent(dataObject))
			throw new InvalidOperationException("The specified data object contains no huge data files to read.");

		DataObject = dataObject;
		System_Runtime_InteropServices_ComTypes_IDataObject = (IDO)dataObject;
	}

	public static bool IsPresent(System.Windows.IDataObject dataObject)
	{
		return dataObject.GetDataPresent(ResourceStrings.GetString(1711087103)) && dataObject.GetDataPresent(ResourceStrings.GetString(1711087013));
	}

	private void EnsureFilesEnumerated()
	{
		if (cachedFilesGot)
			return;

		cachedFiles = GetFilesDescriptors();
		cachedFilesGot = true;
	}

	private FileDescriptor[] GetFilesDescriptors()
	{
		if (!DataObject.GetDataPresent(ResourceStrings.GetString(1711087103)))
			return null;

		MemoryStream resourceStream = DataObject.GetData(ResourceStrings.GetString(1711087103)) as MemoryStream;

		if (resourceStream == null)
			return null;

		byte[] contents = resourceStream.ToArray();

		resourceStream.Close();

		int descriptorsOffset = (int)Marshal.OffsetOf(typeof(FILEGROUPDESCRIPTORW), "fgd");
		int descriptorSize = Marshal.SizeOf(typeof(FILEDESCRIPTORW));

		if (contents.Length < descriptorsOffset)
			return null;

		byte[] buffer = new byte[Math.Max(contents.Length, Marshal.SizeOf(typeof(FILEGROUPDESCRIPTORW)))];
		Buffer.BlockCopy(contents, 0, buffer, 0, contents.Length);

		IntPtr pointer = IntPtr.Zero;
		try
		{
			pointer = Marshal.AllocHGlobal(buffer.Length);
			Marshal.Copy(buffer, 0, pointer, buffer.Length);

			FILEGROUPDESCRIPTORW structure = (FILEGROUPDESCRIPTORW)Marshal.PtrToStructure(pointer, typeof(FILEGROUPDESCRIPTORW));

			if ((long)structure.cItems < 0 || (long)structure.cItems > (contents.Length - descriptorsOffset) / descriptorSize)
				return null;

			FileDescriptor[] result = new FileDescriptor[structure.cItems];
			IntPtr fileDescriptorPointer = IntPtr.Add(pointer, descriptorsOffset);

			for (int i = 0; i < (long)structure.cItems; i++)
			{
				FILEDESCRIPTORW fileDescriptorStructure = (FILEDESCRIPTORW)Marshal.PtrToStructure(fileDescriptorPointer, typeof(FILEDESCRIPTORW));
				FileDescriptor fileDescriptor = GetFileDescriptor(ref fileDescriptorStructure);

				result[i] = fileDescriptor;

				if (!string.IsNullOrEmpty(fileDescriptor.Name))
					cachedFilesIndicesByName[fileDescriptor.Name] = i;

				fileDescriptorPointer = IntPtr.Add(fileDescriptorPointer, Marshal.SizeOf(fileDescriptorStructure));
			}

			FileDescriptor[] directories = GetDirectoryFileDescriptors(result);

			if (directories.Length == 0)
				return result;

			List<FileDescriptor> combinedResult = new List<FileDescriptor>(result);
			combinedResult.AddRange(directories);

			foreach (FileDescriptor directory in directories)
				cachedFilesIndicesByName[directory.Name] = cachedFilesIndicesByName.Count;

			return combinedResult.ToArray();
		}
		finally
		{
			if (pointer != IntPtr.Zero)
				Marshal.FreeHGlobal(pointer);
		}
	}

	private FileDescriptor[] GetDirectoryFileDescriptors(FileDescriptor[] fileDescriptors)
	{
		char separatorChar = Path.DirectorySeparatorChar;
		string rootDirectoryName = separatorChar.ToString();

		HashSet<string> result = new HashSet<string>();

		HashSet<string> directoriesDefinitive = new HashSet<string>();
		HashSet<string> directoriesUsed = new HashSet<string>();

		foreach (FileDescriptor fileDescriptor in fileDescriptors)
		{
			if (string.IsNullOrEmpty(fileDescriptor.Name))
				continue;

			if (fileDescriptor.Name == rootDirectoryName)
				continue;

			string fileDescriptorName = fileDescriptor.Name;

			FileAttributes? attributes = fileDescriptor.Attributes;
			if (attributes.HasValue && (attributes.Value & FileAttributes.Directory) == FileAttributes.Directory)
			{
				fileDescriptorName = fileDescriptorName.TrimEnd(Path.DirectorySeparatorChar);

				if (directoriesDefinitive.Add(fileDescriptorName))
					result.Remove(fileDescriptorName);

				directoriesUsed.Add(fileDescriptorName);
			}

			string parentDirectoryName;
			for (parentDirectoryName = Path.GetDirectoryName(fileDescriptorName); !string.IsNullOrEmpty(parentDirectoryName) && parentDirectoryName != rootDirectoryName;
				parentDirectoryName = Path.GetDirectoryName(parentDirectoryName))
			{
				if (!directoriesUsed.Add(parentDirectoryName))
					break;

				if (!directoriesDefinitive.Contains(parentDirectoryName) && !result.Add(parentDirectoryName))
					break;
			}
		}

		return result.Count == 0 ? new FileDescriptor[0] : result.Select(x => new FileDescriptor { Name = x, Attributes = FileAttributes.Directory }).ToArray();
	}

	private FileDescriptor GetFileDescriptor(ref FILEDESCRIPTORW fileDescriptorStructure)
	{
		const uint FD_CLSID = 0x00000001;
		const uint FD_ATTRIBUTES = 0x00000004;
		const uint FD_CREATETIME = 0x00000008;
		const uint FD_ACCESSTIME = 0x00000010;
		const uint FD_WRITESTIME = 0x00000020;
		const uint FD_FILESIZE = 0x00000040;

		FileDescriptor fileDescriptor = new FileDescriptor();
		fileDescriptor.Name = fileDescriptorStructure.cFileName;
		if (fileDescriptor.Name != null)
			fileDescriptor.Name = fileDescriptor.Name.Replace('/', Path.DirectorySeparatorChar);

		if ((fileDescriptorStructure.dwFlags & FD_CLSID) == FD_CLSID)
			fileDescriptor.Clsid = fileDescriptorStructure.clsid;

		if ((fileDescriptorStructure.dwFlags & FD_ATTRIBUTES) == FD_ATTRIBUTES)
			fileDescriptor.Attributes = (FileAttributes?)fileDescriptorStructure.dwFileAttributes;

		if ((fileDescriptorStructure.dwFlags & FD_CREATETIME) == FD_CREATETIME)
			fileDescriptor.CreationTime = DateTime.FromFileTimeUtc((long)fileDescriptorStructure.ftCreationTime.dwHighDateTime << 32 | (uint)fileDescriptorStructure.ftCreationTime.dwLowDateTime);

		if ((fileDescriptorStructure.dwFlags & FD_ACCESSTIME) == FD_ACCESSTIME)
			fileDescriptor.LastAccessTime = DateTime.FromFileTimeUtc((long)fileDescriptorStructure.ftLastAccessTime.dwHighDateTime << 32 | (uint)fileDescriptorStructure.ftLastAccessTime.dwLowDateTime);

		if ((fileDescriptorStructure.dwFlags & FD_WRITESTIME) == FD_WRITESTIME)
			fileDescriptor.LastWriteTime = DateTime.FromFileTimeUtc((long)fileDescriptorStructure.ftLastWriteTime.dwHighDateTime << 32 | (uint)fileDescriptorStructure.ftLastWriteTime.dwLowDateTime);

		if ((fileDescriptorStructure.dwFlags & FD_FILESIZE) == FD_FILESIZE)
			fileDescriptor.Size = (long)fileDescriptorStructure.nFileSizeHigh << 32 | fileDescriptorStructure.nFileSizeLow;

		return fileDescriptor;
	}

	#region IVirtualDirectoryMedium

	public int GetFilesCount()
	{
		EnsureFilesEnumerated();
		return cachedFiles == null ? 0 : cachedFiles.Length;
	}

	private void ValidateIndex(int index)
	{
		if (index < 0)
			throw new IndexOutOfRangeException();

		EnsureFilesEnumerated();

		int filesCount = GetFilesCount();

		if (index >= filesCount)
			throw new IndexOutOfRangeException();
	}

	public FileDescriptor GetFileDescriptor(int index)
	{
		ValidateIndex(index);
		return cachedFiles[index];
	}

	public FileDescriptor GetFileDescriptor(string name)
	{
		return !TryGetIndex(name, out int index) ? null : GetFileDescriptor(index);
	}

	public int GetFileIndexByName(string name)
	{
		return !TryGetIndex(name, out int index) ? -1 : index;
	}

	public bool TryGetIndex(string name, out int index)
	{
		index = -1;

		if (string.IsNullOrEmpty(name))
			return false;

		EnsureFilesEnumerated();

		return cachedFilesIndicesByName.TryGetValue(name, out index);
	}

	public Stream GetFileData(int index)
	{
		ValidateIndex(index);

		const string unsupportedKindMessage = "The stream data format used by this application is not supported.";

		FORMATETC formatEt = new FORMATETC();
		formatEt.cfFormat = (short)DF.GetFormat(ResourceStrings.GetString(1711087013)).Id;
		formatEt.dwAspect = DVASPECT.DVASPECT_CONTENT;
		formatEt.lindex = index;
		formatEt.ptd = IntPtr.Zero;
		formatEt.tymed = TYMED.TYMED_ISTREAM;

		STGMEDIUM stgMedium = new STGMEDIUM();

		try
		{
			System_Runtime_InteropServices_ComTypes_IDataObject.GetData(ref formatEt, out stgMedium);
		}
		catch (Exception e) when (e.HResult < 0)
		{
			const int E_FILENOTFOUND = unchecked((int)0x80070002);
			const int DV_E_FORMATETC = unchecked((int)0x80040064);
			const int DV_E_TYMED = unchecked((int)0x80040069);
			const int STG_E_FILENOTFOUND = unchecked((int)0x80030002);

			switch (e.HResult)
			{
				case STG_E_FILENOTFOUND:
				case E_FILENOTFOUND:
					{
						throw new FileNotFoundException(Win32Utilities.GetErrorMessage(e.HResult, GetFileDescriptor(index).Name), e);
					}
				case DV_E_FORMATETC:
				case DV_E_TYMED:
					{
						throw new NotSupportedException(unsupportedKindMessage);
					}
			}

			throw;
		}

		switch (stgMedium.tymed)
		{
			case TYMED.TYMED_ISTREAM:
				{
					System.Runtime.InteropServices.ComTypes.IStream iStreamPointer = (System.Runtime.InteropServices.ComTypes.IStream)Marshal.GetObjectForIUnknown(stgMedium.unionmember);
					Marshal.Release(stgMedium.unionmember);

					ComStreamWrapper streamWrapper = new ComStreamWrapper(iStreamPointer);

					FileDescriptor fileDescriptor = GetFileDescriptor(index);
					streamWrapper.LengthOverride = fileDescriptor.Size;

					return streamWrapper;
				}

			default:
				return null;
		}
	}

	public Stream GetFileData(string name)
	{
		return !TryGetIndex(name, out int index) ? null : GetFileData(index);
	}

	#endregion
}
