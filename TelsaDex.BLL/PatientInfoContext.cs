/*
 * Holds the patient being edited and validates name and telephone entries, with each check
 * returning a pass flag together with a message.
 */
using System;
using System.Text.RegularExpressions;

using TelsaDex.Model;

namespace TelsaDex.BLL
{
    internal class PatientInfoContext : IPatientInfoContext
    {
        public PatientInfoContext(IPatient patient)
        {
            if (patient == null) throw new ArgumentNullException(nameof(patient));

            this.Patient = patient;
        }

        public IPatient Patient { get; protected set; }

        public Tuple<bool, string> IsValidPatientName(string patientName)
        {
            // A name made only of whitespace counts as empty.
            if (string.IsNullOrEmpty(patientName.Trim()))
            {
                return new Tuple<bool, string>(false, "名字不能为空！");
            }

            return new Tuple<bool, string>(true, string.Empty);
        }

        public Tuple<bool, string> IsValidTelNumber(string telNumber)
        {
            // The pattern allows only digits, hyphens and whitespace, one or more of them. So
            // "010-1234 5678" passes and "+86 10" fails.
            Regex r = new Regex(@"^[\s\d-]+$");
            if (string.IsNullOrEmpty(telNumber.Trim()))
            {
                return new Tuple<bool, string>(false, "电话不能为空！");
            }
            else if (!r.Match(telNumber).Success)
            {
                return new Tuple<bool, string>(false, "电话只能包括数字、减号和空格!");
            }
            else
            {
                return new Tuple<bool, string>(true, string.Empty);
            }
            
        }
    }
}
