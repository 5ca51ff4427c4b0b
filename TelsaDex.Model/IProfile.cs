/*
 * A profile groups landmark points with assist points; both lists can be replaced.
 */
using System.Collections.Generic;

namespace TelsaDex.Model
{
    public interface IProfile
    {
        string Id { get; set; }

        IList<ICephPoint> CephPoints { get; set; }

        IList<IAssistPoint> AssistPoints { get; set; }
    }
}
