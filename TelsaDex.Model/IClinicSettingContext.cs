/*
 * Exposes clinic info and a telephone check that returns a flag-and-string pair.
 */
using System;

namespace TelsaDex.Model
{
    public interface IClinicSettingContext
    {
        IClinic ClinicInfo { get; }

        Tuple<bool,string> IsValidTelNumber(string telNumber);
    }
}
