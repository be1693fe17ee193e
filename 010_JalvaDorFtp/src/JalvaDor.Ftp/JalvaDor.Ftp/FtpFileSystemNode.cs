/*
 * Holds the fields packed into an FTP node ID: path, two Y/N flags, a size and a modification
 * time. Parse unpacks an ID, and FormatKey appends a fixed suffix to a normalized path.
 */
using System;

internal sealed class FileNodeInfo
{
    bool _flagged;
    bool _marked;
    bool _directory;
    string _path;
    long? _size;
    DateTime? _modified;

    public bool GetFlagged() { return _flagged; }
    public void SetFlagged(bool value) { _flagged = value; }

    public bool GetMarked() { return _marked; }
    public void SetMarked(bool value) { _marked = value; }

    public bool GetDirectory() { return _directory; }
    public void SetDirectory(bool value) { _directory = value; }

    public string GetPath() { return _path; }
    public void SetPath(string value) { _path = value; }

    public long? GetSize() { return _size; }
    /// <summary>
    /// This long? overload writes _size, which is the value GetSize returns.
    /// </summary>
    public void SetModified(long? value) { _size = value; }

    public DateTime? GetModified() { return _modified; }
    public void SetModified(DateTime? value) { _modified = value; }

    /// <summary>
    /// Returns null for a null or empty ID, for one without the separator, for one with fewer than
    /// six characters from the separator on, or for one lacking '@' after the flags. Everything
    /// before the separator is the path, and the separator is taken to be three characters long.
    /// </summary>
    public static FileNodeInfo Parse(string nodeID)
    {
        if (string.IsNullOrEmpty(nodeID))
            return null;

        int spos = nodeID.IndexOf(ResourceStrings.GetString(-1251514271));
        const int separatorLength = 3;
        if (spos == -1 || (nodeID.Length - spos) < (separatorLength + 3))
            return null;

        int numIndex = spos + separatorLength;
        FileNodeInfo node = new FileNodeInfo();
        node.SetPath(nodeID.Substring(0, spos));
        node.SetFlagged(nodeID[numIndex++] == 'Y');
        node.SetMarked(nodeID[numIndex++] == 'Y');
        node.SetModified((long?)null);
        node.SetModified((DateTime?)null);
        node.SetDirectory(false);

        int length = node.GetPath().Length;
        // A trailing slash marks a directory and is stripped, except for the root: "/dir/" becomes
        // "/dir" as a directory, while "/" stays "/".
        if (length > 0 && node.GetPath()[length - 1] == '/')
        {
            if (length > 1)
                node.SetPath(node.GetPath().Substring(0, length - 1));
            node.SetDirectory(true);
        }

        nodeID = nodeID.Substring(numIndex);
        spos = nodeID.IndexOf('@');
        if (spos == -1)
            return null;

        // Text before '@' is the size and text after it is the modification time. A part that
        // fails to parse stays null rather than rejecting the ID.
        string clString = nodeID.Substring(0, spos), mdString = nodeID.Substring(spos + 1, nodeID.Length - spos - 1);
        long cLength;
        if (long.TryParse(clString, out cLength))
            node.SetModified((long?)cLength);

        DateTime mDateTime = new DateTime();
        if (DateTime.TryParse(mdString, out mDateTime))
            node.SetModified((DateTime?)mDateTime);

        return node;
    }

    public static string FormatKey(string path)
    {
        path = FtpFileSystemProvider.NormalizeFtpPath(path);
        return path + ResourceStrings.GetString(-1251514241);
    }
}
