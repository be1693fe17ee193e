/*
 * An exception that carries only a message, which goes straight to the base constructor.
 */
using System;

namespace JalvaDor.Contracts.Projects
{
	public class SolutionMinimumVersionException : Exception
	{
		public SolutionMinimumVersionException(string message)
			: base(message)
		{
		}
	}
}
