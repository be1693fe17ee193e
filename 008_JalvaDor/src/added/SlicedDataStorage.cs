// Missing pieces of SlicedDataStorageService (lost from the first commit): the disk, the document that names a disk,
// the disk enumeration and the Base32 text of a hash.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using JalvaDor.Contracts.Data.Storage.Sliced;

namespace Services
{
    partial class SlicedDataStorageService
    {
        /// <summary>The names of the disks on this storage.</summary>
        sealed class DisksIterator : IEnumerable<string>
        {
            readonly SlicedDataStorageService _service;

            public DisksIterator(SlicedDataStorageService service) { _service = service; }

            public IEnumerator<string> GetEnumerator() => _service.ListDirectories().GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }
    }

    /// <summary>The document beside a disk directory that holds the disk's name.</summary>
    internal sealed class DiskDocument
    {
        string _text;

        public void SetText(string text) => _text = text;

        public string GetText() => _text;

        public string GetRootPath() => _text;
    }

    /// <summary>A disk: a directory whose files are addressed relative to it.</summary>
    internal sealed class SlicedDataDisk : ISlicedDataDisk
    {
        readonly string _path;

        public SlicedDataDisk(string diskID, string path) { DiskID = diskID; _path = path; }

        public string DiskID { get; }

        string GetPath(string name) => Path.Combine(_path, name.TrimStart('\\', '/').Replace('\\', Path.DirectorySeparatorChar));

        public bool DoesFileExist(string fileName) => File.Exists(GetPath(fileName));

        public Stream OpenFile(string fileName, FileMode fileMode, FileAccess fileAccess)
        {
            var path = GetPath(fileName);
            if (fileAccess != FileAccess.Read) Directory.CreateDirectory(Path.GetDirectoryName(path));
            return new FileStream(path, fileMode, fileAccess, fileAccess == FileAccess.Read ? FileShare.Read : FileShare.None);
        }

        public void DeleteFile(string fileName) => File.Delete(GetPath(fileName));

        public void CreateDirectory(string directoryName) => Directory.CreateDirectory(GetPath(directoryName));

        public void DeleteDirectory(string directoryName, bool recursive) => Directory.Delete(GetPath(directoryName), recursive);
    }
}

/// <summary>Base32 text (RFC 4648 alphabet, no padding) of bytes.</summary>
internal static class Base32
{
    const string Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";

    public static string GetString(byte[] data)
    {
        var text = new StringBuilder((data.Length * 8 + 4) / 5);
        int buffer = 0, bits = 0;
        foreach (var b in data)
        {
            buffer = (buffer << 8) | b;
            for (bits += 8; bits >= 5; bits -= 5)
                text.Append(Alphabet[(buffer >> (bits - 5)) & 31]);
        }
        if (bits > 0) text.Append(Alphabet[(buffer << (5 - bits)) & 31]);
        return text.ToString();
    }
}
