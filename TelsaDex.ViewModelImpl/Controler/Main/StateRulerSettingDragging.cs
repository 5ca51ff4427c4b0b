/*
 * This ruler state is active while the second end point is dragged. On every mouse move it
 * converts the pointer location from canvas to image coordinates, stores it as the end point,
 * passes value, begin and end to the context, redraws and notifies the view. The cursor stays
 * confined to the canvas from entry until exit.
 */
using System;
using TelsaDex.ViewModel;
using TelsaDex.Model;
using TelsaDex.Model.FSM;

namespace TelsaDex.ViewModelImpl.Controler.Main
{
    internal class StateRulerSettingDragging : StateRulerSetting
    {
        public StateRulerSettingDragging(int id, string name,
            IContext context,
            ICephImageDisplayAttribute displayAttribute,
            IMainControllerEventProvider eventProvider)
            : base(id, name, context, displayAttribute, eventProvider)
        {
        }

        protected override CursorEventArgs CursorInCanvasArea
        {
            get { return new CursorEventArgs { Type = CursorType.Cross }; }
        }

        protected override void OnDo(CephFSMEventBase transitionEvent)
        {
            base.OnDo(transitionEvent);
            if ((MainControllerEvents)transitionEvent.Id == MainControllerEvents.MouseMove)
            {
                var e = transitionEvent.Arguments[0] as CephMouseEventArgs;
                var factory = CephImageFactory.GetFactoryInstance(DisplayAttribute, Context.CurProject);
                var realPoint = factory.CanvasToReal(e.Location);
                // The end point must be registered before GetRulerInfo so that SetRuler receives
                // the current position; the begin point was captured on LButtonDown in
                // StateRulerSettingEndPoint1Added.
                RegisterRulerEndPoint(Context.CurProject.Id, realPoint);
                var rulerInfo = GetRulerInfo(Context.CurProject.Id);
                Context.SetRuler(rulerInfo.Value, rulerInfo.BeginPoint, rulerInfo.EndPoint);
                factory.RedrawImage();
                EventProvider.TriggerCephImageChanged();
            }
        }

        /// <summary>
        /// Neither OnEntry nor OnExit calls its base method, so they replace the inherited entry
        /// and exit behaviour entirely. The clipping set here is lifted in OnExit.
        /// </summary>
        protected override void OnEntry(CephFSMEventBase transitionEvent)
        {
            EventProvider.TriggerClipCursorInCanvas();
        }

        protected override void OnExit(CephFSMEventBase transitionEvent)
        {
            EventProvider.TriggerReleaseClipCursor();
        }
    }
}
