/*
 * A prototype names an analysis scheme; its Relationships list can be filled but not replaced.
 */
using System.Collections.Generic;

namespace TelsaDex.Model
{
    public interface ICephPrototype
    {
        string Id { get; set; }

        string Name { get; set; }

        IList<IRelationshipMeta> Relationships { get; }
    }
}
