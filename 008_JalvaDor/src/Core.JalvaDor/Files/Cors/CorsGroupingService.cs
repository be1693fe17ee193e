/*
 * Merges CORS entries into groups keyed by their allowed methods, so each distinct Methods value
 * yields one group holding every origin that shares it. Groups and their origins keep first-seen
 * order. For example, (a, GET), (b, POST), (c, GET) gives GET [a, c] and POST [b].
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using JalvaDor.Contracts.Files.Cors;

namespace Services
{
    [Export(typeof(ICorsGroupingService))]
    sealed class CorsGroupingService : ICorsGroupingService
    {
        public CorsGroupingService()
        {
        }

        public IEnumerable<CorsGroupedEntry> GetConvolutedEntries(CorsConfiguration configuration)
        {
            var groups = new List<CorsGroupedEntry>();

            foreach (var entry in configuration.Entries)
            {
                // This is a linear scan over the groups built so far, and it matches with the ==
                // operator of the Methods type.
                var group = groups.Where(g => g.Methods == entry.Methods).FirstOrDefault();
                if (group != null) /* exists a group with the same allowed methods */
                {
                    group.Origins.Add(entry.Value);
                }
                else /* create a new group */
                {
                    var newGroup = CreateGroup(entry);
                    groups.Add(newGroup);
                }
            }

            return groups;
        }

        CorsGroupedEntry CreateGroup(CorsEntry entry)
        {
            var group = new CorsGroupedEntry
            {
                Methods = entry.Methods,
                Origins = new List<string>(),
            };
            // A new group starts with its creating entry's origin, so later matches only append to
            // it.
            group.Origins.Add(entry.Value);
            return group;
        }
    }
}
