/*
 * Holds a plain set of enable flags, one per main-view command or control, sent whole through
 * StateChangedHandler so the view can refresh every control at once. Every flag starts false, so a
 * new instance disables everything until its flags are set.
 */
namespace TelsaDex.ViewModel
{
    public class MainViewState
    {
        public bool ImportImageEanbled { get; set; }
        public bool SearchDataEnabled { get; set; }
        public bool RulerSettingEnabled { get; set; }
        public bool ImageResverseEnabled { get; set; }
        public bool ImageRestoreEnabled { get; set; }
        public bool PrintEnabled { get; set; }
        public bool SaveEnabled { get; set; }
        public bool EditPatientEnabled { get; set; }        
        public bool ClearAllPointsEnabled { get; set; }
        public bool RedoEnabled { get; set; }
        public bool UndoEnabled { get; set; }
        /// <summary>
        /// These two flags pair with the PointOpState members Add and Move.
        /// </summary>
        public bool AddPointEnabled { get; set; }
        public bool MovePointEnabled { get; set; }
        public bool SwitchPointDisplayEanbled { get; set; }        
        /// <summary>
        /// There is one flag per PrototypeCategory member: P, H and custom.
        /// </summary>
        public bool Prototype_P_Enabled { get; set; }
        public bool Prototype_H_Enabled { get; set; }
        public bool Prototype_C_Enabled { get; set; }

        /// <summary>
        /// These flags match the three image adjustments in IMainController: brightness, contrast
        /// and scale.
        /// </summary>
        public bool AdjustBrightnessEnabled { get; set; }
        public bool AdjustContrstEnabled { get; set; }
        public bool AdjustImageScaleEnabled { get; set; }

        public bool ConclusionEanbled { get; set; }

        public bool DataComparisonEnabled { get; set; }
        public bool DentitionStageEnabled { get; set; }
        public bool ProjectNameEditable { get; set; }        
        public bool SwitchOutlineDisplayEanbled { get; set; }
        public bool SwitchOutlinePointDisplayEanbled { get; set; }

        public bool ExportResultImageEnable { get; set; }
    }
}
