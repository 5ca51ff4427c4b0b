/*
 * Defines the patient panel: patient and project are pushed in, SelectedID and CompareID are read
 * back, and CanChangeProject lets a handler answer through a shared CheckEventArgs<bool>.
 */
using TelsaDex.Model;
using System;

namespace TelsaDex.ViewInterface
{
    public interface IPatientAreaView:IView
    {
        IPatient CurPatient { set; }

        /// <summary>
        /// Unlike CompareID, SelectedID can also be set from outside.
        /// </summary>
        string SelectedID { get; set; }

        string CompareID { get; }

        bool CanEditPatient { set; }

        /// <summary>
        /// Takes a project object, not a string, despite the name.
        /// </summary>
        ICephProject CurProjectName { set; }

        event EventHandler EditPatientInfo;

        event EventHandler CompareData;

        event EventHandler ChangeProject;

        event EventHandler<CheckEventArgs<bool>> CanChangeProject;
    }
}
