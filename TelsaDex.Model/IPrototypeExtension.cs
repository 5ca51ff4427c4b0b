/*
 * Flattens a prototype's relationships into its landmark list, optionally grouped.
 */
using System.Collections.Generic;
using System.Linq;

namespace TelsaDex.Model
{
    public static class IPrototypeExtension
    {
        public static IEnumerable<IPointMeta> GetPrototypeAllPoints(this ICephPrototype prototype)
        {
            // Distinct drops points that compare equal, such as one object shared by two
            // relationships. The query is deferred and re-reads Relationships on each enumeration.
            return prototype.Relationships
                            .SelectMany(r => r.Points)
                            .Distinct()
                            .OrderBy(r => r.GroupId)
                            .ThenBy(r => r.Sequence);
        }

        public static IEnumerable<IEnumerable<IPointMeta>> GetPrototypeAllPointsWithGrouping(this ICephPrototype prototype)
        {
            // The input is already sorted, so groups come in ascending GroupId with Sequence order
            // kept inside each. For example, (2,1),(1,2),(1,1) gives [(1,1),(1,2)] then [(2,1)].
            return prototype.GetPrototypeAllPoints().GroupBy(r => r.GroupId);
        }
    }
}
