/*
 * Picks a cloud UI provider for a solution item from the factories exported into the composition
 * container. A project can name a preferred non-built-in factory through a property, and that
 * factory is tried first. Otherwise each factory marked IsBuiltIn is asked in turn, and the first
 * provider returned wins. If none answers, an exception is thrown.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System;
using Gapotchenko.FX.Linq;
using JalvaDor.Contracts.Cloud.Provider.UI;
using JalvaDor.Contracts.Projects;


namespace Services
{
	[Export(typeof(ICloudUIProviderService))]
	internal sealed class CloudUIProviderService : ICloudUIProviderService
	{
		public CloudUIProviderService()
		{
		}

		[Import]
		private CompositionContainer m_Container;

		public ICloudUIProvider GetCloudUIProvider(ISolutionItem item)
		{
			// Memoize makes the Where and Except passes below reuse the same export objects, which
			// Except compares by equality.
			var factoryItems = m_Container.GetExports<ICloudUIProviderFactory, IDictionary<string, object>>().Memoize();

			// select normal factories
			var normalFactoryItems = factoryItems.Where(i => !((i.Metadata.TryGetValue("IsBuiltIn", out object v) && (bool)v))).Memoize();

			//
			// Project-specific item
			//
			if (item is IProject project)
			{
				// try to find an item defined by a project
				string projectProperty = project.GetProperty(CloudUISR.CloudUIProviderComposition_TypeFullName);
				if (projectProperty != null)
				{
					var item2 = normalFactoryItems.FirstOrDefault(i =>
						projectProperty.Equals(i.Metadata[CloudUISR.CloudUIProviderFactory_MetadataKey_TypeFullName]));
					if (item2 != null)
					{
						var f = item2.Value;
						// If the named factory declines, the search falls through to the built-in
						// factories instead of failing.
						if (f.TryGetProvider(item, out ICloudUIProvider r))
							return r;
					}
				}
			}

			//
			// Failure-tolerant general resolution
			//

			// all items except the normal ones
			var remainingFactoryItems = factoryItems.Except(normalFactoryItems);

			foreach (var i in remainingFactoryItems)
			{
				var f = i.Value;
				if (f.TryGetProvider(item, out ICloudUIProvider r))
					return r;
			}

			throw new Exception("This application doesn't know what to do with: " + item);
		}
	}
}
