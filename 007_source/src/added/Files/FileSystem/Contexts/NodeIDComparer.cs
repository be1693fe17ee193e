// Missing from the first commit: written from its callers.
using System;
using System.Collections.Generic;
using JalvaDor.Contracts.Files.FileSystem.Provider;

namespace JalvaDor.Contracts.Files.FileSystem.Contexts
{
    /// <summary>Compares file system node IDs the way their provider does.</summary>
    public interface INodeIDComparer : IEqualityComparer<string>
    {
    }

    public class NodeIDComparer : INodeIDComparer
    {
        readonly IFileSystemProvider provider;
        readonly IDComparisonType comparisonType;

        public NodeIDComparer(IFileSystemProvider provider, IDComparisonType comparisonType)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
            this.comparisonType = comparisonType;
        }

        string Key(string id) => id == null ? null : provider.GetNodeIDComparisonKey(id, comparisonType);

        public bool Equals(string x, string y) => string.Equals(Key(x), Key(y), StringComparison.Ordinal);

        public int GetHashCode(string id) => Key(id)?.GetHashCode() ?? 0;
    }

    /// <summary>File system constants.</summary>
    public static class С
    {
        public const string NameFilterAll = "*";
    }
}
