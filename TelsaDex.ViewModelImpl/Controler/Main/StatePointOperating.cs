/*
 * Base for the point-editing states: it holds the undo/redo command manager, turns point display
 * on at entry, and handles reset-all-points, undo and redo before any subclass logic. Adding is
 * enabled while a prototype point is still unplaced, moving and clearing when the project has
 * points, and undo or redo as the manager allows. Do redraws the image only for events that change
 * the points or show them again.
 */
using TelsaDex.Model;
using TelsaDex.Model.FSM;
using TelsaDex.ViewModel;
using System;
namespace TelsaDex.ViewModelImpl.Controler.Main
{
    internal class StatePointOperating : StateProjectOpening
    {
        IRestorableCommandManager restorableCommanddManager;

        public StatePointOperating(
            int id,
            string name,
            IContext context,
            ICephImageDisplayAttribute displayAttribute,
            IMainControllerEventProvider eventProvider,
            IRestorableCommandManager restorableCommandManager)
            : base(id, name, context, displayAttribute, eventProvider)
        {
            // The manager is required; subclasses reach it through RestorableCommandManager.
            if (restorableCommandManager == null)
            {
                throw new ArgumentNullException("restorableCommandProvider");
            }

            this.restorableCommanddManager = restorableCommandManager;
        }

        protected override void ResolveControlStates()
        {
            base.ResolveControlStates();
            // GetNextOpPoint returns null once every prototype point is placed, which disables
            // adding.
            ViewStates.AddPointEnabled = this.GetNextOpPoint() != null;
            ViewStates.MovePointEnabled = Context.CurProject.Points.Count > 0;
            ViewStates.UndoEnabled = restorableCommanddManager.CanUndo;
            ViewStates.RedoEnabled = restorableCommanddManager.CanRedo;
            // Clearing needs the same condition as moving: at least one placed point.
            ViewStates.ClearAllPointsEnabled = ViewStates.MovePointEnabled;
            ViewStates.RulerSettingEnabled = true;
            // Set again after the base sets it, with the same outline-and-profiles rule.
            if (DisplayAttribute.IsDisplayOutline && Context.CurProject.Profiles.Count > 0)
            {
                ViewStates.SwitchOutlinePointDisplayEanbled = true;
            }
            else
            {
                ViewStates.SwitchOutlinePointDisplayEanbled = false;
            }
        }

        protected override void OnEntry(CephFSMEventBase transitionEvent)
        {
            this.DisplayAttribute.IsDisplayCephPoint = true;
        }

        protected override void OnExecuteOnTransition(CephFSMEventBase transitionEvent)
        {
            base.OnExecuteOnTransition(transitionEvent);
            if (transitionEvent.Id == (int)CephEvents.ResetLndividuallyPoint)
            {
                // History is cleared only when clearing the points reports success; if it reports
                // failure, undo stays available.
                if (Context.ClearAllPoints())
                {
                    // 清空的命令项
                    this.restorableCommanddManager.ClearAll();
                }
            }

            // 撤销操作
            if (transitionEvent.Id == (int)CephEvents.Undo)
            {
                this.restorableCommanddManager.Undo();
            }

            // 重做操作
            if (transitionEvent.Id == (int)CephEvents.Redo)
            {
                this.restorableCommanddManager.Redo();
            }
        }

        protected override void OnDo(CephFSMEventBase transitionEvent)
        {
            base.OnDo(transitionEvent);
            // Only these events change the points or show them again, so only they need a redraw.
            if (transitionEvent.Id == (int)CephEvents.ResetLndividuallyPoint || transitionEvent.Id == (int)CephEvents.PrototypeChanged || transitionEvent.Id == (int)CephEvents.Undo || transitionEvent.Id == (int)CephEvents.Redo
                || transitionEvent.Id == (int)MainControllerEvents.SwitchPointDisplayState)
            {
                var factory = CephImageFactory.GetFactoryInstance(this.DisplayAttribute, Context.CurProject);
                factory.RedrawImage();
            }
        }

        protected IRestorableCommandManager RestorableCommandManager
        {
            get
            {
                return this.restorableCommanddManager;
            }
        }
    }
}
