/*
 * Moves the selected cephalometric point so it follows the mouse while the left button is held. On
 * each mouse move, OnExecuteOnTransition converts the canvas location to image coordinates and
 * moves the point in the model, and OnDo then redraws the image and announces the change. Entry
 * and exit hold and release the cursor around the drag.
 */
using TelsaDex.Model;
using TelsaDex.Model.FSM;
using System.Drawing;
namespace TelsaDex.ViewModelImpl.Controler.Main
{
    internal class StatePointMovingDragging : StatePointMoving
    {
        public StatePointMovingDragging(
            int id,
            string name,
            IContext context,
            TelsaDex.ViewModel.ICephImageDisplayAttribute displayAttribute,
            IMainControllerEventProvider eventProvider,
            IRestorableCommandManager restorableCommandManager)
            : base(id, name, context, displayAttribute, eventProvider, restorableCommandManager)
        {
        }

        /// <summary>
        /// The base chain runs first, so the image scroll and the hand or arrow cursor are handled
        /// before the point moves. The move looks up the point through CurSelectedPoint, so a point
        /// must already be selected when this state is entered.
        /// </summary>
        protected override void OnExecuteOnTransition(CephFSMEventBase transitionEvent)
        {
            base.OnExecuteOnTransition(transitionEvent);
            if (transitionEvent.Id == (int)CephEvents.MouseMove)
            {
                ViewModel.CephMouseEventArgs eventArgs = transitionEvent.Arguments[0] as ViewModel.CephMouseEventArgs;
                Point realPoint = CephImageFactory.GetFactoryInstance(this.DisplayAttribute, Context.CurProject).CanvasToReal(eventArgs.Location);
                // The point follows the mouse live on every move; the undo command is recorded
                // only when dragging ends, in the selected state.
                this.Context.MoveCephPoint(this.DisplayAttribute.CurSelectedPoint.Id, realPoint);
            }
        }

        /// <summary>
        /// The redraw sits in OnDo, which runs after the move, so each frame shows the position
        /// just set; events other than mouse moves get only the base handling.
        /// </summary>
        protected override void OnDo(CephFSMEventBase transitionEvent)
        {
            base.OnDo(transitionEvent);
            if (transitionEvent.Id == (int)CephEvents.MouseMove)
            {
                var factory = CephImageFactory.GetFactoryInstance(this.DisplayAttribute, Context.CurProject);
                factory.RedrawImage();
                this.EventProvider.TriggerCephImageChanged();
            }
        }

        protected override void OnEntry(CephFSMEventBase transitionEvent)
        {
            base.OnEntry(transitionEvent);
            // The cursor is held inside the canvas while dragging so the point cannot be dragged
            // off the image; OnExit releases it.
            this.EventProvider.TriggerClipCursorInCanvas();
        }

        protected override void OnExit(CephFSMEventBase transitionEvent)
        {
            base.OnExit(transitionEvent);
            this.EventProvider.TriggerReleaseClipCursor();
        }
    }
}
