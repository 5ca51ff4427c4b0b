/*
 * The entry ruler state: every handled event releases any cursor clip and shows a cross cursor. A
 * RulerSetting event asks the context for a ruler value, and if none is obtained it raises the
 * cancel-ruler-setting notification.
 */
using System;
using TelsaDex.ViewModel;
using TelsaDex.Model;
using TelsaDex.Model.FSM;

namespace TelsaDex.ViewModelImpl.Controler.Main
{
    internal class StateRulerSettingNormal : StateRulerSetting
    {
        public StateRulerSettingNormal(int id, string name,
            IContext context,
            ICephImageDisplayAttribute displayAttribute,
            IMainControllerEventProvider eventProvider)
            : base(id, name, context, displayAttribute, eventProvider)
        {
        }

        protected override void OnDo(CephFSMEventBase transitionEvent)
        {
            base.OnDo(transitionEvent);
            TriggerEvent();
            if ((MainControllerEvents)transitionEvent.Id == MainControllerEvents.RulerSetting)
            {
                // On success the value is stored per project, ready for the begin and end points
                // captured in the following ruler states.
                if (!RulerSetting(Context))
                {
                    EventProvider.TriggerCancelRulerSetting();
                }
            }
        }

        protected override void TriggerEvent()
        {
            EventProvider.TriggerReleaseClipCursor();
            EventProvider.TriggerChangeCursor(CursorInCanvasArea);
        }

        protected override CursorEventArgs CursorInCanvasArea
        {
            get { return new CursorEventArgs { Type = CursorType.Cross }; }
        }
    }
}
