using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace JalvaDor.Contracts.Tables.Provider
{
    /// <summary>
    /// Represents a collection of table entity properties.
    /// All particular properties of a collection shouldhave a unique name within that collection, otherwise a property with a given name may not be returned (this limitation is intetional).
    /// </summary>
    public class PropertyCollection : IEnumerable<ITableEntityProperty>
    {
        /// <summary>
        /// The property creator.
        /// </summary>
        PropertyCreator creator;


        /// <summary>
        /// The property name comparer.
        /// </summary>
        IEqualityComparer<String> nameComparer;


        /// <summary>
        /// The properties.
        /// </summary>
        List<ITableEntityProperty> properties;


        /// <summary>
        /// The property-to-index mapping.
        /// </summary>
        Dictionary<String, Int32> propertyIndices;


        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyCollection"/> class.
        /// </summary>
        /// <param name="propertyCreator">The property creator.</param>
        /// <param name="propertyNameComparer">The property name comparer.</param>
        /// <exception cref="ArgumentNullException">propertyCreator</exception>
        public PropertyCollection(PropertyCreator propertyCreator, IEqualityComparer<String> propertyNameComparer)
        {
            if (propertyCreator == null)
            {
                throw new ArgumentNullException(j.az(-577602001));
            }


            if (propertyNameComparer == null)
            {
                throw new ArgumentNullException(j.az(-577602012));
            }


            creator = propertyCreator;
            nameComparer = propertyNameComparer;
            this.properties = new List<ITableEntityProperty>();
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyCollection" /> class.
        /// </summary>
        /// <param name="properties">The properties.</param>
        /// <param name="propertyCreator">The property creator.</param>
        /// <param name="propertyNameComparer">The property name comparer.</param>
        /// <exception cref="ArgumentNullException">properties
        /// or
        /// propertyCreator</exception>
        public PropertyCollection(IEnumerable<ITableEntityProperty> properties, PropertyCreator propertyCreator, IEqualityComparer<String> propertyNameComparer)
        {
            if (properties == null)
            {
                throw new ArgumentNullException(j.az(-577601959));
            }


            if (propertyCreator == null)
            {
                throw new ArgumentNullException(j.az(-577601970));
            }


            if (propertyNameComparer == null)
            {
                throw new ArgumentNullException(j.az(-577601981));
            }


            creator = propertyCreator;
            nameComparer = propertyNameComparer;
            this.properties = new List<ITableEntityProperty>(properties);
        }


        /// <summary>
        /// Gets the <see cref="ITableEntityProperty" /> with the specified property index.
        /// </summary>
        /// <value>
        /// The <see cref="ITableEntityProperty" />.
        /// </value>
        /// <param name="index">The property index.</param>
        /// <returns>The property.</returns>
        public ITableEntityProperty this[int index]
        {
            get { return properties[index]; }
        }


        /// <summary>
        /// Fills the property index dictionary.
        /// </summary>
        private void EnsurePropertyIndices()
        {
            if (propertyIndices != null)
            {
                return;
            }


            propertyIndices = new Dictionary<string, int>(properties.Count, nameComparer);


            for (int x = 0; x < properties.Count; x++)
            {
                var prop = properties[x];
                propertyIndices[prop.Name] = x;
            }
        }


        /// <summary>
        /// Gets the <see cref="ITableEntityProperty" /> with the specified property name.
        /// </summary>
        /// <value>
        /// The <see cref="ITableEntityProperty" />.
        /// </value>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns>The property.</returns>
        /// <exception cref="System.Collections.Generic.KeyNotFoundException">In case a property with such a name does not exist.</exception>
        public ITableEntityProperty this[string propertyName]
        {
            get
            {
                EnsurePropertyIndices();
                return properties[propertyIndices[propertyName]];
            }
        }


        /// <summary>
        /// Gets the number of properties in the collection.
        /// </summary>
        public int Count
        {
            get { return properties.Count; }
        }


        /// <summary>
        /// Gets the property names.
        /// </summary>
        public IEnumerable<String> PropertyNames
        {
            get { return properties.Select(x => x.Name); }
        }


        /// <summary>
        /// Sets a property.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        /// <param name="type">The type of the property.</param>
        /// <param name="value">The value to set.</param>
        public void SetProperty(String propertyName, TableEntityPropertyType type, Object value)
        {
            var prop = creator(propertyName, type, value);
            EnsurePropertyIndices();


            int propIndex = -1;
            if (propertyIndices.TryGetValue(propertyName, out propIndex))
            {
                properties[propIndex] = prop;
            }
            else
            {
                properties.Add(prop);
                propertyIndices[prop.Name] = properties.Count - 1;
            }
        }


        /// <summary>
        /// Clears this instance.
        /// </summary>
        public void Clear()
        {
            properties.Clear();
            propertyIndices?.Clear();
        }


        /// <summary>
        /// Determines whether a property with a given name exists.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        public bool Contains(string propertyName)
        {
            EnsurePropertyIndices();
            return propertyIndices.ContainsKey(propertyName);
        }


        /// <summary>
        /// Removes a property at a given index.
        /// </summary>
        /// <param name="propertyIndex">The property index.</param>
        public void Remove(int propertyIndex)
        {
            properties.RemoveAt(propertyIndex);
            propertyIndices = null;
        }


        /// <summary>
        /// Removes the property of a given name if it exists.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns>True on success, false otherwise.</returns>
        public bool Remove(string propertyName)
        {
            EnsurePropertyIndices();


            int propIndex = -1;
            if (!propertyIndices.TryGetValue(propertyName, out propIndex))
            {
                return false;
            }


            properties.RemoveAt(propIndex);
            propertyIndices = null;
            return true;
        }


        /// <summary>
        /// Attempts to get a property with a specified name from a collection.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="property">The property or null.</param>
        /// <returns>True on success, false otherwise.</returns>
        public bool TryGetValue(string propertyName, out ITableEntityProperty property)
        {
            property = null;
            EnsurePropertyIndices();


            int propIndex;
            if (!propertyIndices.TryGetValue(propertyName, out propIndex))
            {
                return false;
            }


            property = properties[propIndex];
            return true;
        }


        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>
        /// A <see cref="IEnumerator{T}" /> that can be used to iterate through the collection.
        /// </returns>
        IEnumerator<ITableEntityProperty> IEnumerable<ITableEntityProperty>.GetEnumerator()
        {
            return properties.GetEnumerator();
        }


        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>
        /// An <see cref="IEnumerator" /> object that can be used to iterate through the collection.
        /// </returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return properties.GetEnumerator();
        }
    }
}
