/*
 * Defines the result panel: result items are pushed in, the conclusion text and chosen standard
 * stage can be read back, and events report edits to either.
 */
using TelsaDex.Model;
using System;
using System.Collections.Generic;

namespace TelsaDex.ViewInterface
{
    public interface IResultAreaView : IView
    {
        IList<ICephResultItem> Result { set; }

        string Conclusion { get; set; }

        bool ConclusionEnabled { set; }

        bool DentitionStageEnabled { set; }

        /// <summary>
        /// Get and set, so the handler of ChangeStandardValue can read the new stage.
        /// </summary>
        DentitionStage SelectedStandardValue { get; set; }

        event EventHandler ChangeStandardValue;

        event EventHandler EditConclusion;
    }
}
