/*
 * Creates, loads and saves property stores backed by property-list data. Open reads a plist from a
 * stream in XML or binary form. It makes sure the root is a string-keyed dictionary, adapting an
 * object-keyed one, and wraps it in a store. Save goes the other way: it casts the store to
 * IDictionary and writes it either to a caller's stream or to a file on a named sliced storage
 * disk.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using JalvaDor.Contracts.Data.Properties;
using JalvaDor.Contracts.Data.Storage.Sliced;
using PropertyList;

namespace Services
{
    internal sealed partial class PropertyStoreService : IPropertyStoreService
    {
        #region Services

        /// <summary>
        /// Lazy, so storage is resolved only when the disk-based Save runs.
        /// </summary>
        [Import] private Lazy<ISlicedDataStorageService> slicedStorage;

        #endregion

        #region IPropertyStoreService

        /// <inheritdoc />
        public IPropertyStore Create()
        {
            // The new store gets the default PropertyBag value and no options.
            return new EmptyPropertyStore(default(PropertyBag));
        }

        /// <inheritdoc />
        public IPropertyStore Open(Stream stream, PropertyStoreType type)
        {
            // The public path always passes null options.
            return this.OpenWithOptions(stream, type: type, options: null);
        }

        private IPropertyStore OpenWithOptions(Stream stream, PropertyStoreType type, PropertyBag options)
        {
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));

            // Any type other than Xml is read as binary.
            PlistType plistType = type == PropertyStoreType.Xml
                ? PlistType.Xml
                : PlistType.Binary;

            // The root must be a dictionary; a root of any other kind fails the cast below.
            var plistDictionary = Plist.ReadPlist(stream, plistType);

            IDictionary<String, object> rootDictionary;

            if (plistDictionary is IDictionary<String, object> stringKeyDictionary)
            {
                rootDictionary = stringKeyDictionary;
            }
            else
            {
                // The adapter presents an object-keyed root through string keys so the store sees
                // one shape.
                rootDictionary = new StringKeyDictionaryAdapter<String>((IDictionary<object, object>)plistDictionary);
            }

            return new EmptyPropertyStore(new PropertyStoreDictionaryAdapter(rootDictionary), options);
        }

        /// <inheritdoc />
        public void Save(IPropertyStore store, Stream stream, PropertyStoreType type)
        {
            if (store == null)
                throw new ArgumentNullException(nameof(store));
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));

            // Same Xml-or-binary mapping as Open; the store must implement IDictionary for the
            // cast to succeed.
            if (type == PropertyStoreType.Xml)
            {
                Plist.WriteXml((IDictionary)store, stream);
            }
            else
            {
                Plist.WriteBinary((IDictionary)store, stream);
            }
        }

        /// <inheritdoc />
        public void Save(IPropertyStore store, String diskName, String diskRelativePath, PropertyStoreType storeType)
        {
            // Creates the disk if it is absent; FileMode.Create overwrites an existing file at
            // that path.
            var disk = slicedStorage.Value.OpenOrCreateDisk(diskName);
            using (var stream = disk.OpenFile(diskRelativePath, FileMode.Create, FileAccess.Write))
            {
                this.Save(store, stream, storeType);
            }
        }

        #endregion
    }
}
