/*
 * Turns the WinForms mouse and key events of the drawing surface into the program's own event
 * arguments and raises them as Ceph events, each after the base handler has run. Mouse locations
 * pass through unchanged, enter, hover and leave pass the original EventArgs, and key events keep
 * the original KeyEventArgs as OriginalSource. The control can also confine the cursor to its own
 * area on screen and free it again.
 */
using System;
using System.Windows.Forms;
using TelsaDex.ViewModel;

namespace TelsaDex.View.WinForm
{
    /// <summary>
    /// The drawing area: shows the controller's image unscaled at its top left corner and passes
    /// its mouse and key input on, with locations in its own client coordinates.
    /// </summary>
    public class CanvasControl : Control, ICanvas
    {
        public CanvasControl()
        {
            // Double buffering with UserPaint and AllPaintingInWmPaint makes the control paint in
            // one pass without flicker; Selectable lets it take the focus, so it gets key events.
            DoubleBuffered = true;
            SetStyle(ControlStyles.Selectable | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
            BackgroundImageLayout = ImageLayout.None;
            BackColor = System.Drawing.Color.Black;
        }

        public event CephMouseEventHandler CephMouseClick;
        public event CephMouseEventHandler CephMouseDoubleClick;
        public event CephMouseEventHandler CephMouseDown;
        public event EventHandler CephMouseEnter;
        public event EventHandler CephMouseHover;
        public event EventHandler CephMouseLeave;
        public event CephMouseEventHandler CephMouseMove;
        public event CephMouseEventHandler CephMouseUp;
        public event CephMouseEventHandler CephMouseWheel;
        public event CephKeyEventHandler CephKeyDown;
        public event CephKeyEventHandler CephKeyUp;

        /// <summary>
        /// Cursor.Clip acts on the whole screen, not only on this control, so ReleaseClipCursor has
        /// to follow once the confinement is no longer wanted.
        /// </summary>
        public void ClipCursor()
        {
            Cursor.Clip = RectangleToScreen(ClientRectangle);
        }

        public void ReleaseClipCursor()
        {
            // An empty rectangle lifts the clip.
            Cursor.Clip = System.Drawing.Rectangle.Empty;
        }

        private static CephMouseEventArgs ToCeph(MouseEventArgs e)
        {
            // CephMouseButtons has the values of MouseButtons.
            return new CephMouseEventArgs { Button = (CephMouseButtons)e.Button, Location = e.Location };
        }

        private static CephKeyEventArgs ToCeph(KeyEventArgs e)
        {
            // The key code is cast as a number, so ViewModel.Keys has to share the values of
            // System.Windows.Forms.Keys; the WinForms arguments go along as OriginalSource so a
            // handler can still reach them.
            return new CephKeyEventArgs { KeyCode = (TelsaDex.ViewModel.Keys)e.KeyCode, Control = e.Control, OriginalSource = e };
        }

        /// <summary>
        /// Without this, the arrow keys would go to focus navigation and never reach OnKeyDown;
        /// masking with KeyCode drops Shift, Ctrl and Alt from the check, so Ctrl+Left counts as
        /// well.
        /// </summary>
        protected override bool IsInputKey(System.Windows.Forms.Keys keyData)
        {
            // The arrow keys nudge the selected landmark.
            switch (keyData & System.Windows.Forms.Keys.KeyCode)
            {
                case System.Windows.Forms.Keys.Left:
                case System.Windows.Forms.Keys.Right:
                case System.Windows.Forms.Keys.Up:
                case System.Windows.Forms.Keys.Down:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            CephMouseClick?.Invoke(this, ToCeph(e));
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            CephMouseDoubleClick?.Invoke(this, ToCeph(e));
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Takes the focus on a press, so after a click the key events, such as arrow nudges,
            // come to this control.
            Focus();
            CephMouseDown?.Invoke(this, ToCeph(e));
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            CephMouseUp?.Invoke(this, ToCeph(e));
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            CephMouseMove?.Invoke(this, ToCeph(e));
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            CephMouseWheel?.Invoke(this, ToCeph(e));
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            CephMouseEnter?.Invoke(this, e);
        }

        protected override void OnMouseHover(EventArgs e)
        {
            base.OnMouseHover(e);
            CephMouseHover?.Invoke(this, e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            CephMouseLeave?.Invoke(this, e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            CephKeyDown?.Invoke(this, ToCeph(e));
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            CephKeyUp?.Invoke(this, ToCeph(e));
        }
    }
}
