/*
 * Carries a requested cursor style and a cursor name string that starts empty.
 */
using System;

namespace TelsaDex.ViewModel
{
    public class CursorEventArgs : EventArgs
    {
        public CursorType Type { get; set; }
        public string CustormCursorName { get; set; } = string.Empty;
    }
}
