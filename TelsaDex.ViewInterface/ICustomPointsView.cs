/*
 * Defines a view for choosing relationships from a list filled by InitRelationshipList, with a
 * result image pushed in and the choice read back through SelectRelationships.
 */
using TelsaDex.Model;
using System.Collections.Generic;
using System.Drawing;

namespace TelsaDex.ViewInterface
{
    public interface ICustomPointsView : IView
    {
        IList<IRelationshipMetaSummary> SelectRelationships { get; set; }

        Image ResultImage { set; }

        /// <summary>
        /// The int travels in a shared CheckEventArgs, so a handler can flag a bad count through
        /// IsError and ErrorMsg for the raiser to see.
        /// </summary>
        event System.EventHandler<CheckEventArgs<int>> CheckSelectNumber;

        event System.EventHandler OK;

        event System.EventHandler CheckChanged;

        void InitRelationshipList(IEnumerable<IRelationshipMetaSummary> list);
    }
}
