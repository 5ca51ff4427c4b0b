/*
 * Main-controller state for when no project is being worked on. On entry it resolves which
 * controls are enabled, then pushes the prototype, dentition stage, control states, result data,
 * next point name and image brightness, contrast and scale to the view. Each Do re-triggers the
 * state's events.
 */
using TelsaDex.Model;
using TelsaDex.Model.FSM;
using System.Linq;

namespace TelsaDex.ViewModelImpl.Controler.Main
{
    internal class StateInitialized : StateRoot
    {
        public StateInitialized(
            int id,
            string name,
            IContext context,
            IMainControllerEventProvider eventProvider)
            : base(id, name, context, eventProvider)
        {
        }

        protected override string GetNextOpPointName()
        {
            // Project points are not consulted, so this is the prototype's first point;
            // Enumerable.First throws when the current prototype has no points.
            return Context.CurPrototype.GetPrototypeAllPoints().First().Text;
        }

        protected override void OnEntry(CephFSMEventBase transitionEvent)
        {
            // Must run before ViewStates is pushed to the view below, or stale flags would be
            // sent.
            ResolveControlStates();
            this.EventProvider.TriggerPrototypeChanged();
            this.EventProvider.TriggerDentitionStageChanged();
            // 触发控制的状态信息
            this.EventProvider.TriggerUpdateContrlStates(ViewStates);
            // 触发病人信息变化的事件
            this.EventProvider.TriggerUpdateResultData();
            // 显示下一操作点
            this.EventProvider.TriggerNextOpPointChanged(NextOpPointName);
            // 触发牙列阶段变化的点
            this.EventProvider.TriggerDentitionStageChanged();
            this.EventProvider.TriggerImageBrightnessChanged();
            this.EventProvider.TriggerImageContrastChanged();
            this.EventProvider.TriggerImageScaleChanged();
        }

        protected override void OnDo(CephFSMEventBase transitionEvent)
        {
            base.OnDo(transitionEvent);
            TriggerEvent();
        }

        protected override void ResolveControlStates()
        {
            base.ResolveControlStates();
            // Set after base resolution, so these three stay enabled whatever the base sets.
            ViewStates.ImportImageEanbled = true;
            ViewStates.SearchDataEnabled = true;
            ViewStates.DataComparisonEnabled = true;
        }
    }
}
