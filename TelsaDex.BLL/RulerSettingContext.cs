/*
 * Holds the ruler length text for the ruler settings form and checks whether a given length is
 * acceptable.
 */
using TelsaDex.Model;
using System;

namespace TelsaDex.BLL
{
    /// <summary>
    /// 标尺设置窗体,上下文
    /// </summary>
    class RulerSettingContext : IRulerSettingContext
    {
        string length;
        public string RulerLength
        {
            get
            {
                return length;
            }

            set
            {
                length = value;
            }
        }


        /// <summary>
        /// Accepts only whole numbers from 1 to 99. Empty, non-numeric, "0" and "100" all fail with
        /// the same message. RulerLength itself is not checked when set.
        /// </summary>
        public Tuple<bool, string> IsValidRulerLength(string  length)
        {
            if (!string.IsNullOrEmpty(length))
            {
                Int32 len;
                if (Int32.TryParse(length, out len) && len > 0 && len < 100)
                {
                    return new Tuple<bool, string>(true, string.Empty);
                }
            }

            return new Tuple<bool, string>(false, "标尺长度不可以为空！");
        }
    }
}
