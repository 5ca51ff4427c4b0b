/*
 * The project-open state for an expired authorization: each handled event first runs the inherited
 * behaviour, then refreshes the image, announces the next point to place and sets an arrow cursor.
 */
using System;
using TelsaDex.ViewModel;
using TelsaDex.Model;
using TelsaDex.Model.FSM;

namespace TelsaDex.ViewModelImpl.Controler.Main
{
    internal class StateProjectOpeningWhenAuthExpired : StateProjectOpening
    {
        public StateProjectOpeningWhenAuthExpired(int id, string name,
            IContext context,
            ICephImageDisplayAttribute displayAttribute,
            IMainControllerEventProvider eventProvider)
            : base(id, name, context, displayAttribute, eventProvider)
        {
        }

        protected override void OnDo(CephFSMEventBase transitionEvent)
        {
            base.OnDo(transitionEvent);
            TriggerEvent();
        }

        /// <summary>
        /// This override does not call the base version, so only these three features are switched
        /// on; every other flag keeps whatever value ViewStates already holds.
        /// </summary>
        protected override void ResolveControlStates()
        {
            ViewStates.SearchDataEnabled = true;
            ViewStates.PrintEnabled = true;
            ViewStates.DataComparisonEnabled = true;
        }

        protected override void TriggerEvent()
        {
            EventProvider.TriggerCephImageChanged();
            EventProvider.TriggerNextOpPointChanged(NextOpPointName);
            EventProvider.TriggerChangeCursor(new CursorEventArgs { Type = CursorType.Arrow });
        }
    }
}
