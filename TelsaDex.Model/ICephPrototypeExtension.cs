/*
 * Builds an empty result template from a prototype before anything has been measured.
 */
using System.Collections.Generic;
using System.Linq;

namespace TelsaDex.Model
{
    public static class ICephPrototypeExtension
    {
        public  static ICephResultDetail GetNullResultDetail(this ICephPrototype prototype)
        {
            var details = new CephResultDetail();
            var items = new List<ICephResultItem>();
            details.Items = items;

            // Adds one item per relationship in ascending Sequence. OrderBy is stable, so equal
            // Sequence values keep their list order, and a prototype with no relationships yields
            // an empty Items list rather than null.
            foreach (var relationship in prototype.Relationships.OrderBy(r => r.Sequence))
            {
                var newItem = new CephResultItem();
                newItem.ItemMeta = relationship;
                newItem.ActualValue = null;
                newItem.Delta = null;
                newItem.ResultRange = ResultRange.Normal;
                items.Add(newItem);             
            }

            return details;
        }
    }
}
