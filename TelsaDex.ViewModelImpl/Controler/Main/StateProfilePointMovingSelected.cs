/*
 * Selects outline assist points and records their drags for undo. A left click selects the assist
 * point under the cursor, or clears the selection, and redraws. Leaving on a left-button mouse
 * move saves the selected point's position. Re-entering on StartDraging pairs that saved position
 * with the point's current one in a CommandMoveProfilePoint. After every event, OnDo recomputes
 * the control flags and publishes them with an image-changed notice.
 */
using TelsaDex.Model;
using TelsaDex.Model.FSM;
using System.Drawing;
using TelsaDex.ViewModel;

namespace TelsaDex.ViewModelImpl.Controler.Main
{
    /// <summary>
    /// Selects and drags outline assist points; unlike cephalometric points, these have no
    /// arrow-key nudge.
    /// </summary>
    internal class StateProfilePointMovingSelected : StatePointMoving
    {
        private readonly int keyOffset = 2;
        /// <summary>
        /// Starts at (-1, -1) and is written in OnExit when a drag begins and read in OnEntry when
        /// it ends, so the two must happen in that order for the recorded start to be correct.
        /// </summary>
        private Point locationBeforeDrag = new Point(-1, -1);
        private string profilePointId = string.Empty;

        public StateProfilePointMovingSelected(
            int id,
            string name,
            IContext context,
            ICephImageDisplayAttribute displayAttribute,
            IMainControllerEventProvider eventProvider,
            IRestorableCommandManager restorableCommandManager)
            : base(id, name, context, displayAttribute, eventProvider, restorableCommandManager)
        {
        }

        /// <summary>
        /// Base handling runs first, including the redraw for undo, redo, reset and prototype
        /// changes.
        /// </summary>
        protected override void OnDo(CephFSMEventBase transitionEvent)
        {
            base.OnDo(transitionEvent);
            if (transitionEvent.Id == (int)CephEvents.LeftClick)
            {
                var eventArgs = transitionEvent.Arguments[0] as CephMouseEventArgs;

                // A click on no outline point selects null, which clears the selection.
                var pt = this.FindHoverProfilePoint(eventArgs.Location);
                this.DisplayAttribute.CurSelectedProfilePoint = pt;
                var factory = CephImageFactory.GetFactoryInstance(this.DisplayAttribute, Context.CurProject);
                factory.RedrawImage();
            }

            // Flags are recomputed on every event, not only clicks, so undo and redo availability
            // reflects commands added or undone by base handling.
            ResolveControlStates();
            TriggerEvent();
        }

        protected override void OnExit(CephFSMEventBase transitionEvent)
        {
            base.OnExit(transitionEvent);
            if (transitionEvent.Id == (int)CephEvents.MouseMove)
            {
                var eventArgs = transitionEvent.Arguments[0] as CephMouseEventArgs;
                if (eventArgs.Button == CephMouseButtons.Left)
                {
                    // Saves the position before the drag starts so OnEntry can build the undo
                    // command when the drag ends.
                    this.profilePointId = DisplayAttribute.CurSelectedProfilePoint.Id;
                    // The (int) casts truncate, e.g. a point at 120.7, 45.2 is saved as (120, 45);
                    // X is read from Location.X.Value.X and Y from Location.Y.Value.X.
                    this.locationBeforeDrag.X = (int)(DisplayAttribute.CurSelectedProfilePoint.Location.X.Value.X);
                    this.locationBeforeDrag.Y = (int)(DisplayAttribute.CurSelectedProfilePoint.Location.Y.Value.X);
                }
            }
        }

        protected override void OnEntry(CephFSMEventBase transitionEvent)
        {
            base.OnEntry(transitionEvent);
            if (transitionEvent.Id == (int)CephEvents.StartDraging)
            {
                // The end position is read from the point itself, which the dragging state has
                // already moved, e.g. a saved start of (100, 50) and a drag ending at (112, 47)
                // yield a command from (100, 50) to (112, 47).
                Point locationAfterDrag = new Point(-1, -1);
                locationAfterDrag.X = (int)(DisplayAttribute.CurSelectedProfilePoint.Location.X.Value.X);
                locationAfterDrag.Y = (int)(DisplayAttribute.CurSelectedProfilePoint.Location.Y.Value.X);
                // Records the finished drag as one undoable move, with no execution here because
                // the drag already moved the point.
                var op = new CommandMoveProfilePoint(this.Context, DisplayAttribute.CurSelectedProfilePoint.Id, this.locationBeforeDrag, locationAfterDrag);
                this.RestorableCommandManager.AddCommand(op);
            }
        }

        protected override void TriggerEvent()
        {
            this.EventProvider.TriggerUpdateContrlStates(ViewStates);
            this.EventProvider.TriggerCephImageChanged();
        }
    }
}
