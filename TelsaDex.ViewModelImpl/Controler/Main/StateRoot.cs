/*
 * The top state of the main view machine: it answers result queries with the current prototype's
 * empty detail, acts on prototype-setting, image-import and prototype-change events, and
 * republishes control states after each OnDo.
 */
using TelsaDex.ViewModel;

using TelsaDex.Model;
using TelsaDex.Model.FSM;

namespace TelsaDex.ViewModelImpl.Controler.Main
{
    internal class StateRoot : CephFSMMainViewStateBase
    {
        public StateRoot(int id, string name,
            IContext context,
            IMainControllerEventProvider eventProvider)
            : base(id, name, context, eventProvider)
        {
        }

        protected override ICephResultDetail GetCephResult()
        {
            return Context.CurPrototype.GetNullResultDetail();
        }

        protected override void OnExecuteOnTransition(CephFSMEventBase transitionEvent)
        {
            // Any other event id falls through with no action. For ImportImage and
            // PrototypeChange, Arguments[0] must be a string or the cast throws
            // InvalidCastException.
            switch ((MainControllerEvents)transitionEvent.Id)
            {
                case MainControllerEvents.PrototypeSetting:
                    Context.CustomPrototypeSetting();
                    // OnDo runs after the custom prototype setting so that control states are
                    // recomputed and pushed afterwards.
                    OnDo(transitionEvent);
                    break;
                case MainControllerEvents.ImportImage:
                    ImportImage((string)transitionEvent.Arguments[0]);
                    break;
                case MainControllerEvents.PrototypeChange:
                    Context.ChangePrototype((string)transitionEvent.Arguments[0]);
                    break;
            }
        }

        protected override void OnDo(CephFSMEventBase transitionEvent)
        {
            base.OnDo(transitionEvent);
            // Control states are resolved before the trigger so the view receives the freshly
            // computed flags.
            ResolveControlStates();
            EventProvider.TriggerUpdateContrlStates(ViewStates);
        }

        private void ImportImage(string imageFilePath)
        {
            Context.ImportImage(imageFilePath);
        }

        private void OpenProject(string projectId)
        {
            Context.OpenProject(projectId);
        }
    }
}
