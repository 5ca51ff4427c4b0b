/*
 * Shows a list of feedback conversations as chat-style bubbles on a panel that paints itself.
 * SetData stores the list and calls LayoutItem, which measures every title, question and reply
 * once. It stores each one's rectangle, colors, font and avatar as an Item record, with positions
 * measured from the top of the content. OnPaint then draws only the items that overlap the visible
 * window, shifted by the scroll bar value. Layout adds a scroll bar to the panel only when the
 * content is taller than the panel, and every change to the bar's value triggers a repaint.
 */
using CyreTro;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TelsaDex.Util.Extension;

namespace TelsaDex.View.WinForm.Controls
{
    class FeedbackPanel : Panel
    {
        #region Field / Constructor
        /// <summary>
        /// Each measured text size grows by this margin on every side (4 px, so 8 in total per
        /// axis), and the margin also sets the gaps between bubbles and the space beside avatars.
        /// </summary>
        readonly Size MSG_MARGIN = new Size(4, 4);
        readonly Size PADDING = new Size(8, 8);

        /// <summary>
        /// Fraction of the usable width at which question and reply text wraps; for example, a
        /// usable width of 400 gives a wrap width of 280.
        /// </summary>
        const double MSG_WIDTH_RADIO = 0.7;

        /// <summary>
        /// The list passed to SetData, which is kept as given; OnPaint draws nothing while it is
        /// null or empty.
        /// </summary>
        List<Feedback> feedbacks;
        /// <summary>
        /// Layout output in content coordinates: each feedback adds a title and a question, plus a
        /// reply when it has reply text.
        /// </summary>
        List<Item> items;

        /// <summary>
        /// This first instance is never added to Controls. SetData disposes it before the first
        /// layout, so the first layout pass uses the panel's full width.
        /// </summary>
        VScrollBar scrollBar = new VScrollBar();

        Color titleBackColor = Color.Transparent;
        Color titleForeColor = Color.LightGray;

        Color questionBackColor = Color.White;
        Color questionForeColor = Color.Black;

        Color replyBackColor = Color.LightBlue;
        Color replyForeColor = Color.Black;

        Font titleFont;
        Font msgFont;

        Image userImg;
        Image companyImg;

        public FeedbackPanel()
        {
            AutoScroll = true;
            // Double buffering keeps the full repaint on every scroll step from flickering.
            DoubleBuffered = true;
        }
        #endregion
        #region Proeprty
        [Description("标题背景色")]
        [DefaultValue(typeof(Color), "Transparent")]
        [Category("Appearance")]
        public Color TitleBackColor
        {
            get { return titleBackColor; }
            set { titleBackColor = value; Invalidate(); }
        }
        [Description("标题前景色")]
        [DefaultValue(typeof(Color), "LightGray")]
        [Category("Appearance")]
        public Color TitleForeColor
        {
            get { return titleForeColor; }
            set { titleForeColor = value; Invalidate(); }
        }
        [Description("标题字体")]
        [Category("Appearance")]
        public Font TitleFont
        {
            // Falls back from the explicit font to the parent's font and then to the default font,
            // so the value is never null.
            get
            {
                if (titleFont != null)
                    return titleFont;
                if (Parent != null)
                    return Parent.Font;
                return Control.DefaultFont;
            }
            set
            {
                titleFont = value;
                Invalidate();
            }
        }
        /// <summary>
        /// Designer serialization hook: the font is saved only when one was set explicitly, not
        /// when it is inherited.
        /// </summary>
        public bool ShouldSerializeTitleFont()
        {
            return titleFont != null;
        }
        public void ResetTitleFont()
        {
            titleFont = null;
        }

        [Description("问题背景色")]
        [DefaultValue(typeof(Color), "White")]
        [Category("Appearance")]
        public Color QuestionBackColor
        {
            get { return questionBackColor; }
            set { questionBackColor = value; Invalidate(); }
        }
        [Description("问题前景色")]
        [DefaultValue(typeof(Color), "Black")]
        [Category("Appearance")]
        public Color QuestionForeColor
        {
            get { return questionForeColor; }
            set { questionForeColor = value; Invalidate(); }
        }
        [Description("回复背景色")]
        [DefaultValue(typeof(Color), "LightBlue")]
        [Category("Appearance")]
        public Color ReplyBackColor
        {
            get { return replyBackColor; }
            set { replyBackColor = value; Invalidate(); }
        }
        [Description("回复前景色")]
        [DefaultValue(typeof(Color), "Black")]
        [Category("Appearance")]
        public Color ReplyForeColor
        {
            get { return replyForeColor; }
            set { replyForeColor = value; Invalidate(); }
        }
        [Description("问题和回复字体")]
        [Category("Appearance")]
        public Font MsgFont
        {
            // Uses the same fallback chain as TitleFont: the explicit font, then the parent's
            // font, then the default font.
            get
            {
                if (msgFont != null)
                    return msgFont;
                if (Parent != null)
                    return Parent.Font;
                return Control.DefaultFont;
            }
            set
            {
                msgFont = value;
                Invalidate();
            }
        }
        public bool ShouldSerializeMsgFont()
        {
            return msgFont != null;
        }
        public void ResetMsgFont()
        {
            msgFont = null;
        }


        [Description("用户头像")]
        [Category("Appearance")]
        public Image UserImage
        {
            get { return userImg; }
            set { userImg = value; Invalidate(); }
        }
        public bool ShouldSerializeUserImage()
        {
            return userImg != null;
        }
        public void ResetUserImage()
        {
            userImg = null;
        }
        [Description("公司头像")]
        [Category("Appearance")]
        public Image CompanyImage
        {
            get { return companyImg; }
            set { companyImg = value; Invalidate(); }
        }
        public bool ShouldSerializeCompanyImage()
        {
            return companyImg != null;
        }
        public void ResetCompanyImage()
        {
            companyImg = null;
        }
        [Browsable(false)]
        public int ViewHeight { get; private set; }
        [Browsable(false)]
        public int ScrollPos
        {
            get
            {
                // Without a bar the scroll offset is 0, so OnPaint draws items at their stored
                // positions.
                if (scrollBar == null)
                    return 0;
                return scrollBar.Value;
            }
        }
        #endregion
        /// <summary>
        /// A null or empty list is ignored and the previous content stays. Otherwise the old scroll
        /// bar is removed, so each new data set is first measured at full width and gets a new bar
        /// only if it overflows.
        /// </summary>
        public void SetData(List<Feedback> feedbacks)
        {
            if (feedbacks == null || feedbacks.Count == 0)
                return;
            DisposeScrollBar();
            this.feedbacks = feedbacks;

            LayoutItem();
            Invalidate();
        }
        void ScrollBar_ValueChanged(object sender, EventArgs e)
        {
            Invalidate();
        }
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            // With no bar the content fits, so the wheel does nothing.
            if (scrollBar == null)
                return;

            int v = 0;
            // A negative Delta (wheel rolled toward the user) moves down by SmallChange, which is
            // 5 px. The result is clamped to 0 through Maximum, and setting Value raises
            // ValueChanged, which repaints.
            if (e.Delta < 0)
                v = ScrollPos + scrollBar.SmallChange;
            else
                v = ScrollPos - scrollBar.SmallChange;
            v = Math.Max(v, 0);
            v = Math.Min(v, scrollBar.Maximum);
            scrollBar.Value = v;
        }
        void LayoutItem()
        {
            // Rebuilt from scratch on each call; heightCnt is the running top edge of the next
            // item.
            items = new List<Item>();
            int heightCnt = 0;
            int maxWidth = this.Size.Width;
            if (scrollBar != null)
            {
                maxWidth -= scrollBar.Width;
            }
            // Bubble text wraps at this width, but bubbles can still be placed wider apart because
            // of the avatars and margins.
            int msgWidth = (int)(maxWidth * MSG_WIDTH_RADIO);
            foreach (var msg in feedbacks)
            {
                // Title
                Graphics g = this.CreateGraphics();
                // Title reads feedback time plus either the reply time or an unreplied marker.
                string strTitle = msg.FeedbackTime.ToString("yyyy-MM-d HH:mm:ss");
                if (msg.ReplyTime.HasValue)
                    strTitle += " 已回复 " + msg.ReplyTime.Value.ToString("yyyy-MM-d HH:mm:ss");
                else
                    strTitle += " 未回复";
                Size titleSize = TextRenderer.MeasureText(g, strTitle, TitleFont);
                Rectangle titleRect = new Rectangle(new Point(0, 0), titleSize);
                // Inflate then Offset puts the rectangle at x 0 and y heightCnt with the text size
                // plus 8 in each axis; for example, text 120×16 becomes a 128×24 box.
                titleRect.Inflate(MSG_MARGIN.Width, MSG_MARGIN.Height);
                titleRect.Offset(MSG_MARGIN.Width, MSG_MARGIN.Height + heightCnt);
                heightCnt += titleRect.Height;
                Item title = new Item()
                {
                    Text = strTitle,
                    Bounds = titleRect,
                    BackColor = TitleBackColor,
                    ForeColor = TitleForeColor,
                    Font = TitleFont,
                    FormatFlags = TextFormatFlags.VerticalCenter | TextFormatFlags.WordEllipsis
                };
                items.Add(title);

                // 问题
                var formatFlags = TextFormatFlags.VerticalCenter
                    | TextFormatFlags.WordBreak;
                // The height is measured under the wrap width with unbounded height, so long
                // questions grow downward rather than being clipped.
                Size msgSize = TextRenderer.MeasureText(g,
                    msg.FeedbackContent, MsgFont,
                    new Size(msgWidth, int.MaxValue), formatFlags
                    );
                // After Inflate and Offset the box sits at the origin, at text size plus 8 in each
                // axis.
                Rectangle msgRect = new Rectangle(new Point(0, 0), msgSize);
                msgRect.Inflate(MSG_MARGIN.Width, MSG_MARGIN.Height);
                msgRect.Offset(MSG_MARGIN.Width, MSG_MARGIN.Height);
                int x = MSG_MARGIN.Width;
                if (UserImage != null)
                {
                    // Questions sit on the left: the avatar is drawn at x 4, and the bubble starts
                    // after the image width plus 12 px. The bubble is also made at least as tall
                    // as the avatar.
                    x += userImg.Width + MSG_MARGIN.Width * 3;
                    if (msgRect.Height < UserImage.Height)
                    {
                        msgRect.Height = UserImage.Height;
                    }
                }
                // The extra MSG_MARGIN.Height in this offset places the bubble 4 px below the
                // title.
                msgRect.Offset(x, MSG_MARGIN.Height + heightCnt);
                heightCnt += msgRect.Height;
                Item question = new Item()
                {
                    Text = msg.FeedbackContent,
                    Bounds = msgRect,
                    BackColor = QuestionBackColor,
                    ForeColor = QuestionForeColor,
                    Font = MsgFont,
                    FormatFlags = formatFlags
                };
                if (UserImage != null)
                {
                    question.Image = UserImage;
                    question.ImageLocation = new Point(MSG_MARGIN.Width, question.Bounds.Top);
                }
                items.Add(question);

                // Vertical gap of 8 px before the reply or the next feedback.
                heightCnt += MSG_MARGIN.Height * 2;

                //回复
                if (!string.IsNullOrEmpty(msg.ReplyContent))
                {
                    Item reply = new Item()
                    {
                        Text = msg.ReplyContent,
                        BackColor = ReplyBackColor,
                        ForeColor = ReplyForeColor,
                        FormatFlags = formatFlags
                    };
                    // Unread replies get a bold copy of the message font, and the measurement
                    // below uses that font so the bold text fits its box.
                    if (msg.Unread == true)
                        reply.Font = new Font(MsgFont, MsgFont.Style | FontStyle.Bold);
                    else
                        reply.Font = MsgFont;
                    Size replySize = TextRenderer.MeasureText(g,
                        msg.ReplyContent, reply.Font,
                        new Size(msgWidth, int.MaxValue), formatFlags
                        );
                    Rectangle replyRect = new Rectangle(new Point(0, 0), replySize);
                    replyRect.Inflate(MSG_MARGIN.Width, MSG_MARGIN.Height);
                    replyRect.Offset(MSG_MARGIN.Width, MSG_MARGIN.Height);
                    // Replies are right-aligned. For example, with maxWidth 400 and a 108 px wide
                    // box, x is 284 and the right edge is 392. A company avatar shifts the bubble
                    // left by the image width plus 4, and the avatar itself sits 4 px from the
                    // right edge.
                    x = maxWidth - replyRect.Width - MSG_MARGIN.Width * 2;
                    if (CompanyImage != null)
                    {
                        x -= CompanyImage.Width + MSG_MARGIN.Width;
                        if (replyRect.Height < CompanyImage.Height)
                        {
                            replyRect.Height = CompanyImage.Height;
                        }
                    }
                    replyRect.Offset(x, MSG_MARGIN.Height + heightCnt);
                    heightCnt += replyRect.Height;
                    reply.Bounds = replyRect;
                    if (CompanyImage != null)
                    {
                        reply.Image = CompanyImage;
                        reply.ImageLocation = new Point(
                            maxWidth - CompanyImage.Width - MSG_MARGIN.Width,
                            reply.Bounds.Top);
                    }
                    items.Add(reply);

                    heightCnt += MSG_MARGIN.Height * 2;
                }
                // One Graphics object is used for measuring per feedback and is disposed here.
                g.Dispose();
                // On the first pass (no bar yet), measuring stops once the content overflows,
                // because the layout will be redone at the narrower width anyway.
                if (scrollBar == null && heightCnt > Size.Height)
                    break;
            }

            // If the first pass found the content taller than the panel, it adds a scroll bar and
            // lays out again with the narrower width. On the second pass scrollBar is set, so the
            // loop never breaks early and the re-layout happens at most once.
            if (scrollBar == null && heightCnt > Size.Height)
            {
                DisposeScrollBar();
                scrollBar = new VScrollBar();
                // Docking to the right takes its width out of the panel, which the recursive call
                // subtracts from maxWidth.
                scrollBar.Dock = DockStyle.Right;
                Controls.Add(scrollBar);
                scrollBar.SmallChange = 5;
                LayoutItem();
            }

            if (scrollBar != null)
            {
                // SetData only lays out a non-empty list, and every feedback adds at least a
                // title, so Last has an element here.
                ViewHeight = items.Last().Bounds.Bottom;
                scrollBar.ValueChanged += ScrollBar_ValueChanged;
                scrollBar.Enabled = true;
                // Scroll range is the content height beyond the panel plus 15 px; for example,
                // ViewHeight 900 on a 300 px panel gives 615.
                scrollBar.Maximum = ViewHeight - this.Size.Height + 15;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (feedbacks == null || feedbacks.Count == 0)
                return;
            // Content is drawn shifted up by the scroll value, and the client rectangle is shifted
            // down by the same amount. This gives the visible window in content coordinates; for
            // example, ScrollPos 100 on a 300 px panel shows content from 100 to 400.
            var scrollPos = new Point(0, -ScrollPos);
            Rectangle clientRect = this.ClientRectangle;
            clientRect.Offset(-scrollPos.X, -scrollPos.Y);
            for (int i = 0; i < items.Count; i++)
            {
                var item = items[i];
                // Only items that overlap the visible window are drawn; an item at content y 150
                // is drawn at y 50.
                if (item.Bounds.IntersectsWith(clientRect))
                {
                    var bounds = item.Bounds;
                    bounds.Offset(scrollPos);
                    using (var brush = new SolidBrush(item.BackColor))
                    {
                        e.Graphics.FillRoundedRectangle(
                            brush, bounds, 5
                            );
                        // The text gets the item's back color as well, so its background blends
                        // into the rounded fill.
                        TextRenderer.DrawText(
                            e.Graphics, item.Text, item.Font,
                            bounds, item.ForeColor, item.BackColor, item.FormatFlags
                            );
                    }
                    if (item.Image != null)
                    {
                        Point p = item.ImageLocation;
                        p.Offset(scrollPos);
                        e.Graphics.DrawImage(item.Image, p);
                    }
                }
            }
        }
        /// <summary>
        /// The handler is detached before disposal so a disposed bar no longer triggers repaints;
        /// the null field then tells layout to measure at full width.
        /// </summary>
        void DisposeScrollBar()
        {
            if (scrollBar == null)
                return;
            scrollBar.ValueChanged -= ScrollBar_ValueChanged;
            scrollBar.Dispose();
            scrollBar = null;
        }
        /// <summary>
        /// One drawable block (a title, a question or a reply) with an optional avatar placed at
        /// ImageLocation; all of its positions are in content coordinates.
        /// </summary>
        class Item
        {
            public Rectangle Bounds { get; set; }
            public string Text { get; set; }
            public Color BackColor { get; set; } = Color.Transparent;
            public Color ForeColor { get; set; } = Color.Black;
            public Font Font { get; set; } = Control.DefaultFont;
            public TextFormatFlags FormatFlags { get; set; }
            public Image Image { get; set; }
            public Point ImageLocation { get; set; }
        }

    }
}
