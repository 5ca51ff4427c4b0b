/*
 * Defines the cursor styles a view can be asked to show, and the mouse event data (a button flag
 * and a pixel location) passed to Ceph mouse handlers.
 */
using System;

namespace TelsaDex.ViewModel
{
    public enum CursorType
    {
        Default,
        Arrow,
        Cross,
        Hand,
        RulerSetting,
        MovePoint,
        Custom
    }

    //  
    //  摘要:
    //      表示鼠标事件的事件数据。
    public class CephMouseEventArgs : EventArgs
    {
        /// <summary>
        /// Starts as None, so an event raised without setting it reports no button.
        /// </summary>
        public CephMouseButtons Button { get; set; } = CephMouseButtons.None;

        public System.Drawing.Point Location { get; set; }

        public System.Drawing.Point GetPosition(Object relativeTo) { return new System.Drawing.Point(0, 0); }
    }
}
