/*
 * Defines a save dialog taking a save name, maker and patient; length limits and check events
 * guard the strings, NewPatient and SearchPatient report patient actions, and CanSelectPatient is
 * a write-only switch.
 */
using TelsaDex.Model;
using System;

namespace TelsaDex.ViewInterface
{
    public interface ISaveDataView : IView
    {
        string SaveName { get; set; }

        string Maker { get; set; }

        IPatient Patient { set; }

        int NameMaxLength { set; }

        int MakerMaxLength { set; }

        bool CanSelectPatient { set; }

        /// <summary>
        /// Each check passes its string in a shared CheckEventArgs so a handler can flag it.
        /// </summary>
        event EventHandler<CheckEventArgs<string>> CheckSaveName;

        event EventHandler<CheckEventArgs<string>> CheckPatientName;

        event System.EventHandler NewPatient;

        event System.EventHandler SearchPatient;

        event System.EventHandler OK;
    }
}
