using System;
using System.IO;

namespace TelsaDex.Util
{
    public static class PathHelper
    {
        /// <summary>
        /// A path relative to the program's folder; backslashes are taken as folder separators.
        /// </summary>
        public static string GetAppPath(string relativePath)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                relativePath.Replace('\\', Path.DirectorySeparatorChar));
        }
    }
}
