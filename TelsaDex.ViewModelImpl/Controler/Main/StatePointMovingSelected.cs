/*
 * Point-moving state with a point selected: a left click selects the ceph point under the mouse,
 * and arrow keys nudge the selected point, clamped to the visible canvas area. For dragging,
 * OnExit on a left-button mouse move records the selected point's position. A later OnEntry from
 * the start-dragging event then records a move command from that position to the point's current
 * one, so the drag can be undone. Each Do ends by resolving control states and pushing them and
 * the image.
 */
using TelsaDex.Model;
using TelsaDex.Model.FSM;
using System.Drawing;
using TelsaDex.ViewModel;



namespace TelsaDex.ViewModelImpl.Controler.Main
{
    internal class StatePointMovingSelected : StatePointMoving
    {
        /// <summary>
        /// Distance, in real image units, that one arrow key press moves the point.
        /// </summary>
        private readonly int keyOffset = 2;
        /// <summary>
        /// Holds (-1, -1) until OnExit records a drag start; OnEntry reads it when building the
        /// move command.
        /// </summary>
        private Point locationBeforeDrag = new Point(-1, -1);
        private string cephPointId = string.Empty;

        public StatePointMovingSelected(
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
            if (transitionEvent.Id == (int)CephEvents.LeftClick)
            {
                var eventArgs = transitionEvent.Arguments[0] as CephMouseEventArgs;
                
                var pt = this.FindHoverPoint(eventArgs.Location);
                // FindHoverPoint returns null on a miss, which clears the selection.
                this.DisplayAttribute.CurSelectedPoint = pt;
                var factory = CephImageFactory.GetFactoryInstance(this.DisplayAttribute, Context.CurProject);
                factory.RedrawImage();
                
            }

            // With no point selected (a click away from every point) a key moves nothing.
            if (transitionEvent.Id == (int)CephEvents.KeyDown && this.DisplayAttribute.CurSelectedPoint != null)
            {
                var eventArgs = transitionEvent.Arguments[0] as CephKeyEventArgs;
                var pt = this.DisplayAttribute.CurSelectedPoint;
                // Starts from the point's current location cut to integers; any key other than the
                // four arrows leaves it unchanged, but it is still clamped and applied.
                Point destPt = new Point((int)(pt.Location.X.Value.X), (int)(pt.Location.Y.Value.X));
                var imageSize = Context.CurProject.Image.Image.Size;
                if (eventArgs.KeyCode == TelsaDex.ViewModel.Keys.Down)
                {
                    destPt.Y = destPt.Y + this.keyOffset;
                }
                else if (eventArgs.KeyCode == TelsaDex.ViewModel.Keys.Up)
                {
                    destPt.Y = destPt.Y - this.keyOffset;
                }
                else if (eventArgs.KeyCode == TelsaDex.ViewModel.Keys.Left)
                {
                    destPt.X = destPt.X - this.keyOffset;
                }
                else if (eventArgs.KeyCode == TelsaDex.ViewModel.Keys.Right)
                {
                    destPt.X = destPt.X + this.keyOffset;
                }
                var factory = CephImageFactory.GetFactoryInstance(this.DisplayAttribute, Context.CurProject);
                Point topLeftPoint = factory.CanvasToReal(new Point(0, 0));
                // Visible area in real coordinates, taken from the canvas corners.
                Point bottomRightPoint = factory.CanvasToReal(new Point(DisplayAttribute.CanvasSize.Width, DisplayAttribute.CanvasSize.Height));
                // On a flipped image the canvas's left edge is the image's right one.
                if (topLeftPoint.X > bottomRightPoint.X)
                {
                    int right = topLeftPoint.X;
                    topLeftPoint.X = bottomRightPoint.X;
                    bottomRightPoint.X = right;
                }
                // Clamps into the visible range: with visible X 100..900, 98 becomes 100 and 905
                // becomes 899, one below the far edge.
                destPt.X = destPt.X < topLeftPoint.X ? topLeftPoint.X : destPt.X > bottomRightPoint.X ? bottomRightPoint.X - 1 : destPt.X;
                destPt.Y = destPt.Y < topLeftPoint.Y ? topLeftPoint.Y : destPt.Y > bottomRightPoint.Y ? bottomRightPoint.Y - 1 : destPt.Y;
                // Moved through the context directly; no undo command is recorded for key nudges
                // here.
                this.Context.MoveCephPoint(this.DisplayAttribute.CurSelectedPoint.Id, destPt);
                factory.RedrawImage();
            }
            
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
                    // Needs a selected point whenever a left-button move leaves this state, since
                    // its id and location are read without a null check.
                    this.cephPointId = DisplayAttribute.CurSelectedPoint.Id;
                    this.locationBeforeDrag.X = (int)(DisplayAttribute.CurSelectedPoint.Location.X.Value.X);
                    this.locationBeforeDrag.Y = (int)(DisplayAttribute.CurSelectedPoint.Location.Y.Value.X);
                }
            }
        }

        protected override void OnEntry(CephFSMEventBase transitionEvent)
        {
            base.OnEntry(transitionEvent);
            if (transitionEvent.Id == (int)CephEvents.StartDraging)
            {
                Point locationAfterDrag = new Point(-1, -1);
                locationAfterDrag.X = (int)(DisplayAttribute.CurSelectedPoint.Location.X.Value.X);
                locationAfterDrag.Y = (int)(DisplayAttribute.CurSelectedPoint.Location.Y.Value.X);
                // The point already sits at its new place, so the command is only recorded, not
                // executed; it pairs the position saved in OnExit with the current one.
                var op = new CommandMovePoint(this.Context, DisplayAttribute.CurSelectedPoint.PointMeta.Id, this.locationBeforeDrag, locationAfterDrag);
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
