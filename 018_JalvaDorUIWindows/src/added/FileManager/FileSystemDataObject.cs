// The data a FileSystemView puts on the clipboard or drags: the selected nodes of a provider, marked with a token
// that tells the view whether the clipboard still holds its own data.
using System;
using System.Collections.Generic;
using System.Windows;
using JalvaDor.Contracts.Files.FileSystem.Provider;

namespace Dialogs
{
    internal sealed class FileSystemDataObject : IDataObject
    {
        private readonly DataObject data = new DataObject();
        private readonly IFileSystemProvider provider;
        private readonly IFileSystemNode[] nodes;
        private readonly string ownerToken;
        private readonly Dictionary<string, object> storedData = new Dictionary<string, object>(StringComparer.Ordinal);
        private readonly FileSystemDataObjectAnnotations annotations = new FileSystemDataObjectAnnotations();
        private bool isAsync;

        public FileSystemDataObject(IFileSystemProvider provider, IFileSystemNode[] nodes)
            : this(provider, nodes, Guid.NewGuid().ToString())
        {
        }

        private FileSystemDataObject(IFileSystemProvider provider, IFileSystemNode[] nodes, string ownerToken)
        {
            this.provider = provider;
            this.nodes = nodes;
            this.ownerToken = ownerToken;
            data.SetData(ResourceStrings.GetString(1711087796), ownerToken);
        }

        public IFileSystemProvider Provider
        {
            get { return provider; }
        }

        public IFileSystemNode[] Nodes
        {
            get { return nodes; }
        }

        public bool IsAsync
        {
            get { return isAsync; }
        }

        public string GetOwnerToken()
        {
            return ownerToken;
        }

        public void SetAsyncMode(bool value)
        {
            isAsync = value;
        }

        /// <summary>Offers the data in the format; a null value offers nothing in it.</summary>
        public void SetData(string format, object value)
        {
            if (value == null)
                return;
            storedData[format] = value;
            data.SetData(format, value);
        }

        public object GetData(string format) { return data.GetData(format); }
        public object GetData(Type format) { return data.GetData(format); }
        public object GetData(string format, bool autoConvert) { return data.GetData(format, autoConvert); }
        public bool GetDataPresent(string format) { return data.GetDataPresent(format); }
        public bool GetDataPresent(Type format) { return data.GetDataPresent(format); }
        public bool GetDataPresent(string format, bool autoConvert) { return data.GetDataPresent(format, autoConvert); }
        public string[] GetFormats() { return data.GetFormats(); }
        public string[] GetFormats(bool autoConvert) { return data.GetFormats(autoConvert); }
        public void SetData(object value) { data.SetData(value); }
        public void SetData(Type format, object value) { data.SetData(format, value); }
        public void SetData(string format, object value, bool autoConvert) { data.SetData(format, value, autoConvert); }

        public IEnumerable<KeyValuePair<string, object>> GetStoredData()
        {
            return storedData;
        }

        public FileSystemDataObjectAnnotations GetAnnotations()
        {
            return annotations;
        }

        /// <summary>A data object of the same nodes and owner token, with no data of its own yet.</summary>
        public FileSystemDataObject CreateCopy()
        {
            return new FileSystemDataObject(provider, nodes, ownerToken);
        }

        public static DragDropEffects DoDragDrop(DependencyObject dragSource, object data, DragDropEffects allowedEffects)
        {
            return DragDrop.DoDragDrop(dragSource, data, allowedEffects);
        }
    }

    /// <summary>Data a FileSystemDataObject keeps without offering it (e.g. the file drop list while the shell window has the focus).</summary>
    internal sealed class FileSystemDataObjectAnnotations
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.Ordinal);

        public void SetAnnotation(string name, object value)
        {
            values[name] = value;
        }

        public T GetValueOrDefault<T>(string name)
        {
            object value;
            return values.TryGetValue(name, out value) && value is T ? (T)value : default(T);
        }
    }
}
