/*
 * Keeps the clinic information being edited and checks phone numbers entered for it.
 */
using TelsaDex.Model;
using System;
using System.Text.RegularExpressions;

namespace TelsaDex.BLL
{
    internal class ClinicSettingContext : IClinicSettingContext
    {
        /// <summary>
        /// A null clinic is rejected, so ClinicInfo is never null afterwards.
        /// </summary>
        public ClinicSettingContext(IClinic clinicinfo)
        {
            if (clinicinfo == null)
            {
                throw new ArgumentNullException("clinicinfo");
            }
            this.ClinicInfo = clinicinfo;
        }


        /// <summary>
        /// 设置的诊所信息，修改此信息并保存而生效
        /// </summary>
        public IClinic ClinicInfo
        {
            get;
            // Settable only here or in subclasses; callers change the clinic's own properties
            // instead.
            protected set;
        }

        /// <summary>
        /// 是否为有效的电话
        /// </summary>
        /// <param name="telNumber"></param>
        /// <returns>item1:isValid item2:message(isValid=false时有效)</returns>
        public Tuple<bool, string> IsValidTelNumber(string telNumber)
        {
            var reg = new Regex(@"^[\s\d-]+$");
            // Blank or whitespace-only input is treated as valid, so the phone number may be left
            // empty.
            if (string.IsNullOrEmpty(telNumber.Trim()))
            {
                return new Tuple<bool, string>(true, string.Empty);
            }
            // Otherwise the whole string may contain only digits, hyphens and whitespace, so
            // "010-1234 5678" passes and "+86 10" fails because of the plus sign.
            if (!reg.Match(telNumber).Success)
            {
                return new Tuple<bool, string>(false, "电话只能包括数字、减号和空格!");
            }
            return new Tuple<bool, string>(true, string.Empty);
        }
    }
}
