/*
 * Minimal patient view: name, a read-only id and solution summaries.
 */
using System.Collections.Generic;

namespace TelsaDex.Model
{
    public interface IPatientSummary
    {
        string Name { get; set; }

        string Id { get;  }

        IList<ICephSolutionSummary> Solutions { get;}
    }
}
