/*
 * Defines an editor for a save name and maker, with a length limit and a check event for each
 * string, and an OK event.
 */
using System;

namespace TelsaDex.ViewInterface
{
    public interface IEditDataView : IView
    {
        string SaveName { get; set; }

        string Maker { get; set; }

        int NameMaxLength { set; }

        int MakerMaxLength { set; }

        event EventHandler<CheckEventArgs<string>> CheckSaveName;

        event EventHandler<CheckEventArgs<string>> CheckPatientName;

        event System.EventHandler OK;
    }
}
