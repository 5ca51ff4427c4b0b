/*
 * Base state for an open project. It owns the image display attribute, finds the next prototype
 * point still to be placed, and derives the enabled controls from the app state, the project's
 * points, mapper and profiles, and the current patient. On transitions it redraws the image for
 * display changes, restores it, scrolls it on mouse moves, and on prototype changes redraws and
 * announces the next point. When the app switches into an expired-but-operating state, it resolves
 * the controls again. The three private image helpers each fetch the image factory for this
 * display attribute and project and end by raising the image-changed event.
 */
using TelsaDex.Model;
using TelsaDex.Model.FSM;
using TelsaDex.ViewModel;
using System;
using System.Linq;

namespace TelsaDex.ViewModelImpl.Controler.Main
{
    internal class StateProjectOpening : StateRoot
    {
        /// <summary>
        /// Shared with subclasses through DisplayAttribute; the constructor rejects null.
        /// </summary>
        private ICephImageDisplayAttribute displayAttribute;

        public StateProjectOpening(
            int id,
            string name,
            IContext context,
            ICephImageDisplayAttribute displayAttribute,
            IMainControllerEventProvider eventProvider)
            : base(id, name, context, eventProvider)
        {
            if (displayAttribute == null)
            {
                throw new ArgumentNullException("displayAttribute");
            }

            this.displayAttribute = displayAttribute;
        }

        protected override string GetNextOpPointName()
        {
            // Null when every prototype point is already placed.
            return this.GetNextOpPoint()?.Text;
        }

        protected IPointMeta GetNextOpPoint()
        {
            // A deferred query, enumerated again for each Contains call below.
            var pointNames = this.Context.CurProject.Points.Select(r => r.PointMeta.Text);
            foreach (var point in Context.CurPrototype.GetPrototypeAllPoints())
            {
                // Matching is by point text, not id: with prototype points A, B and C where A and
                // C are placed, B is returned.
                if (!pointNames.Contains(point.Text))
                {
                    return point;
                }
            }

            return null;
        }

        protected override void ResolveControlStates()
        {
            base.ResolveControlStates();
            // Image import is off in either expired-but-operating state, while search below is off
            // only when authorization expired.
            if (Context.AppState == AppState.AuthExpiredButProjectOperating
                || Context.AppState == AppState.TrialExpiredButProjectOperating)
            {
                ViewStates.ImportImageEanbled = false;
            }
            else
            {
                ViewStates.ImportImageEanbled = true;
            }

            if (Context.AppState == AppState.AuthExpiredButProjectOperating)
            {
                ViewStates.SearchDataEnabled = false;
            }
            else
            {
                ViewStates.SearchDataEnabled = true;
            }

            ViewStates.AdjustBrightnessEnabled = true;
            ViewStates.AdjustContrstEnabled = true;
            ViewStates.AdjustImageScaleEnabled = true;
            ViewStates.ImageResverseEnabled = true;
            ViewStates.ImageRestoreEnabled = true;

            // The outline switch needs both a mapper and at least one placed point.
            if (Context.CurProject.Mapper != null && Context.CurProject.Points.Count > 0)
            {
                ViewStates.SwitchOutlineDisplayEanbled = true;
            }
            else
            {
                ViewStates.SwitchOutlineDisplayEanbled = false;
            }

            if (this.DisplayAttribute.IsDisplayOutline && Context.CurProject.Profiles.Count > 0)
            {
                ViewStates.SwitchOutlinePointDisplayEanbled = true;
            }
            else
            {
                ViewStates.SwitchOutlinePointDisplayEanbled = false;
            }

            ViewStates.Prototype_P_Enabled = true;
            ViewStates.Prototype_H_Enabled = true;
            // The custom prototype is offered only when one exists.
            ViewStates.Prototype_C_Enabled = Context.CustomPrototypeExisted;
            ViewStates.SwitchPointDisplayEanbled = (Context.CurProject.Points.Count > 0);
            ViewStates.PrintEnabled = true;
            ViewStates.SaveEnabled = true;
            ViewStates.EditPatientEnabled = (Context.CurPatient == null ? false : true);
            ViewStates.ConclusionEanbled = true;
            ViewStates.DataComparisonEnabled = true;
            ViewStates.DentitionStageEnabled = true;

            // This only ever sets the flag to true; without a patient it keeps whatever value
            // ViewStates already held.
            if (Context.CurPatient != null)
            {
                ViewStates.ProjectNameEditable = true;
            }

            if (Context.CurProject.Points != null && Context.CurProject.Points.Count > 0)
            {
                ViewStates.ExportResultImageEnable = true;
            }
            else
            {
                ViewStates.ExportResultImageEnable = false;
            }
        }

        protected override void OnExecuteOnTransition(CephFSMEventBase transitionEvent)
        {
            base.OnExecuteOnTransition(transitionEvent);
            // Event ids are cast to MainControllerEvents; ids that match no case are ignored here.
            switch ((MainControllerEvents)transitionEvent.Id)
            {
                case MainControllerEvents.ImageReverse:
                case MainControllerEvents.BrightnessChange:
                case MainControllerEvents.ConstrastChange:
                case MainControllerEvents.ImageScaleChange:
                case MainControllerEvents.CanvasSizeChanged:
                    ChangeImageAttribute();
                    break;
                case MainControllerEvents.ImageRestore:
                    ImageRestore();
                    break;
                case MainControllerEvents.MouseMove:
                    ScrollImage(transitionEvent.Arguments[0] as CephMouseEventArgs);
                    break;
                case MainControllerEvents.PrototypeChange:

                    {
                        var factory = CephImageFactory.GetFactoryInstance(displayAttribute, Context.CurProject);
                        factory.RedrawImage();
                    }

                    // After the redraw, the view is told the next point for the new prototype; the
                    // name is null when all are placed.
                    EventProvider.TriggerNextOpPointChanged(NextOpPointName);
                    break;
                case MainControllerEvents.SwitchAppStateToAuthExpiredButProjectOperating:
                case MainControllerEvents.SwitchAppStateToTrialExpiredButProjectOperating:
                    // Resolving again makes the import and search flags above follow the new app
                    // state.
                    ResolveControlStates();
                    this.EventProvider.TriggerUpdateContrlStates(ViewStates);
                    break;
            }
        }

        public override System.Drawing.Image CurImage
        {
            get
            {
                var factory = CephImageFactory.GetFactoryInstance(displayAttribute, Context.CurProject);
                // The factory's current rendered image for this display attribute and project.
                return factory.CurImage;
            }
        }

        protected override ICephResultDetail GetCephResult()
        {
            return Context.AnalysisCephResult();
        }

        protected virtual CursorEventArgs CursorInCanvasArea
        {
            // A plain arrow by default; the adding state overrides it with a per-point cursor.
            get { return new CursorEventArgs { Type = CursorType.Arrow }; }
        }

        protected ICephImageDisplayAttribute DisplayAttribute
        {
            get
            {
                return this.displayAttribute;
            }
        }

        private void ChangeImageAttribute()
        {
            var factory = CephImageFactory.GetFactoryInstance(displayAttribute, Context.CurProject);
            factory.RedrawImage();
            this.EventProvider.TriggerCephImageChanged();
        }

        private void ImageRestore()
        {
            var factory = CephImageFactory.GetFactoryInstance(displayAttribute, Context.CurProject);
            factory.Restore();
            this.EventProvider.TriggerCephImageChanged();
        }

        private void ScrollImage(CephMouseEventArgs arg)
        {
            var factory = CephImageFactory.GetFactoryInstance(displayAttribute, Context.CurProject);
            // Whether ceph points are shown is passed along with the mouse location.
            factory.ScrollImage(arg.Location, this.DisplayAttribute.IsDisplayCephPoint);
            this.EventProvider.TriggerCephImageChanged();
        }
    }
}
