/*
 * Describes one explorer tree node: its id and display data, the provider that owns it, its
 * context menu groups, and a store of string annotations by key.
 */
using System;
using JalvaDor.Contracts.Shell.Menu;

namespace JalvaDor.Contracts.CloudExplorer
{
    public interface ICloudExplorerNode
    {
        bool InitiallyDisplayAsLeaf { get; }
        String Id { get; }
        String Name { get; }
        Object Image { get; }
        ICloudExplorerNodeProvider Provider { get; }
        MenuItemGroup[] ContextMenuItemGroups { get; }
        String[] AnnotationKeys { get; }
        String GetAnnotationValueByKey(String key);
        /// <summary>
        /// Try-form of the annotation lookup, for keys that may be absent.
        /// </summary>
        Boolean TryGetAnnotationValueByKey(String key, out String value);
        void SetAnnotation(String key, String value);
    }
}
