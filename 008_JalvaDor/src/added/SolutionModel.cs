// Missing pieces of 008's solution model (lost from the first commit), written from their callers:
// the root folder, the local disk's connection, property groups, load options and results.
using System;
using System.Collections.Generic;
using System.Linq;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.Workspace;

/// <summary>The solution's root folder: its name follows the file name, and a rename is announced.</summary>
internal sealed class SolutionFolderNode : SolutionNode
{
    event EventHandler Renamed;

    public override string Name
    {
        get { return base.Name; }
        set { if (value == base.Name) return; base.Name = value; Renamed?.Invoke(this, EventArgs.Empty); }
    }

    /// <summary>Subscribes to the rename.</summary>
    internal void bdi(EventHandler handler) => Renamed += handler;
}

/// <summary>The local disk's connection ("This computer"), in no workspace: every solution gives it for its ID (TryGetItem),
/// and 009's local file system provider is its file system (LocalFileSystemService knows it by its CloudProviderID).</summary>
public sealed class SolutionRootItem : IProject
{
    static readonly SolutionRootItem Instance = new SolutionRootItem();

    public static SolutionRootItem bdd() => Instance;

    readonly Dictionary<string, string> m_Properties = new Dictionary<string, string> { { "CloudProviderID", "Local" } };

    // Not Guid.Empty: that is the ID of every solution's root folder, which TryGetItem would then no longer find.
    public Guid ID => new Guid("6D1E0C4B-3F0B-4B7E-9E0A-52D7A1F3C001");
    public string Name { get; set; } = "This computer";
    public ISolutionItem Parent { get; set; }
    public JalvaDor.Contracts.Annotations Annotations { get; } = new JalvaDor.Contracts.Annotations();
    public string ETag => "local";
    public IList<IProjectPropertyGroup> PropertyGroups { get; } = new List<IProjectPropertyGroup>();
    public string GetProperty(string propertyName) => m_Properties.TryGetValue(propertyName, out var value) ? value : null;
    public void SetProperty(string propertyName, string propertyValue) => m_Properties[propertyName] = propertyValue;
    public IProject Clone() => this;
}

internal sealed class ProjectProperty : IProjectProperty
{
    public string Name { get; set; }
    public string Value { get; set; }
}

internal sealed class ProjectPropertyGroup : IProjectPropertyGroup
{
    public IList<IProjectProperty> Properties { get; } = new List<IProjectProperty>();
}

/// <summary>Reads and writes the properties of a property-group container.</summary>
internal static class PropertyUtil
{
    public static IEnumerable<IProjectProperty> pw(List<IProjectPropertyGroup> groups) =>
        groups.SelectMany(g => g.Properties).ToArray();

    public static string pw(List<IProjectPropertyGroup> groups, string name) =>
        groups.SelectMany(g => g.Properties).FirstOrDefault(p => p.Name == name)?.Value;

    /// <summary>Sets (or, with null, removes) a property; true when it changed.</summary>
    public static bool pw(List<IProjectPropertyGroup> groups, string name, string value)
    {
        foreach (var group in groups)
        {
            var property = group.Properties.FirstOrDefault(p => p.Name == name);
            if (property == null) continue;
            if (value == null) { group.Properties.Remove(property); return true; }
            if (property.Value == value) return false;
            property.Value = value;
            return true;
        }
        if (value == null) return false;
        if (groups.Count == 0) groups.Add(new ProjectPropertyGroup());
        groups[0].Properties.Add(new ProjectProperty { Name = name, Value = value });
        return true;
    }
}

internal sealed class LoadOptions
{
    public WorkspaceLoadingContext Context { get; set; }
}

[Flags]
internal enum LoadResultFlags { None = 0, CreateNew = 1, Cancelled = 2, ExitApplication = 4 }

internal sealed class SolutionLoadResult
{
    public Solution2 Solution { get; set; }
    public LoadResultFlags Flags { get; set; }
}

/// <summary>The outcome of a background operation: its value when it succeeded.</summary>
internal sealed class OperationResult
{
    public bool Succeeded { get; set; }
    public SolutionLoadResult Value { get; set; }
}
