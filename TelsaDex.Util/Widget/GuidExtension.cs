using System;

namespace TelsaDex.Util.Widget
{
    public static class GuidExtension
    {
        /// <summary>
        /// 32 upper-case hex digits without dashes, the form of every id in the database.
        /// </summary>
        public static string To32DigitsString(this Guid guid)
        {
            return guid.ToString("N").ToUpperInvariant();
        }
    }
}
