/*
 * Comparison result: the two project names and the list of per-measurement compare items.
 */
using System.Collections.Generic;

namespace TelsaDex.Model
{
    public interface ICephResultCompareDetail
    {
        string FirstProjectName { get; set; }

        string SecondProjectName { get; set; }

        IList<ICephResultCompareItem> Items { get; set; }
    }
}
