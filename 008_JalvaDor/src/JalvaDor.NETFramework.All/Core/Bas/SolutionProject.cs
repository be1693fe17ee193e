/*
 * Represents a project item with a parent, a name, an ID, annotations and property groups, and
 * builds an ETag from its ID and properties. The ETag is computed only when first read, then
 * cached in etag. It is set back to null when the ID changes or when SetProperty reports a change,
 * and every access to etag happens under lock(this). Name and Parent are not part of the tag and
 * don't clear it.
 */
using System.Security.Cryptography;

internal sealed class SolutionProject : JalvaDor.Contracts.Projects.IProject, JalvaDor.Contracts.Projects.ISolutionItem, JalvaDor.Contracts.Projects.IProjectPropertyGroupContainer
{
    private JalvaDor.Contracts.Projects.ISolutionItem parent;
    private readonly JalvaDor.Contracts.Annotations annotations = new JalvaDor.Contracts.Annotations();
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private System.Collections.Generic.List<JalvaDor.Contracts.Projects.IProjectPropertyGroup> propertyGroups = new System.Collections.Generic.List<JalvaDor.Contracts.Projects.IProjectPropertyGroup>();
    private string name;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private System.Guid id;
    private string etag;
    public JalvaDor.Contracts.Projects.ISolutionItem Parent
    {
        get
        {
            return parent;
        }
        set
        {
            parent = value;
        }
    }
    public JalvaDor.Contracts.Annotations Annotations
    {
        get
        {
            return annotations;
        }
    }
    public System.Collections.Generic.IList<JalvaDor.Contracts.Projects.IProjectPropertyGroup> PropertyGroups
    {
        get
        {
            return propertyGroups;
        }
    }
    public string Name
    {
        get
        {
            return name;
        }
        set
        {
            name = value;
        }
    }
    public System.Guid ID
    {
        get
        {
            return id;
        }
        set
        {
            if (value != id)
            {
                id = value;
                InvalidateETag();
            }
        }
    }
    public string GetProperty(string propertyName)
    {
        return PropertyUtil.pw(propertyGroups, propertyName);
    }
    public void SetProperty(string propertyName, string value)
    {
        if (PropertyUtil.pw(propertyGroups, propertyName, value))
        {
            InvalidateETag();
        }
    }
    public JalvaDor.Contracts.Projects.IProject Clone()
    {
        SolutionProject copy = new SolutionProject();
        copy.Parent = Parent;
        // ID is set before etag is copied, because the ID setter clears etag whenever the value
        // differs.
        copy.ID = ID;
        copy.Name = Name;
        lock (this)
        {
            copy.etag = etag;
        }
        // Properties are replayed through SetProperty, which may clear the copied etag again, so
        // the copy then computes its own.
        foreach (JalvaDor.Contracts.Projects.IProjectProperty item in PropertyUtil.pw(propertyGroups))
        {
            copy.SetProperty(item.Name, item.Value);
        }
        return copy;
    }
    private void InvalidateETag()
    {
        lock (this)
        {
            etag = null;
        }
    }
    public string ETag
    {
        get
        {
            lock (this)
            {
                // On a cache miss, each property's name and value are hashed with SHA-1 as UTF-8.
                // A null name or value is first replaced by a fixed resource text, since
                // Encoding.GetBytes throws on null.
                if (etag == null)
                {
                    JalvaDor.Framework.Security.Cryptography.HashAlgorithmBinaryWriter writer = new JalvaDor.Framework.Security.Cryptography.HashAlgorithmBinaryWriter(new SHA1Managed());
                    foreach (JalvaDor.Contracts.Projects.IProjectProperty property in PropertyUtil.pw(propertyGroups))
                    {
                        writer.Write(System.Text.Encoding.UTF8.GetBytes(property.Name ?? ResourceStrings.GetResourceText(461351748)));
                        writer.Write(System.Text.Encoding.UTF8.GetBytes(property.Value ?? ResourceStrings.GetResourceText(461351748)));
                    }
                    writer.FlushFinalBlock();
                    // The tag is the ID formatted with a resource format string, then a resource
                    // separator, then the Base64 of the 20-byte hash.
                    etag = id.ToString(ResourceStrings.GetResourceText(461343935)) + ResourceStrings.GetResourceText(461351799) + System.Convert.ToBase64String(writer.BaseHashAlgorithm.Hash);
                }
                return etag;
            }
        }
    }
}
