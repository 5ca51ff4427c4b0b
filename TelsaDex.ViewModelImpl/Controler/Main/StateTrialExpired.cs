/*
 * A state derived from StateRoot for an expired trial. The next point name is the first point of
 * the current prototype, entry pushes a full set of refresh notifications to the view, and the
 * empty resolver leaves control states untouched.
 */
using System.Linq;

using TelsaDex.ViewModel;

using TelsaDex.Model;
using TelsaDex.Model.FSM;

namespace TelsaDex.ViewModelImpl.Controler.Main
{
    internal class StateTrialExpired : StateRoot
    {
        public StateTrialExpired(int id, string name, IContext context, IMainControllerEventProvider eventProvider)
            : base(id, name, context, eventProvider)
        {
        }

        protected override string GetNextOpPointName()
        {
            // First() throws InvalidOperationException if the prototype has no points.
            return Context.CurPrototype.GetPrototypeAllPoints().First().Text;
        }

        protected override void OnEntry(CephFSMEventBase transitionEvent)
        {
            ResolveControlStates();
            EventProvider.TriggerPrototypeChanged();
            EventProvider.TriggerDentitionStageChanged();
            EventProvider.TriggerUpdateContrlStates(ViewStates);
            EventProvider.TriggerUpdateResultData();
            EventProvider.TriggerNextOpPointChanged(NextOpPointName);
            EventProvider.TriggerDentitionStageChanged();
            EventProvider.TriggerImageBrightnessChanged();
            EventProvider.TriggerImageContrastChanged();
            EventProvider.TriggerImageScaleChanged();
        }

        protected override void OnDo(CephFSMEventBase transitionEvent)
        {
            // StateRoot.OnDo republishes ViewStates unchanged here, and TriggerEvent then runs the
            // inherited notifications.
            base.OnDo(transitionEvent);
            TriggerEvent();
        }

        protected override void ResolveControlStates()
        {
        }
    }
}
