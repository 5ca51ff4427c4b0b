/*
 * Search view contract: keyword and telephone checks, results announced through
 * UpdateSearchResult, and settable ids for the selected patient and project. IsPatientSearch has
 * no setter.
 */
using System;
using System.Collections.Generic;

namespace TelsaDex.Model
{
    public interface ISearchContext
    {
        event EventHandler UpdateSearchResult;

        event ShowMessagetEventHandler ShowMessage;

        IList<IPatient> SearchrResult { get; }

        string SelectedPatientId { get; set; }

        string SelectedProjectId { get; set; }

        void Search( string patientName,  string telNumber);

        Tuple<bool,string> IsValidKeyword(string patientName, string telNumber);

        Tuple<bool,string> IsValidTelNumber(string telNumber);

        bool IsPatientSearch { get; }
    }
}
