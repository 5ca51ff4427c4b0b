/*
 * Settable data holder for one comparison between two projects, with both project names and the
 * list of per-measurement comparison items.
 */
using TelsaDex.Model;
using System.Collections.Generic;

namespace TelsaDex.BLL
{
    internal class CephResultCompareDetail : ICephResultCompareDetail
    {

        #region ICephResultCompareDetail 成员

        public string FirstProjectName
        {
            get;
            set;
        }

        public IList<ICephResultCompareItem> Items
        {
            get;
            set;
        }

        public string SecondProjectName
        {
            get;
            set;
        }

        #endregion
    }
}
