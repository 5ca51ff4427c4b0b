/*
 * Defines a print preview view with an outline toggle whose state, availability and visibility are
 * set separately, plus a print event.
 */
using System;
using System.Drawing;

namespace TelsaDex.ViewInterface
{
    public interface IPrintView:IView
    {
        event EventHandler PrintResult;

        event EventHandler ShowOutlineStateChanged;

        Image PreviewImage { set; }

        /// <summary>
        /// Readable so the ShowOutlineStateChanged handler can see the new state.
        /// </summary>
        bool IsShowOutline { get; set; }

        bool ShowOutlineEnable { set; }

        bool ShowOutlineVisible { set; }
    }
}
