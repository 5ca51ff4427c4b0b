/*
 * Defines the patient editor: CurPatient goes in and is read back, four MaxLength setters limit
 * name, age, phone and memo, and CheckPatientName, CheckTel and CheckNumber each pass a string for
 * checking.
 */
using TelsaDex.Model;
using System;

namespace TelsaDex.ViewInterface
{
    public interface IEditPatientInfoView : IView
    {
        IPatient CurPatient { get; set; }

        int NameMaxLength { set; }

        int AgeMaxLength { set; }

        int TelMaxLength { set; }

        int MemoMaxLength { set; }

        /// <summary>
        /// Write-only switch that locks the editor for viewing.
        /// </summary>
        bool IsReadOnly { set; }

        event System.EventHandler<CheckEventArgs<string>> CheckPatientName;

        event System.EventHandler<CheckEventArgs<string>> CheckTel;

        event System.EventHandler<CheckEventArgs<string>> CheckNumber;

        event System.EventHandler OK;
    }
}
