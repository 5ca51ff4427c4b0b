/*
 * Point-adding state: each left click on the canvas places the next unplaced prototype point at
 * the clicked image location. The click is converted from canvas to real image coordinates and
 * wrapped in an add-point command, which is executed and recorded for undo. When no prototype
 * point remains unplaced, the add-completed event fires. After each event, Do clears the point
 * selection, redraws on clicks and pushes control states and the image. The canvas cursor is named
 * after the next point to place.
 */
using TelsaDex.Model;
using TelsaDex.Model.FSM;
using TelsaDex.ViewModel;
using System;
using System.Drawing;

namespace TelsaDex.ViewModelImpl.Controler.Main
{
    internal class StatePointAdding : StatePointOperating
    {
        public StatePointAdding(
            int id,
            string name,
            IContext context,
            ICephImageDisplayAttribute displayAttribute,
            IMainControllerEventProvider eventProvider,
            IRestorableCommandManager restorableCommandManager)
            : base(id, name, context, displayAttribute, eventProvider, restorableCommandManager)
        {
        }

        protected override void TriggerEvent()
        {
            this.EventProvider.TriggerUpdateContrlStates(ViewStates);
            this.EventProvider.TriggerCephImageChanged();
        }

        protected override void OnEntry(CephFSMEventBase transitionEvent)
        {
            this.DisplayAttribute.IsDisplayCephPoint = true;
            // 显示下一操作点
            var point = base.GetNextOpPoint();
            // Once every prototype point is placed, the view is given an empty name.
            var name = point == null ? string.Empty : point.Text;
            this.EventProvider.TriggerNextOpPointChanged(name);
            // 改变控件样式
            this.EventProvider.TriggerChangeCursor(CursorInCanvasArea);
        }

        protected override void OnExecuteOnTransition(CephFSMEventBase transitionEvent)
        {
            base.OnExecuteOnTransition(transitionEvent);
            // Base handling of reset, undo, redo and image events runs first; only left clicks add
            // a point.
            if (transitionEvent.Id == (int)CephEvents.LeftClick)
            {
                IPointMeta nextPoint = GetNextOpPoint();
                if (nextPoint == null)
                {
                    // Nothing is left to place, so the click is ignored.
                    return;
                }

                string pointMetaId = nextPoint.Id;
                CephMouseEventArgs eventArgs = transitionEvent.Arguments[0] as CephMouseEventArgs;
                Point realPoint = CephImageFactory.GetFactoryInstance(this.DisplayAttribute, this.Context.CurProject).CanvasToReal(eventArgs.Location);
                var operationInstance = new CommandAddPoint(
                    this.Context,
                    realPoint,
                    pointMetaId,
                    this.DisplayAttribute.IsDisplayOutline,
                    this.DisplayAttribute.IsHorizontalFlip);
                // The command is applied first and then recorded, so the manager can undo it.
                operationInstance.Execute();
                this.RestorableCommandManager.AddCommand(operationInstance);
                // Queried again after the add: when that point was the last unplaced one this is
                // null, and completion is signalled.
                nextPoint = GetNextOpPoint();
                if (nextPoint == null)
                {
                    this.EventProvider.TriggerAddPointCompleted();
                }
            }
        }

        protected override void OnDo(CephFSMEventBase transitionEvent)
        {
            base.OnDo(transitionEvent);
            DisplayAttribute.CurSelectedPoint = null;
            if (transitionEvent.Id == (int)CephEvents.LeftClick)
            {
                var factory = CephImageFactory.GetFactoryInstance(this.DisplayAttribute, Context.CurProject);
                factory.RedrawImage();
            }

            ResolveControlStates();
            TriggerEvent();
        }

        protected override CursorEventArgs CursorInCanvasArea
        {
            get
            {
                IPointMeta nextPoint = GetNextOpPoint();
                if (nextPoint == null)
                {
                    // Once every point is placed, the canvas falls back to the default cursor.
                    return new CursorEventArgs { Type = CursorType.Default };
                }
                // 获取或设置自定义游标的 .NET Framework 资源的名称。
                return new CursorEventArgs { Type = CursorType.Custom, CustormCursorName = nextPoint.Id };
            }
        }
    }
}
