using System;
using System.Diagnostics;

namespace JalvaDor.Contracts.ComponentModel.Composition
{
	/// <summary>
	/// Provides the scope of a MEF container.
	/// </summary>
	/// <typeparam name="T">A type of the main exported object in the container.</typeparam>
	public interface IComponentScope<T> : IDisposable where T : class
	{
		/// <summary>
		/// Gets the main exported object in the MEF container.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		T Value { get; }
	}
}
