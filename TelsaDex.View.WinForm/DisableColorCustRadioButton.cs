/*
 * Draws a radio button as a flat block with no check circle: a white frame, a fill and the text. A
 * checked control shows a blue fill, and while enabled it also shows white text. The constructor
 * turns on user painting and double buffering, so OnPaint alone draws the control and the base
 * paint is never called. On every call OnPaint picks the fill and text colours from Enabled and
 * Checked and stores the fill in trueBackColor. OnCheckedChanged invalidates the control, so a
 * change of Checked is redrawn with the new colours.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TelsaDex.View.WinForm
{
    /************************************
     * @文件描述： 
     *            区分禁用和未禁用两种状态的自定义单选按钮控件
     * ***********************************/
    class DisableColorCustRadioButton : RadioButton
    {
        /// <summary>
        /// This property is write-only. The new colour shows at the next paint, and only while the
        /// control is disabled.
        /// </summary>
        public Color DisableForeColor
        {
            set
            {
                disableForeColor = value;
            }
        }
        private Color disableForeColor = Color.FromArgb(94, 137, 153);  /* 禁用状态的字体颜色 */
        /// <summary>
        /// Every OnPaint rewrites this from Checked and BackColor. The value set here or in
        /// OnCreateControl only seeds the brush until OnPaint replaces its colour.
        /// </summary>
        private Color trueBackColor = SystemColors.Control;             /* 背景色，解决字体错开闪烁白边问题 */

        public DisableColorCustRadioButton()
        {
            // These are the same styles as the button: all drawing goes through OnPaint into an
            // off-screen buffer, with no separate background erase.
            DoubleBuffered = true;
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer,
                true);
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            // The brush takes the background colour that the state checks below choose, before
            // the fill.
            using (Brush bbr = new SolidBrush(trueBackColor))
            {
                using (Brush wbr = new SolidBrush(Color.White))
                {
                    Color textColor = ForeColor;  /* 单选按钮字体颜色 */

                    // There are four cases. Enabled and checked gives white text on (139,188,220),
                    // and enabled and unchecked gives ForeColor on BackColor. Disabled and checked
                    // gives the disabled text colour on (139,188,220), and disabled and unchecked
                    // gives it on BackColor.
                    if (Enabled)
                    {
                        if (Checked)   /* 选中状态下字体颜色为白色 */
                        {
                            textColor = Color.White;
                            trueBackColor = Color.FromArgb(139, 188, 220);
                        }
                        else
                        {
                            textColor = ForeColor;
                            trueBackColor = BackColor;
                        }
                    }
                    else
                    {
                        textColor = disableForeColor;
                        if (Checked)
                        {
                            trueBackColor = Color.FromArgb(139, 188, 220);
                        }
                        else
                        {
                            trueBackColor = BackColor;
                        }                        
                    }
                    Rectangle backRect = ClientRectangle;

                    // This uses the same border rule as the button: 2 pixels of white when
                    // focused, 1 otherwise. A 100x30 button gives (2,2,96,26) focused and
                    // (1,1,98,28) unfocused.
                    if (Focused)
                    {
                        backRect = ChangeRectangle(ClientRectangle, -2, -2);
                    }
                    else
                    {
                        backRect = ChangeRectangle(ClientRectangle, -1, -1);
                    }                    //先绘制白底再绘制一个小点的保留白边
                    pevent.Graphics.FillRectangle(wbr, ClientRectangle);
                    ((SolidBrush)bbr).Color = trueBackColor;
                    pevent.Graphics.FillRectangle(bbr, backRect);

                    if (!Enabled)
                    {
                        textColor = disableForeColor;
                    }

                    using (Brush fbr = new SolidBrush(textColor))
                    using (StringFormat format = TextAlignToFormat(TextAlign))
                    {
                        // The text rectangle starts 3 pixels down at full height, so its lower 3
                        // pixels fall outside the client area, the same as in the button.
                        pevent.Graphics.DrawString(Text, Font, fbr, new Rectangle(ClientRectangle.X, ClientRectangle.Y + 3, ClientRectangle.Width, ClientRectangle.Height),
                        format);
                    }
                }
            }
        }

        /* 初始化重写，颜色值为后台属性 */
        protected override void OnCreateControl()
        {
            // This picks up the BackColor set before the handle exists. For an unchecked control,
            // the first paint chooses the same colour again.
            trueBackColor = BackColor;
            base.OnCreateControl();
        }

        /* 选中状态改变时重画 */
        protected override void OnCheckedChanged(EventArgs e)
        {
            /* 强制重画 */
            Invalidate();
            
            // Invalidate only queues a repaint, so the CheckedChanged handlers run before the new
            // colours are drawn.
            base.OnCheckedChanged(e);
        }

        /* 文字对齐转换 */
        private StringFormat TextAlignToFormat(ContentAlignment align)
        {
            StringFormat sfmt = new StringFormat();

            // This uses the same mapping as the button: left and top are Near, center and middle
            // are Center, and right and bottom are Far. TopCenter gives Center across and Near
            // down, and any other value keeps the default Near/Near.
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
            // Each side is inset by the negated change, so (0,0,100,30) with -2 becomes
            // (2,2,96,26). A size below zero comes back as 0.
            return new Rectangle(rct.X - xch, rct.Y - ych, MintoMax(rct.Width+(2*xch),0,10000), MintoMax(rct.Height + (2 * ych), 0, 10000));
        }

        /* 区间取值 */
        private int MintoMax(int value, int min, int max = 10000)
        {
            // All callers pass 0 as min, so negative values give 0 and in-range values pass
            // through.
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
