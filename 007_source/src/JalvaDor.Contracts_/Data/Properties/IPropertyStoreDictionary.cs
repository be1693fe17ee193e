using System;
using System.Collections.Generic;

namespace JalvaDor.Contracts.Data.Properties
{
    /// <summary>
    /// Defines a properties dictionary compoment that is semi-independent from an actual storage and an actual storage format.
    /// </summary>
    public interface IPropertyStoreDictionary : IDictionary<string, object>, System.Collections.IDictionary
    {
        #region Typed Retrieval

        /// <summary>
        /// Returns the <see cref="Boolean"/> representation of a specified property.
        /// If the specified property is unavailable or cannot be converted to <see cref="Boolean"/> returns <c>null</c>.
        /// </summary>
        /// <param name="propertyName">The name of an existing property to get a <see cref="Boolean"/> from.</param>
        Boolean? GetBoolean(String propertyName);

        /// <summary>
        /// Returns the <see cref="Byte"/> representation of a specified property.
        /// If the specified property is unavailable or cannot be converted to <see cref="Byte"/> returns <c>null</c>.
        /// </summary>
        /// <param name="propertyName">The name of an existing property to get a <see cref="Byte"/> from.</param>
        Byte? GetByte(String propertyName);

        /// <summary>
        /// Returns the <see cref="SByte"/> representation of a specified property.
        /// If the specified property is unavailable or cannot be converted to <see cref="SByte"/> returns <c>null</c>.
        /// </summary>
        /// <param name="propertyName">The name of an existing property to get a <see cref="SByte"/> from.</param>
        SByte? GetSByte(String propertyName);

        /// <summary>
        /// Returns the <see cref="Int16"/> representation of a specified property.
        /// If the specified property is unavailable or cannot be converted to <see cref="Int16"/> returns <c>null</c>.
        /// </summary>
        /// <param name="propertyName">The name of an existing property to get a <see cref="Int16"/> from.</param>
        Int16? GetInt16(String propertyName);

        /// <summary>
        /// Returns the <see cref="UInt16"/> representation of a specified property.
        /// If the specified property is unavailable or cannot be converted to <see cref="UInt16"/> returns <c>null</c>.
        /// </summary>
        /// <param name="propertyName">The name of an existing property to get a <see cref="UInt16"/> from.</param>
        UInt16? GetUInt16(String propertyName);

        /// <summary>
        /// Returns the <see cref="Int32"/> representation of a specified property.
        /// If the specified property is unavailable or cannot be converted to <see cref="Int32"/> returns <c>null</c>.
        /// </summary>
        /// <param name="propertyName">The name of an existing property to get a <see cref="Int32"/> from.</param>
        Int32? GetInt32(String propertyName);

        /// <summary>
        /// Returns the <see cref="UInt32"/> representation of a specified property.
        /// If the specified property is unavailable or cannot be converted to <see cref="UInt32"/> returns <c>null</c>.
        /// </summary>
        /// <param name="propertyName">The name of an existing property to get a <see cref="UInt32"/> from.</param>
        UInt32? GetUInt32(String propertyName);

        /// <summary>
        /// Returns the <see cref="Int64"/> representation of a specified property.
        /// If the specified property is unavailable or cannot be converted to <see cref="Int64"/> returns <c>null</c>.
        /// </summary>
        /// <param name="propertyName">The name of an existing property to get a <see cref="Int64"/> from.</param>
        Int64? GetInt64(String propertyName);

        /// <summary>
        /// Returns the <see cref="UInt64"/> representation of a specified property.
        /// If the specified property is unavailable or cannot be converted to <see cref="UInt64"/> returns <c>null</c>.
        /// </summary>
        /// <param name="propertyName">The name of an existing property to get a <see cref="UInt64"/> from.</param>
        UInt64? GetUInt64(String propertyName);

        /// <summary>
        /// Returns the <see cref="Double"/> representation of a specified property.
        /// If the specified property is unavailable or cannot be converted to <see cref="Double"/> returns <c>null</c>.
        /// </summary>
        /// <param name="propertyName">The name of an existing property to get a <see cref="Double"/> from.</param>
        Double? GetDouble(String propertyName);

        /// <summary>
        /// Returns the <see cref="Single"/> representation of a specified property.
        /// If the specified property is unavailable or cannot be converted to <see cref="Single"/> returns <c>null</c>.
        /// </summary>
        /// <param name="propertyName">The name of an existing property to get a <see cref="Single"/> from.</param>
        Single? GetSingle(String propertyName);

        /// <summary>
        /// Returns the <see cref="DateTime"/> representation of a specified property.
        /// If the specified property is unavailable or cannot be converted to <see cref="DateTime"/> returns <c>null</c>.
        /// </summary>
        /// <param name="propertyName">The name of an existing property to get a <see cref="DateTime"/> from.</param>
        DateTime? GetDateTime(String propertyName);

        /// <summary>
        /// Returns the <see cref="String"/> representation of a specified property.
        /// If the specified property is unavailable or cannot be converted to <see cref="String"/> returns <c>null</c>.
        /// </summary>
        /// <param name="propertyName">The name of an existing property to get a <see cref="String"/> from.</param>
        String GetString(String propertyName);

        /// <summary>
        /// Returns the properties dictionary.
        /// If the specified property is unavailable or cannot be converted to dictionary returns <c>null</c>.
        /// </summary>
        /// <param name="propertyName">
        /// The name of an existing property to return a properties dictionary for.
        /// </param>
        /// <returns>
        /// The properties dictionary for the property. Not <c>null</c> if this method returns without errors;
        /// otherwise it's <c>null</c>.
        /// </returns>
        IPropertyStoreDictionary GetDictionary(String propertyName);

        #endregion
    }
}
