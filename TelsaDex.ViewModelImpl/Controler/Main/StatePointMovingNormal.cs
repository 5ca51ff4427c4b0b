/*
 * Point-moving state with nothing selected. Each Do clears any selected ceph point and any
 * selected profile point, redrawing and announcing the image for each one that was set. It then
 * resolves control states and pushes them and the image to the view.
 */
using TelsaDex.Model;
using TelsaDex.Model.FSM;
using TelsaDex.ViewModel;
namespace TelsaDex.ViewModelImpl.Controler.Main
{
    internal class StatePointMovingNormal : StatePointMoving
    {
        public StatePointMovingNormal(
            int id,
            string name,
            IContext context,
            ICephImageDisplayAttribute displayAttribute,
            IMainControllerEventProvider eventProvider,
            IRestorableCommandManager restorableCommandManager)
            : base(id, name, context, displayAttribute, eventProvider, restorableCommandManager)
        {
        }

        protected override void OnDo(CephFSMEventBase transitionEvent)
        {
            base.OnDo(transitionEvent);
            // A redraw happens only when a selection was actually cleared; with none set, only the
            // closing TriggerEvent runs.
            if (this.DisplayAttribute.CurSelectedPoint != null)
            {
                this.DisplayAttribute.CurSelectedPoint = null;
                CephImageFactory.GetFactoryInstance(this.DisplayAttribute, Context.CurProject).RedrawImage();
                this.EventProvider.TriggerCephImageChanged();
            }

            if (this.DisplayAttribute.CurSelectedProfilePoint != null)
            {
                this.DisplayAttribute.CurSelectedProfilePoint = null;
                CephImageFactory.GetFactoryInstance(this.DisplayAttribute, Context.CurProject).RedrawImage();
                this.EventProvider.TriggerCephImageChanged();
            }
            ResolveControlStates();
            // TriggerEvent announces the image again, so an image-changed event fires even when
            // nothing was cleared.
            TriggerEvent();
        }

        protected override void TriggerEvent()
        {
            this.EventProvider.TriggerUpdateContrlStates(ViewStates);
            this.EventProvider.TriggerCephImageChanged();
        }
    }
}
