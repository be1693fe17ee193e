/*
 * Models a solution with an ID, annotations, a root folder, property groups, version numbers, a
 * file path and an optional password. The file path and the root folder's name are kept in step in
 * both directions. Setting FilePath renames the root folder after the file name, and
 * OnRootFolderRenamed, which is passed to rootFolder.bdi, rebuilds the path from the folder's
 * name. The updatingFilePath flag stops these two directions from feeding back into each other.
 */
using System.Linq;
using System.Security;

internal sealed class Solution2 : JalvaDor.Contracts.Projects.ISolution, JalvaDor.Contracts.Projects.IProjectPropertyGroupContainer
{
    private System.Guid id;
    private readonly JalvaDor.Contracts.Annotations annotations = new JalvaDor.Contracts.Annotations();
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private SolutionFolderNode rootFolder = new SolutionFolderNode();
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private System.Collections.Generic.List<JalvaDor.Contracts.Projects.IProjectPropertyGroup> propertyGroups = new System.Collections.Generic.List<JalvaDor.Contracts.Projects.IProjectPropertyGroup>();
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool updatingFilePath;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private string filePath;
    private SecureString password;
    private System.Version version;
    private System.Version minimumVersion;
    public Solution2()
    {
        rootFolder.bdi(OnRootFolderRenamed);
    }
    public System.Guid ID
    {
        get
        {
            return id;
        }
        set
        {
            id = value;
        }
    }
    private void OnRootFolderRenamed(object sender, System.EventArgs e)
    {
        // Nothing happens while FilePath's setter is itself renaming the folder, or while no path
        // exists. Otherwise the directory and extension are kept and only the name is replaced:
        // dir\Old.sln with the name New becomes dir\New.sln.
        if (!updatingFilePath && filePath!=null)
        {
            string directoryName = System.IO.Path.GetDirectoryName(filePath);
            string extension = System.IO.Path.GetExtension(filePath);
            string newPath = System.IO.Path.Combine(directoryName, rootFolder.Name) + extension;
            filePath = newPath;
        }
    }
    public JalvaDor.Contracts.Annotations Annotations
    {
        get
        {
            return annotations;
        }
    }
    public string FilePath
    {
        get
        {
            return filePath;
        }
        set
        {
            // Assigning the same path again does nothing, so the folder name isn't reassigned.
            if (value != filePath)
            {
                updatingFilePath = true;
                try
                {
                    filePath = value;
                    if (string.IsNullOrEmpty(filePath))
                    {
                        // A null or empty path clears the root folder name.
                        rootFolder.Name = string.Empty;
                    }
                    else
                    {
                        rootFolder.Name = System.IO.Path.GetFileNameWithoutExtension(filePath);
                    }
                }
                finally
                {
                    // The flag is reset in finally, so a Name setter that throws can't leave the
                    // handler switched off.
                    updatingFilePath = false;
                }
            }
        }
    }
    public System.Version Version
    {
        get
        {
            return version;
        }
        set
        {
            version = value;
        }
    }
    public System.Version MinimumVersion
    {
        get
        {
            return minimumVersion;
        }
        set
        {
            minimumVersion = value;
        }
    }
    public JalvaDor.Contracts.Projects.ISolutionFolder RootFolder
    {
        get
        {
            return rootFolder;
        }
    }
    public override string ToString()
    {
        // Falls back to the type name when the root folder's name is null.
        return rootFolder.Name ?? base.ToString();
    }
    public JalvaDor.Contracts.Projects.ISolutionFolder CreateFolder(JalvaDor.Contracts.Projects.ISolutionFolder parent)
    {
        // Each call makes a new node with a fresh Guid and the given parent. This class does not
        // store the node.
        SolutionNode folder = new SolutionNode();
        folder.ID = System.Guid.NewGuid();
        folder.Parent = parent;
        return folder;
    }
    public JalvaDor.Contracts.Projects.ISolutionItem TryGetItem(System.Guid itemId)
    {
        // The item from SolutionRootItem.bdd() is checked first, then the root folder and each of
        // its descendants. The result is null when nothing matches.
        SolutionRootItem rootItem = SolutionRootItem.bdd();
        if (rootItem.ID.Equals(itemId))
        {
            return rootItem;
        }
        return RootFolder.DescendantItemsAndSelf.FirstOrDefault((JalvaDor.Contracts.Projects.ISolutionItem item) => item.ID.Equals(itemId));
    }
    public System.Collections.Generic.IList<JalvaDor.Contracts.Projects.IProjectPropertyGroup> PropertyGroups
    {
        get
        {
            return propertyGroups;
        }
    }
    public string GetProperty(string propertyName)
    {
        return PropertyUtil.pw(propertyGroups, propertyName);
    }
    public void SetProperty(string propertyName, string value)
    {
        PropertyUtil.pw(propertyGroups, propertyName, value);
    }
    /// <summary>
    /// The returned instance is read-only, and the next SetPassword disposes it, so callers must
    /// not keep it past that call.
    /// </summary>
    internal SecureString GetPassword()
    {
        return password;
    }
    public void SetPassword(SecureString newPassword)
    {
        // Null clears the password, and an empty one throws before anything changes. A non-empty
        // password is copied and made read-only, so the caller still owns its own instance and may
        // dispose it.
        if (newPassword != null)
        {
            if ( newPassword.Length == 0)
            {
                throw new System.Exception(ResourceStrings.GetResourceText(461350769));
            }
            newPassword = newPassword.Copy();
            newPassword.MakeReadOnly();
        }
        if (password != null)
        {
            // The previous copy belongs to this class and is disposed when it is replaced.
            password.Dispose();
        }
        password = newPassword;
    }
    public bool HasPassword
    {
        get
        {
            return password != null;
        }
    }
}
