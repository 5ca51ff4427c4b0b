/*
 * Defines the view that compares one project's results with a second project picked from a list of
 * string pairs for the current patient. Write-only setters push data in, while events such as
 * FirstValueSelect, LastValueSelect, PrintResult, ImageFusion and AfterShown hand user actions to
 * subscribers.
 */
using System;
using System.Collections.Generic;
using TelsaDex.Model;
using TelsaDex.ViewModel;

namespace TelsaDex.ViewInterface
{
    public interface IDataCompareView : IView
    {
        string FirstProjectName { set; }

        /// <summary>
        /// Get and set, so the second project can be preset and later read back.
        /// </summary>
        string SecondProjectID { get; set; }

        List<Tuple<string, string>> Projects { set; }

        IPatient CurPatient { set; }

        /// <summary>
        /// Readable as well as writable, so the stage can be fetched when ChangeStandardValue
        /// fires.
        /// </summary>
        DentitionStage SelectedStage { get; set; }

        IList<ICephResultCompareItem> ListData { set; }

        bool PrintEnabled { set; }

        bool ImageFusionEnabled { set; }

        event EventHandler FirstValueSelect;

        event EventHandler LastValueSelect;

        event EventHandler PrintResult;

        event EventHandler ImageFusion;

        event EventHandler ChangeStandardValue;

        event EventHandler AfterShown;

        /// <summary>
        /// Returns the user's choice as a MessageResult built from the given buttons, icon and
        /// default button.
        /// </summary>
        MessageResult ShowMessage(string msg, string caption, MessageButtons btn,
            MessageIcon icon, MessageDefaultButton def);
    }
}
