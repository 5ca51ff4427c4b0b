/*
 * Serves as the base for the ruler-setting states: while one is active, almost all editing,
 * saving, printing and prototype controls are disabled. A static dictionary keyed by project id
 * holds each project's ruler value and its two end points, and every instance and subclass shares
 * it. RulerSetting must succeed for a project before the Register methods are called for it,
 * because they index the dictionary directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using TelsaDex.ViewModel;
using TelsaDex.Model;
using TelsaDex.Model.FSM;

namespace TelsaDex.ViewModelImpl.Controler.Main
{
    internal class StateRulerSetting : StateProjectOpening
    {
        /// <summary>
        /// The dictionary is static, so entries outlive any single state instance. Nothing in this
        /// class ever removes an entry.
        /// </summary>
        static Dictionary<string, RulerInfo> rulerInfos =
            new Dictionary<string, RulerInfo>();

        internal class RulerInfo
        {
            public int Value { get; set; }
            public Point BeginPoint { get; set; }
            public Point EndPoint { get; set; }
        }

        public StateRulerSetting(int id, string name,
            IContext context,
            ICephImageDisplayAttribute displayAttribute,
            IMainControllerEventProvider eventProvider)
            : base(id, name, context, displayAttribute, eventProvider)
        {
        }

        public static bool RulerSetting(IContext context)
        {
            // StartProjectRuler returns a tuple: Item1 says whether a ruler value was obtained and
            // Item2 holds the value. On failure nothing is stored and false is returned.
            var result = context.StartProjectRuler();
            if (!result.Item1) return false;
            // A new entry is created only once per project. Later calls replace just Value, so
            // begin and end points registered earlier are kept.
            if (!rulerInfos.Keys.Contains(context.CurProject.Id))
            {
                var rulerInfo = new RulerInfo { Value = Convert.ToInt32(result.Item2) };
                rulerInfos[context.CurProject.Id] = rulerInfo;
            }
            rulerInfos[context.CurProject.Id].Value = Convert.ToInt32(result.Item2);
            return true;
        }

        public static void RegisterRulerBeginPoint(string projectId, Point beginPoint)
        {
            // Throws KeyNotFoundException if RulerSetting never succeeded for this project id; the
            // same applies to RegisterRulerEndPoint.
            rulerInfos[projectId].BeginPoint = beginPoint;
        }

        public static void RegisterRulerEndPoint(string projectId, Point endPoint)
        {
            rulerInfos[projectId].EndPoint = endPoint;
        }

        public static RulerInfo GetRulerInfo(string projectId)
        {
            // Unlike the Register methods, a missing project is reported here as an
            // ArgumentException.
            if (!rulerInfos.Keys.Contains(projectId))
            {
                throw new ArgumentException("指定的项目没有设置标尺值。");
            }
            return rulerInfos[projectId];
        }

        protected override void ResolveControlStates()
        {
            base.ResolveControlStates();
            ViewStates.AddPointEnabled = false;
            ViewStates.MovePointEnabled = false;
            ViewStates.UndoEnabled = false;
            ViewStates.RedoEnabled = false;
            ViewStates.ClearAllPointsEnabled = false;
            ViewStates.RulerSettingEnabled = false;
            ViewStates.SearchDataEnabled = false;
            ViewStates.ImportImageEanbled = false;
            ViewStates.Prototype_C_Enabled = false;
            ViewStates.Prototype_H_Enabled = false;
            ViewStates.Prototype_P_Enabled = false;
            ViewStates.PrintEnabled = false;
            ViewStates.SaveEnabled = false;
            ViewStates.EditPatientEnabled = false;
            ViewStates.SwitchPointDisplayEanbled = false;
        }
    }
}
