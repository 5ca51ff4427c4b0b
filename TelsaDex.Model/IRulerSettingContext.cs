/*
 * Ruler length as raw text with a matching validity check.
 */
using System;

namespace TelsaDex.Model
{
    public interface IRulerSettingContext
    {
        string RulerLength { get; set; }

        Tuple<bool, string> IsValidRulerLength(string length);
    }
}
