/*
 * This project-open state toggles the outline display. Each SwitchOutlineDisplayState event flips
 * the flag and rebuilds profiles when the outline becomes visible. It then redraws the image and
 * sends the image-changed and control-state notifications.
 */
using TelsaDex.ViewModel;
using TelsaDex.Model;
using TelsaDex.Model.FSM;

namespace TelsaDex.ViewModelImpl.Controler.Main
{
    internal class StateShowOutline : StateProjectOpening
    {
        public StateShowOutline(int id, string name,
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
            if ((MainControllerEvents)transitionEvent.Id == MainControllerEvents.SwitchOutlineDisplayState)
            {
                DisplayAttribute.IsDisplayOutline = !DisplayAttribute.IsDisplayOutline;
                if (DisplayAttribute.IsDisplayOutline)
                {
                    // Profiles are built before TriggerEvent redraws, so the redraw includes the
                    // new outline; turning the outline off skips the rebuild. The flip argument
                    // comes from the horizontal-flip setting through IsProfileFlip.
                    Context.MakeProfiles(IsProfileFlip());
                }
                TriggerEvent();
            }
        }

        protected bool IsProfileFlip()
        {
            return Context.IsProfileFlip(DisplayAttribute.IsHorizontalFlip);
        }

        protected override void TriggerEvent()
        {
            CephImageFactory.GetFactoryInstance(DisplayAttribute, Context.CurProject).RedrawImage();
            EventProvider.TriggerCephImageChanged();
            EventProvider.TriggerUpdateContrlStates(ViewStates);
        }

        /// <summary>
        /// Empty override: entering this state runs none of the inherited entry behaviour.
        /// </summary>
        protected override void OnEntry(CephFSMEventBase transitionEvent)
        {
        }
    }
}
