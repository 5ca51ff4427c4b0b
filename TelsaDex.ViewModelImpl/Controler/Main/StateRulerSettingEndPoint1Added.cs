/*
 * This ruler state places the first end point. Each event clips the cursor to the canvas again,
 * and a left button press records its location, converted to image coordinates, as the begin point
 * for the current project.
 */
using System;
using TelsaDex.ViewModel;
using TelsaDex.Model;
using TelsaDex.Model.FSM;

namespace TelsaDex.ViewModelImpl.Controler.Main
{
    internal class StateRulerSettingEndPoint1Added : StateRulerSetting
    {
        public StateRulerSettingEndPoint1Added(int id, string name,
            IContext context,
            ICephImageDisplayAttribute displayAttribute,
            IMainControllerEventProvider eventProvider)
            : base(id, name, context, displayAttribute, eventProvider)
        {
        }

        protected override void OnDo(CephFSMEventBase transitionEvent)
        {
            // OnDo skips base.OnDo, so for events handled here only this clipping and the
            // begin-point capture run.
            TriggerEvent();

            if ((MainControllerEvents)transitionEvent.Id == MainControllerEvents.LButtonDown)
            {
                var e = transitionEvent.Arguments[0] as CephMouseEventArgs;
                var beginPoint = CephImageFactory.GetFactoryInstance(DisplayAttribute, Context.CurProject)
                                                    .CanvasToReal(e.Location);
                RegisterRulerBeginPoint(Context.CurProject.Id, beginPoint);
            }
        }

        protected override CursorEventArgs CursorInCanvasArea
        {
            get { return new CursorEventArgs { Type = CursorType.Cross }; }
        }

        protected override void TriggerEvent()
        {
            EventProvider.TriggerClipCursorInCanvas();
        }
    }
}
