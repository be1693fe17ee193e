using System.ComponentModel.Composition;

namespace JalvaDor.Contracts.ComponentModel.Composition
{
	/// <summary>
	/// Provides an abstraction for the component model that is based on Managed Extensibility Framework (MEF).
	/// </summary>
	public interface IComponentCompositionService
	{
		/// <summary>
		/// Gets the specified exported object from the container.
		/// </summary>
		/// <typeparam name="T">The type to request. This can be an arbitrary type and is usually based on an interface used by the provider.</typeparam>
		/// <returns>Value of the specified exported object.</returns>
		/// <exception cref="System.InvalidOperationException">
		/// The container could not resolve the object.
		/// </exception>
		T Resolve<T>();

		/// <summary>
		/// Gets the specified exported object from the container.
		/// </summary>
		/// <typeparam name="T">The type to request. This can be an arbitrary type and is usually based on an interface used by the provider.</typeparam>
		/// <param name="contractName">The identifier of the exported objects to locate.</param>
		/// <returns>Value of the specified exported object.</returns>
		/// <exception cref="System.InvalidOperationException">
		/// The container could not resolve the object.
		/// </exception>
		T Resolve<T>(string contractName);

		/// <summary>
		/// Tries to resolve exported object from the container.
		/// </summary>
		/// <typeparam name="T">The type to request. This can be an arbitrary type and is usually based on an interface used by the provider.</typeparam>
		/// <returns>Value of the specified exported object or the default object value if container could not resolve it.</returns>
		T TryResolve<T>();

		/// <summary>
		/// Tries to resolve exported object from the container.
		/// </summary>
		/// <typeparam name="T">The type to request. This can be an arbitrary type and is usually based on an interface used by the provider.</typeparam>
		/// <param name="contractName">The identifier of the exported objects to locate.</param>
		/// <returns>Value of the specified exported object or the default object value if container could not resolve it.</returns>
		T TryResolve<T>(string contractName);

		/// <summary>
		/// Gets all exported objects from the container.
		/// </summary>
		/// <typeparam name="T">The type to request. This can be an arbitrary type and is usually based on an interface used by the provider.</typeparam>
		/// <returns>An array of the exported objects.</returns>
		/// <exception cref="System.InvalidOperationException">
		/// The container could not resolve the object.
		/// </exception>
		T[] ResolveAll<T>();

		/// <summary>
		/// Creates a new MEF container.
		/// </summary>
		/// <typeparam name="T">The type to request. This can be an arbitrary type and is usually based on an interface used by the provider.</typeparam>
		/// <returns>The MEF container to be used usually with the statement <c>using</c>.</returns>
		IComponentScope<T> Create<T>() where T : class;

		/// <summary>
		/// Fills the imports of the specified object that satisfies all <see cref="ImportAttribute"/> objects of its members if they don't contain a value or
		/// they are the collection of values.
		/// </summary>
		/// <param name="component">The object over which to compose.</param>
		/// <remarks>
		/// Record the imports having defined value or value set only once.
		/// </remarks>
		void ComposeParts(object component);

		/// <summary>
		/// Satisfies the <see cref="ImportAttribute"/> objects of the given component's properties.
		/// Record the imports having defined value or value set only once.
		/// </summary>
		/// <param name="component">The object over which to compose.</param>
		void SatisfyImportsOnce(object component);

		/// <summary>
		/// Registers the specified component.
		/// </summary>
		/// <typeparam name="T">The component type to register.</typeparam>
		/// <param name="instance">The component instance to register.</param>
		void RegisterComponent<T>(T instance);

		/// <summary>
		/// Registers the specified component.
		/// </summary>
		/// <typeparam name="T">The component type to register.</typeparam>
		void RegisterComponent<T>();
	}
}
