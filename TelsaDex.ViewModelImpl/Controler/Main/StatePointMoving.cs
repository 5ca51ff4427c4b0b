/*
 * Base for the point-moving states: it decides whether the mouse is over a ceph point or a profile
 * assist point and shows a hand cursor there and an arrow elsewhere. Each hit test converts the
 * canvas position to real image coordinates and checks an 8 by 8 square around every candidate.
 * The public IsHover methods read the mouse argument at index 0 of the event, so they need an
 * event that carries CephMouseEventArgs.
 */
using TelsaDex.Model;
using TelsaDex.Model.FSM;
using TelsaDex.ViewModel;
using System.Drawing;
using System.Linq;

namespace TelsaDex.ViewModelImpl.Controler.Main
{
    internal class StatePointMoving : StatePointOperating
    {
        /// <summary>
        /// Half the side of the hit square, in real image units.
        /// </summary>
        protected const int DETECTION_HALF_WIDTH = 4;

        public StatePointMoving(
            int id,
            string name,
            IContext context,
            ICephImageDisplayAttribute displayAttribute,
            IMainControllerEventProvider eventProvider,
            IRestorableCommandManager restorableCommandManager)
            : base(id, name, context, displayAttribute, eventProvider, restorableCommandManager)
        {
        }

        public bool IsHoverCephPoint(CephFSMEventBase argument)
        {
            // A direct cast, so an argument that is not a mouse event throws InvalidCastException.
            CephMouseEventArgs eventArgs = (CephMouseEventArgs)argument.Arguments[0];
            return FindHoverPoint(eventArgs.Location) != null;
        }

        public bool IsHoverProfilePoint(CephFSMEventBase argument)
        {
            CephMouseEventArgs eventArgs = (CephMouseEventArgs)argument.Arguments[0];
            return FindHoverProfilePoint(eventArgs.Location) != null;
        }

        protected override void OnExecuteOnTransition(CephFSMEventBase transitionEvent)
        {
            base.OnExecuteOnTransition(transitionEvent);
            if (transitionEvent.Id == (int)CephEvents.MouseMove)
            {
                CephMouseEventArgs eventArgs = transitionEvent.Arguments[0] as CephMouseEventArgs;
                if (FindHoverPoint(eventArgs.Location) != null || FindHoverProfilePoint(eventArgs.Location) != null)
                {
                    this.EventProvider.TriggerChangeCursor(new CursorEventArgs { Type = CursorType.Hand });
                }
                else
                {
                    this.EventProvider.TriggerChangeCursor(new CursorEventArgs { Type = CursorType.Arrow });
                }
            }
        }

        protected ICephPoint FindHoverPoint(Point canvasPoint)
        {
            Point realLocation = CephImageFactory.GetFactoryInstance(this.DisplayAttribute, Context.CurProject).CanvasToReal(canvasPoint);
            foreach (var pt in Context.CurProject.Points)
            {
                // Example: a point at (200, 300) gives x 196..203 and y 296..303, because
                // Rectangle.Contains includes the left and top edges but not the right and bottom
                // ones.
                Rectangle rect = new Rectangle((int)(pt.Location.X.Value.X - DETECTION_HALF_WIDTH), (int)(pt.Location.Y.Value.X - DETECTION_HALF_WIDTH), 2 * DETECTION_HALF_WIDTH, 2 * DETECTION_HALF_WIDTH);
                if (rect.Contains(realLocation))
                {
                    // The first point in project order whose square holds the location wins.
                    return pt;
                }
            }

            return null;
        }

        protected IAssistPoint FindHoverProfilePoint(Point canvasPoint)
        {
            Point realLocation = CephImageFactory.GetFactoryInstance(this.DisplayAttribute, Context.CurProject).CanvasToReal(canvasPoint);
            double scale = 1;
            // Without a mapper, profile point locations are computed with scale 1.
            if (this.Context.CurProject.Mapper != null)
            {
                scale = Context.CurProject.Mapper.Scale.Value.X / 2.95;
            }
            foreach (var profile in Context.CurProject.Profiles)
            {
                foreach (var t in ProfilesGraphicsPrimitiveTransformer.CountProfilePointLoction(profile, scale, null))
                {
                    Rectangle rect = new Rectangle((int)(t.Item1.X - DETECTION_HALF_WIDTH), (int)(t.Item1.Y - DETECTION_HALF_WIDTH), 2 * DETECTION_HALF_WIDTH, 2 * DETECTION_HALF_WIDTH);
                    if (rect.Contains(realLocation))
                    {
                        // The hit location's third item is matched to an assist point's Sequence
                        // text; if none matches, null is returned at once and later profiles are
                        // not searched.
                        return profile.AssistPoints.FirstOrDefault(e => e.Sequence.ToString() == t.Item3);
                    }
                }
            }

            return null;
        }
    }
}
