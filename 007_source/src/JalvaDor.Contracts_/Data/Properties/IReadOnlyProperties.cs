namespace JalvaDor.Contracts.Data.Properties
{
    /// <summary>
    /// Provides a read-only collection of keys and values.
    /// </summary>
    public interface IReadOnlyProperties
    {
        /// <summary>
        /// Gets a property value by its key.
        /// </summary>
        /// <param name="propertyName">The key of a property.</param>
        /// <returns>Property value.</returns>
        object this[string propertyName] { get; }
    }
}
