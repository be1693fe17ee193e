using System.Collections;

namespace JalvaDor.Contracts.ComponentModel
{
	/// <summary>
	/// Provides an access to the properties of a mutable entity.
	/// </summary>
	/// <remarks>
	/// This service uses information about <see cref="IPropertyModel"/> to provide access to the
	/// properties of <see cref="IPropertyModel.Sample"/>.
	/// </remarks>
	public interface IObjectPropertyService
	{
		/// <summary>
		/// Gets property value.
		/// </summary>
		/// <param name="obj">The entity.</param>
		/// <param name="key">The property key.</param>
		/// <returns>Property value.</returns>
		object GetProperty(object obj, object key);

		/// <summary>
		/// Sets property value.
		/// </summary>
		/// <param name="obj">The entity.</param>
		/// <param name="key">The property key.</param>
		/// <param name="value">The property value.</param>
		void SetProperty(object obj, object key, object value);

		/// <summary>
		/// Copies all properties of one entity to another entity.
		/// </summary>
		/// <param name="sourceObj">The source entity.</param>
		/// <param name="destinationObj">The destination entity.</param>
		void CopyProperties(object sourceObj, object destinationObj);

		/// <summary>
		/// Clears the properties.
		/// </summary>
		void ClearProperties(object obj);

		/// <summary>
		/// Gets entity properties as a dictionary.
		/// </summary>
		/// <param name="obj">The entity.</param>
		/// <returns>The properties of the entity.</returns>
		IDictionary GetProperties(object obj);
	}
}
