/*
 * Patient edit view: exposes the patient and checks name and telephone input.
 */
using System;

namespace TelsaDex.Model
{
    public interface IPatientInfoContext
    {
        IPatient Patient { get; }

        Tuple<bool,string> IsValidPatientName(string patientName);

        Tuple<bool,string> IsValidTelNumber(string telNumber);
    }
}
