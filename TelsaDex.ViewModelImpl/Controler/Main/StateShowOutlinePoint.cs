/*
 * This project-open state toggles the display of outline points. Each
 * SwitchOutlinePointDisplayState event inverts the flag, redraws the image with the shared display
 * attributes, and notifies the view of the changed image and control states. Other events get only
 * the inherited handling.
 */
using TelsaDex.ViewModel;
using TelsaDex.Model;
using TelsaDex.Model.FSM;

namespace TelsaDex.ViewModelImpl.Controler.Main
{
    internal class StateShowOutlinePoint : StateProjectOpening
    {
        public StateShowOutlinePoint(int id, string name,
            IContext context,
            ICephImageDisplayAttribute displayAttribute,
            IMainControllerEventProvider eventProvider)
            : base(id, name, context, displayAttribute, eventProvider)
        {
        }

        protected override void ResolveControlStates()
        {
            base.ResolveControlStates();
        }

        protected override void OnDo(CephFSMEventBase transitionEvent)
        {
            base.OnDo(transitionEvent);
            if ((MainControllerEvents)transitionEvent.Id == MainControllerEvents.SwitchOutlinePointDisplayState)
            {
                DisplayAttribute.IsDisplayOutlinePoint = !DisplayAttribute.IsDisplayOutlinePoint;
                TriggerEvent();
            }
        }

        protected override void TriggerEvent()
        {
            CephImageFactory.GetFactoryInstance(DisplayAttribute, Context.CurProject).RedrawImage();
            EventProvider.TriggerCephImageChanged();
            EventProvider.TriggerUpdateContrlStates(ViewStates);
        }

        /// <summary>
        /// Empty override, so entering this state triggers none of the inherited entry work.
        /// </summary>
        protected override void OnEntry(CephFSMEventBase transitionEvent)
        {
        }
    }
}
