/*
 * Runs installation with a dictionary of string parameters.
 */
using System.Collections.Generic;

namespace JalvaDor.Contracts.Installation
{
    public interface IProductInstaller
    {
		void Run(IDictionary<string, string> parameters);
	}
}
