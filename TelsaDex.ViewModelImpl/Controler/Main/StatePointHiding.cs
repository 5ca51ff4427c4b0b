/*
 * State in which ceph points are hidden: entry turns point display off, and each Do redraws the
 * image, announces it, pushes control states and resets the cursor. Point editing, undo and redo
 * are switched off, while the ruler and the show-points switch stay usable.
 */
using TelsaDex.Model;
using TelsaDex.Model.FSM;
using TelsaDex.ViewModel;

namespace TelsaDex.ViewModelImpl.Controler.Main
{
    internal class StatePointHiding : StateProjectOpening
    {
        public StatePointHiding(
            int id,
            string name,
            IContext context,
            ICephImageDisplayAttribute displayAttribute,
            IMainControllerEventProvider eventProvider)
            : base(id, name, context, displayAttribute, eventProvider)
        {
        }

        protected override void ResolveControlStates()
        {
            base.ResolveControlStates();
            // These override the base flags after base resolution, so editing stays off while
            // points are hidden.
            ViewStates.AddPointEnabled = false;
            ViewStates.MovePointEnabled = false;
            ViewStates.UndoEnabled = false;
            ViewStates.RedoEnabled = false;
            ViewStates.ClearAllPointsEnabled = false;
            ViewStates.RulerSettingEnabled = true;
            ViewStates.SwitchPointDisplayEanbled = true;
        }

        protected override void OnDo(CephFSMEventBase transitionEvent)
        {
            base.OnDo(transitionEvent);
            TriggerEvent();
        }

        protected override void TriggerEvent()
        {
            CephImageFactory.GetFactoryInstance(this.DisplayAttribute, this.Context.CurProject).RedrawImage();
            this.EventProvider.TriggerCephImageChanged();
            this.EventProvider.TriggerUpdateContrlStates(ViewStates);
            // A default-constructed cursor argument; no cursor type is set here.
            this.EventProvider.TriggerChangeCursor(new CursorEventArgs());
        }

        protected override void OnEntry(CephFSMEventBase transitionEvent)
        {
            // Only the display flag changes at entry; the redraw happens later in Do.
            this.DisplayAttribute.IsDisplayCephPoint = false;
        }
    }
}
