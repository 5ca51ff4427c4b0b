/*
 * Purchase dialog that lists the trade types as radio buttons in a scrolling panel and offers two
 * payment platforms. Setting TradeTypeInfos rebuilds the buttons from the given objects, and each
 * button writes its checked state back into its own info's Selected, so the presenter reads the
 * choice from the same list it passed in. The OK button stays disabled until an info is selected,
 * and AliPay tells which platform is picked.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TelsaDex.ViewInterface;

namespace TelsaDex.View.WinForm
{
    /// <summary>
    /// The trade types the server lists, one of them chosen (its Selected is kept in step), and the
    /// payment platform. OK needs a chosen trade type.
    /// </summary>
    public class PurchaseForm : ViewForm, IPurchaseView
    {
        /// <summary>
        /// The trade-type buttons have their own panel, apart from the platform panel, so checking
        /// a trade type does not uncheck the platform and the reverse.
        /// </summary>
        private readonly Panel tradeTypes = new Panel { Location = new Point(20, 40), Size = new Size(440, 150), AutoScroll = true };
        private readonly DisableColorCustRadioButton aliPay = new DisableColorCustRadioButton { Text = "支付宝", Location = new Point(0, 0), Size = new Size(100, 28), Checked = true };
        private readonly DisableColorCustRadioButton wxPay = new DisableColorCustRadioButton { Text = "微信支付", Location = new Point(110, 0), Size = new Size(100, 28) };
        private readonly Button ok;
        private List<TradeTypeInfo> infos = new List<TradeTypeInfo>();

        public PurchaseForm()
        {
            Text = "购买";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(480, 290);
            AddLabel("请选择购买的类型", 20, 12);
            AddLabel("支付方式", 20, 202);
            var platforms = new Panel { Location = new Point(100, 200), Size = new Size(220, 30) };
            platforms.Controls.Add(aliPay);
            platforms.Controls.Add(wxPay);
            Controls.Add(tradeTypes);
            Controls.Add(platforms);
            ok = AddDialogButtons("去支付");
            ok.Enabled = false;
        }

        public List<TradeTypeInfo> TradeTypeInfos
        {
            get { return infos; }
            set
            {
                // Null becomes an empty list, which leaves no buttons and OK disabled.
                infos = value ?? new List<TradeTypeInfo>();
                tradeTypes.Controls.Clear();
                int y = 0;
                foreach (TradeTypeInfo info in infos)
                {
                    var choice = new DisableColorCustRadioButton
                    {
                        Text = string.Format("{0}    ¥{1:0.00}    {2}", info.Title, info.Amount, info.Description),
                        Location = new Point(0, y),
                        Size = new Size(420, 28)
                    };
                    // Buttons are stacked 34 pixels apart, so the third starts at y = 68; the
                    // panel scrolls once they pass its 150-pixel height.
                    y += 34;
                    tradeTypes.Controls.Add(choice);
                    choice.CheckedChanged += (s, e) =>
                    {
                        // Checking a button unchecks the other buttons in the panel, and their
                        // handlers clear their infos' Selected, so the list follows whichever
                        // button is checked.
                        info.Selected = choice.Checked;
                        ok.Enabled = infos.Any(r => r.Selected);
                    };
                    // The handler is already attached here, so setting the first state also runs
                    // it and updates OK.
                    choice.Checked = info.Selected;
                }
                ok.Enabled = infos.Count(r => r.Selected) == 1;
            }
        }

        public bool AliPay
        {
            get { return aliPay.Checked; }
        }
    }
}
