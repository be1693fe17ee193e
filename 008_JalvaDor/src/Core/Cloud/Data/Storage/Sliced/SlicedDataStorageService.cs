using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using JalvaDor.Contracts.Data.Storage.Sliced;
using JalvaDor.Contracts.Shell.ResourceLocation;
using JalvaDor.Framework;


namespace Services
{
	/// <summary>
	/// Implements <see cref="ISlicedDataStorageService" /> on top of the file system.
	/// </summary>
	[Export(typeof(ISlicedDataStorageService))]
	internal sealed partial class SlicedDataStorageService : ISlicedDataStorageService
	{
		public SlicedDataStorageService()
		{
		}

		#region Composition

		[Import]
		private IShellResourceLocationService locationService;

		#endregion

		private string settingsDirectory;

		private string GetSettingsDirectory() =>
		LazyInitializer.EnsureInitialized(ref settingsDirectory, ComputeSettingsDirectory);

		private string ComputeSettingsDirectory() =>
		Path.Combine(locationService.SettingsDirectoryPath, ":external:built-in:sliced");


		#region ISlicedDataStorageService

		public IEnumerable<string> Disks => new DisksIterator(this);

		private static string GetDiskFilePath(string diskDirectoryPath)
		{
			return diskDirectoryPath + ":properties";
		}

		private static DiskDocument ReadDiskDocument(string diskDirectoryPath)
		{
			string path = GetDiskFilePath(diskDirectoryPath);
			if (!File.Exists(path))
				return null;
			var props = new DiskDocument();
			props.SetText(File.ReadAllText(path));
			return props;
		}

		private static void WriteDiskDocument(string diskDirectoryPath, DiskDocument props)
		{
			File.WriteAllText(GetDiskFilePath(diskDirectoryPath), props.GetText());
		}

		private string FindOrCreateDiskPath(string name, bool create)
		{
			int hashLength = 3;

			string guid;
			using (SHA1 sha1 = SHA1.Create())
				guid = Base32.GetString(sha1.ComputeHash(Encoding.UTF8.GetBytes(name)));

			string dp = guid[0].ToString() + Path.DirectorySeparatorChar +
				guid[1] + Path.DirectorySeparatorChar +
				guid[2] + Path.DirectorySeparatorChar +
				guid.Substring(hashLength);
			dp = Path.Combine(GetSettingsDirectory(), dp);

			if (Directory.Exists(dp))
			{
				// enumerate folders with a shared path
				// to find which one corresponds to our disk
				foreach (string da in Directory.EnumerateDirectories(dp))
				{
					// try to read the disk identifier
					DiskDocument props = ReadDiskDocument(da);
					if (props != null)
					{
						// test if we are dealing with a right disk
						if (props.GetText() == name)
						{
							// success
							return da;
						}
					}
				}
			}

			if (!create)
				return null;

			for (int i = 0; ; ++i)
			{
				string ep = Path.Combine(dp, i.ToString("X16", NumberFormatInfo.InvariantInfo));
				if (!Directory.Exists(ep))
				{
					// new disk directory is found
					Directory.CreateDirectory(ep);

					// save disk name
					var props = new DiskDocument();
					props.SetText(name);
					WriteDiskDocument(ep, props);

					return ep;
				}
			}
		}

		public bool DoesDiskExist(string name)
		{
			return FindOrCreateDiskPath(name, create: false) != null;
		}

		public ISlicedDataDisk OpenOrCreateDisk(string name)
		{
			return new SlicedDataDisk(name, FindOrCreateDiskPath(name, create: true));
		}

		private static void DeleteDirectoryIfEmpty(string dirPath)
		{
			// check if folder exist
			if (!Directory.Exists(dirPath))
				return;

			// check if folder is empty
			if (Directory.EnumerateFileSystemEntries(dirPath).Any())
				return;

			// remove empty folder
			Directory.Delete(dirPath);
		}

		public void DeleteDisk(string name)
		{
			string ddp = FindOrCreateDiskPath(name, create: false);

			// already deleted?
			if (ddp == null)
				return;

			// delete properties file
			File.Delete(GetDiskFilePath(ddp));

			// delete working directory
			Directory.Delete(ddp, recursive: true);

			// try to cleanup empty folders in the hierarchy
			string path = ddp;

			// 1. check sub-folder
			path = Path.GetDirectoryName(path);
			DeleteDirectoryIfEmpty(path);

			// 2. check parent folder
			path = Path.GetDirectoryName(path);
			DeleteDirectoryIfEmpty(path);

			// 3. check parent folder
			path = Path.GetDirectoryName(path);
			DeleteDirectoryIfEmpty(path);

			// 4. check parent folder
			path = Path.GetDirectoryName(path);
			DeleteDirectoryIfEmpty(path);

			// 5. check parent folder
			path = Path.GetDirectoryName(path);
			DeleteDirectoryIfEmpty(path);
		}

		#endregion
	}
}
