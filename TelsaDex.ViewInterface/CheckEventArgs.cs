/*
 * Carries a value of type T to check, plus an error flag and a message for the outcome.
 */
using System;

namespace TelsaDex.ViewInterface
{
    /// <summary>
    /// Raiser and handlers share one instance, so IsError and ErrorMsg set by a handler can be read
    /// by the raiser once the event returns.
    /// </summary>
    public class CheckEventArgs<T> : EventArgs
    {
        public T Obj { get; set; }
        public bool IsError { get; set; }
        public string ErrorMsg { get; set; }
    }
}
