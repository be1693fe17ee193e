using System;

namespace JalvaDor.Contracts.Tables.Provider
{
    /// <summary>
    /// Describes a table entity property.
    /// </summary>
    public class TablePropertyDescription
    {
        public TablePropertyDescription(string name, TableEntityPropertyType type)
        {
            if (name == null)
                throw new ArgumentNullException(nameof(name));

            Name = name;
            Type = type;
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the type.
        /// </summary>
        public TableEntityPropertyType Type { get; private set; }

        /// <summary>
        /// Gets or sets the value a new entity starts with (null: the type's default).
        /// </summary>
        public object Value { get; set; }
    }
}
