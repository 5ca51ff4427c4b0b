/*
 * Defines a clinic info editor: ClinicInfo goes in and is read back, MaxLength setters cap field
 * lengths, and IsReadOnly can lock editing.
 */
using TelsaDex.Model;
using System;

namespace TelsaDex.ViewInterface
{
    public interface IEditClinicInfoView : IView
    {
        IClinic ClinicInfo { get; set; }

        int NameMaxLength { set; }

        int TelMaxLength { set; }

        int AddressMaxLength { set; }

        int WebMaxLength { set; }

        bool IsReadOnly { set; }

        /// <summary>
        /// The string goes out in a shared CheckEventArgs, so a handler can mark it invalid.
        /// </summary>
        event System.EventHandler<CheckEventArgs<string>> CheckNumber;

        event System.EventHandler OK;
    }
}
