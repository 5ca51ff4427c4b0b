/*
 * Control-state rules for the auth-expired main state: it keeps the trial-expired state's
 * behaviour and replaces only how control states are resolved.
 */
using TelsaDex.Model;
using TelsaDex.ViewModel;

namespace TelsaDex.ViewModelImpl.Controler.Main
{
    internal class StateAuthExpired : StateTrialExpired
    {
        public StateAuthExpired(int id, string name, IContext context, IMainControllerEventProvider eventProvider)
            : base(id, name, context, eventProvider)
        {
        }

        /// <summary>
        /// Base resolution is not called, so these two flags are the only ones set here.
        /// </summary>
        protected override void ResolveControlStates()
        {
            ViewStates.SearchDataEnabled = true;
            ViewStates.DataComparisonEnabled = true;
        }
    }
}
