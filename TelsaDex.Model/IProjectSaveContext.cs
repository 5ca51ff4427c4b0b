/*
 * Save dialog contract: project name and maker, the patient obtained through NewPatient or
 * SearchPatient, and two checks. UpdatePatientInfo carries no data.
 */
using System;

namespace TelsaDex.Model
{
    public interface IProjectSaveContext
    {
        // 刷新病患显示
        event EventHandler UpdatePatientInfo;

        string ProjectName { get; set; }

        string MakerName { get; set; }

        IPatient Patient { get; }

        void NewPatient();

        void SearchPatient();

        Tuple<bool,string> IsValidProjectName(string projectName);

        Tuple<bool, string> IsValidPaitentInfo();
    }
}
