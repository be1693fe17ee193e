using System.IO;

namespace JalvaDor.Contracts.Data.Storage.Sliced
{
    /// <summary>
    /// Provides a sliced data disk component.
    /// </summary>
    /// <remarks>
    /// Sliced data disk is a data storage that represents hierarchical way for data access. In other words it allows
    /// slicing all the bulk of data into meaningful data components, to access them in a context.
    /// </remarks>
    public interface ISlicedDataDisk
    {
        /// <summary>
        /// Gets the ID of a disk.
        /// </summary>
        string DiskID { get; }

        /// <summary>
        /// Determines whether the file with specified name exists.
        /// </summary>
        /// <param name="fileName">The file name.</param>
        /// <returns>A value which is equals to <c>true</c> if file exists; <c>false</c> otherwise.</returns>
        bool DoesFileExist(string fileName);

        /// <summary>
        /// Opens the file with specified name and access.
        /// The file name is relative to this sliced disk.
        /// </summary>
        /// <param name="fileName">
        /// The file name relative to this sliced disk.
        /// This value should not contain any full disk path information.
        /// For example:
        /// Sample invalid name (not accepatable): "C:\TEMP\SAMPLE.TXT;... "   <br />
        /// Sample valid name:    "\TEMP\SAMPLE.TXT;... "
        /// </param>
        /// <param name="fileMode">The file mode.</param>
        /// <param name="fileAccess">The file access mode.</param>
        /// <returns>A stream for access to file.</returns>
        Stream OpenFile(string fileName, FileMode fileMode, FileAccess fileAccess);

        /// <summary>
        /// Deletes a file with specified name.
        /// The file name is relative to this sliced disk.
        /// </summary>
        /// <param name="fileName">
        /// The file name relative to this sliced disk.
        /// This value should not contain any full disk path information.
        /// For example:
        /// Sample invalid file name (not accepatable): "C:\TEMP\SAMPLE.TXT;... "   <br />
        /// Sample valid file name:    "\TEMP\SAMPLE.TXT;... "
        /// </param>
        void DeleteFile(string fileName);

        /// <summary>
        /// Creates the directory with specified name.
        /// </summary>
        /// <param name="directoryName">
        /// The directory name relative to this sliced disk.
        /// This value should not contain any full disk path information.
        /// For example:
        /// Sample invalid directory name (not accepatable): "C:\TEMP"   <br />
        /// Sample valid directory name:    "\TEMP"
        ///
        /// </param>
        void CreateDirectory(string directoryName);

        /// <summary>
        /// Deletes the directory with specified name.
        /// </summary>
        /// <param name="directoryName">
        /// The directory name relative to this sliced disk.
        /// This value should not contain any full disk path information.
        /// For example:
        /// Sample invalid directory name (not accepatable): "C:\TEMP"   <br />
        /// Sample valid directory name:    "\TEMP"
        /// </param>
        /// <param name="recursive">The value which should be set to true if subfolders should be deleted as well.</param>
        void DeleteDirectory(string directoryName, bool recursive);
    }
}
