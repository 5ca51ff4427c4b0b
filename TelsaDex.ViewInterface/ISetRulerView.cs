/*
 * Defines a ruler entry view: RulerValue is text limited by RulerValueMaxLength and passed through
 * CheckNumber and CheckRuler.
 */
using System;

namespace TelsaDex.ViewInterface
{
    public interface ISetRulerView : IView
    {
        string RulerValue { get; set; }

        int RulerValueMaxLength { set; }

        event EventHandler<CheckEventArgs<string>> CheckNumber;

        event EventHandler<CheckEventArgs<string>> CheckRuler;

        event EventHandler OK;
    }
}
