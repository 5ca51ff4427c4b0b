/*
 * Abstracts a window for the view model. Mouse and key events carry Ceph event arguments, while
 * enter, hover, leave and resize use plain EventArgs. The size and the background image can both
 * be read and set.
 */
using System;
using System.Drawing;

namespace TelsaDex.ViewModel
{
    public interface IWindow
    {
        event CephMouseEventHandler CephMouseClick;
        event CephMouseEventHandler CephMouseDoubleClick;
        event CephMouseEventHandler CephMouseDown;
        event EventHandler CephMouseEnter;
        event EventHandler CephMouseHover;
        event EventHandler CephMouseLeave;
        event CephMouseEventHandler CephMouseMove;
        event CephMouseEventHandler CephMouseUp;
        event CephMouseEventHandler CephMouseWheel;
        event CephKeyEventHandler CephKeyDown;
        event CephKeyEventHandler CephKeyUp;
        event EventHandler SizeChanged;

        Size Size { get; set; }


        Image BackgroundImage { get; set; }

    }

}
