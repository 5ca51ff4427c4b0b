/*
 * Plain mutable holder for the item list of one analysis result.
 */
using System.Collections.Generic;
namespace TelsaDex.Model
{
    public class CephResultDetail : ICephResultDetail
    {
        public IList<ICephResultItem> Items { get; set; }
    }
}
