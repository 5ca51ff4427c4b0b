/*
 * Draws a button itself as a white frame, a filled inner rectangle and the text, with colours that
 * follow the mouse and the enabled state. The constructor turns on user painting and double
 * buffering, so OnPaint does all the drawing and never calls the base paint. The mouse handlers
 * switch the shared fields trueBackColor and trueForeColor between a pressed colour pair and the
 * control's BackColor and ForeColor, and OnPaint reads those fields. OnCreateControl copies
 * BackColor into trueBackColor before the first paint, while trueForeColor keeps its starting
 * value until the first mouse release.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TelsaDex.View.WinForm
{
    /****************************************
     * * @文件描述：
     *             这个是自定义的 button 控件
     * *****************************************/
    class DisableColorCustButton : Button
    {
        /// <summary>
        /// Browsable(true) shows this in the designer's property grid. Setting it does not repaint,
        /// so the new colour appears at the next paint, and only while the button is disabled.
        /// </summary>
        [Browsable(true)]
        public Color DisableForeColor
        {
            get
            {
                return disableForeColor;
            }
            set
            {
                disableForeColor = value;
            }
        }
        private Color disableForeColor = Color.FromArgb(94, 137, 153); /* 禁用状态的字体颜色 */

        /// <summary>
        /// The starting value is replaced by BackColor in OnCreateControl. After that it switches
        /// between the pressed colour and BackColor on mouse down and up.
        /// </summary>
        private Color trueBackColor = Color.FromArgb(205, 234, 252);   /* 背景色，多种状态共用的底色 */
        /// <summary>
        /// This is not reset on creation, so the text uses this colour until the first mouse
        /// release sets it to ForeColor.
        /// </summary>
        private Color trueForeColor = Color.FromArgb(36, 77, 99);      /* 字体颜色 */

        public DisableColorCustButton()
        {
            // UserPaint hands all painting to OnPaint. AllPaintingInWmPaint with double buffering
            // skips the separate background erase, so the frame, fill and text reach the screen
            // together from an off-screen buffer.
            DoubleBuffered = true;
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer,
                true);
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            using (Brush bbr = new SolidBrush(trueBackColor))
            {
                using (Brush wbr = new SolidBrush(Color.White))
                {
                    // Paint works on the whole client area, so a partial repaint draws the border
                    // and text where a full one does.
                    Rectangle backRect = ClientRectangle;

                    // A focused button keeps a 2-pixel white border and an unfocused one keeps 1
                    // pixel. For example, a 100x30 button gives a background of (1,1,98,28)
                    // unfocused and (2,2,96,26) focused.
                    if (Focused)
                    {
                        backRect = ChangeRectangle(ClientRectangle, -2, -2);
                    }
                    else
                    {
                        backRect = ChangeRectangle(ClientRectangle, -1, -1);
                    }
                    //先绘制白底再绘制一个小点的保留白边
                    pevent.Graphics.FillRectangle(wbr, ClientRectangle);
                    pevent.Graphics.FillRectangle(bbr, backRect);

                    Color textColor = trueForeColor;

                    // Disabling changes only the text colour; the background stays the current
                    // trueBackColor.
                    if (!Enabled)
                    {
                        textColor = disableForeColor;
                    }
                    
                    // The text is pushed down by 3 pixels. The rectangle keeps its full height, so
                    // its bottom edge lies outside the client area.
                    using (Brush fbr = new SolidBrush(textColor))
                    using (StringFormat format = TextAlignToFormat(TextAlign))
                    {
                        /* 画文字 */
                        pevent.Graphics.DrawString(Text,Font,fbr,new Rectangle(ClientRectangle.X, ClientRectangle.Y+3, ClientRectangle.Width, ClientRectangle.Height),
                        format);
                        
                    }
                }
            }
        }

        /* 初始化重写，颜色值为后台属性 */
        protected override void OnCreateControl()
        {
            // Copied here so the fill matches the BackColor set on the control rather than the
            // starting value above.
            trueBackColor = BackColor;
            base.OnCreateControl();
        }

        protected override void OnMouseDown(MouseEventArgs mevent)
        {
            /* 鼠标点击后颜色变换 */
            trueBackColor = Color.FromArgb(139,188,220);
            // Pressing shows white text on a darker fill, and these colours last until the mouse
            // is released.
            trueForeColor = Color.White;
            base.OnMouseDown(mevent);
        }

        protected override void OnMouseUp(MouseEventArgs mevent)
        {
            /* 鼠标抬起后颜色变换 */
            trueBackColor = BackColor;
            // Releasing restores the control's own colours, so a ForeColor set on the control
            // takes effect from the first release.
            trueForeColor = ForeColor; 
            
            base.OnMouseUp(mevent);
        }

        /* 文字对齐转换 */
        private StringFormat TextAlignToFormat(ContentAlignment align)
        {
            // A new StringFormat is built on every paint call, and disposed there. Any alignment
            // not listed leaves the default near/near alignment.
            StringFormat sfmt = new StringFormat();

            // The horizontal part of each ContentAlignment goes to Alignment and the vertical part
            // goes to LineAlignment. Left and top map to Near, center and middle to Center, and
            // right and bottom to Far. For example, MiddleRight gives Far across and Center down.
            switch (align)
            {
                #region 文字对齐
                case ContentAlignment.TopLeft:
                    sfmt.Alignment = StringAlignment.Near;
                    sfmt.LineAlignment = StringAlignment.Near;
                    break;
                case ContentAlignment.TopCenter:
                    sfmt.Alignment = StringAlignment.Center;
                    sfmt.LineAlignment = StringAlignment.Near;
                    break;
                case ContentAlignment.TopRight:
                    sfmt.Alignment = StringAlignment.Far;
                    sfmt.LineAlignment = StringAlignment.Near;
                    break;
                case ContentAlignment.MiddleLeft:
                    sfmt.Alignment = StringAlignment.Near;
                    sfmt.LineAlignment = StringAlignment.Center;
                    break;
                case ContentAlignment.MiddleCenter:
                    sfmt.Alignment = StringAlignment.Center;
                    sfmt.LineAlignment = StringAlignment.Center;
                    break;
                case ContentAlignment.MiddleRight:
                    sfmt.Alignment = StringAlignment.Far;
                    sfmt.LineAlignment = StringAlignment.Center;
                    break;
                case ContentAlignment.BottomLeft:
                    sfmt.Alignment = StringAlignment.Near;
                    sfmt.LineAlignment = StringAlignment.Far; 
                    break;
                case ContentAlignment.BottomCenter:
                    sfmt.Alignment = StringAlignment.Center;
                    sfmt.LineAlignment = StringAlignment.Far;
                    break;
                case ContentAlignment.BottomRight:
                    sfmt.Alignment = StringAlignment.Far;
                    sfmt.LineAlignment = StringAlignment.Far; 
                    break;
                #endregion
            }
            return sfmt;
        }

        /* 颜色改变 */
        private Color ChangeColor(Color clr, int r, int g, int b)
        {
            return Color.FromArgb(MintoMax(clr.R + r, 0, 255), MintoMax(clr.G + g, 0, 255), MintoMax(clr.B + b, 0, 255));
        }

        /* 区域改变 */
        private Rectangle ChangeRectangle(Rectangle rct, int xch, int ych)
        {
            // A negative change moves the corner inward and shrinks each size by twice the change.
            // For (0,0,100,30) with -1, X becomes 0-(-1)=1 and the width becomes 100+2*(-1)=98. A
            // size below zero comes back as 0, so a 1-pixel-wide control with -2 gets width 0.
            return new Rectangle(rct.X - xch, rct.Y - ych, MintoMax(rct.Width + (2 * xch), 0, 10000), MintoMax(rct.Height + (2 * ych), 0, 10000));
        }
        
        /* 区间取值 */
        private int MintoMax(int value, int min, int max = 10000)
        {
            // Every caller here passes 0 as min, so a negative value comes back as 0 and an
            // in-range value is returned unchanged.
            if (value < min)
            {
                return 0;
            }
            else if (value > max)
            {
                return 255;
            }
            return value;
        }
    }
}
