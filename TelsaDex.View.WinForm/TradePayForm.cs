using System;
using System.Drawing;
using System.Windows.Forms;
using CyreTro;
using QRCoder;
using TelsaDex.ViewInterface;

namespace TelsaDex.View.WinForm
{
    /// <summary>
    /// The trade to pay and its QR code, drawn from the code's text, for the chosen platform. OK
    /// tells that the payment was made; the poller closes the dialog with OK once it sees it.
    /// </summary>
    public class TradePayForm : ViewForm, ITradePayView
    {
        private readonly Label number = new Label { Location = new Point(90, 20), Size = new Size(190, 20) };
        private readonly Label title = new Label { Location = new Point(90, 48), Size = new Size(190, 20) };
        private readonly Label amount = new Label { Location = new Point(90, 76), Size = new Size(190, 20) };
        private readonly Label description = new Label { Location = new Point(20, 110), Size = new Size(260, 60) };
        private readonly Label platform = new Label { Location = new Point(300, 236), Size = new Size(200, 20), TextAlign = ContentAlignment.MiddleCenter };
        private readonly PictureBox qrCode = new PictureBox { Location = new Point(300, 20), Size = new Size(200, 200), SizeMode = PictureBoxSizeMode.Zoom };
        private decimal amountValue;
        private string qrText;
        private PayPlatform platformValue;

        public TradePayForm()
        {
            Text = "扫码支付";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(520, 310);
            AddLabel("订单号", 20, 17);
            AddLabel("购买类型", 20, 45);
            AddLabel("金额", 20, 73);
            Controls.Add(number);
            Controls.Add(title);
            Controls.Add(amount);
            Controls.Add(description);
            Controls.Add(qrCode);
            Controls.Add(platform);
            AddDialogButtons("支付完成");
        }

        public string Number { get { return number.Text; } set { number.Text = value; } }

        public string Title { get { return title.Text; } set { title.Text = value; } }

        public string Description { get { return description.Text; } set { description.Text = value; } }

        public decimal Amount
        {
            get { return amountValue; }
            set { amountValue = value; amount.Text = string.Format("¥{0:0.00}", value); }
        }

        public string QRCode
        {
            get { return qrText; }
            set
            {
                qrText = value;
                qrCode.Image?.Dispose();
                qrCode.Image = null;
                if (!string.IsNullOrEmpty(value))
                {
                    using (var generator = new QRCodeGenerator())
                    using (QRCodeData data = generator.CreateQrCode(value, QRCodeGenerator.ECCLevel.M))
                    using (var code = new QRCode(data))
                    {
                        qrCode.Image = code.GetGraphic(4);
                    }
                }
            }
        }

        public PayPlatform Platform
        {
            get { return platformValue; }
            set
            {
                platformValue = value;
                platform.Text = value == PayPlatform.AliPay ? "请用支付宝扫码支付" : "请用微信扫码支付";
            }
        }

        /// <summary>
        /// Called from the poller's thread: the close is handed to the dialog's thread. A dialog
        /// already closed (the user left it, which also ends the polling) is left alone.
        /// </summary>
        public void CloseIfNeeded(bool paid)
        {
            if (!paid)
            {
                return;
            }
            try
            {
                BeginInvoke((Action)(() =>
                {
                    if (Visible)
                    {
                        DialogResult = DialogResult.OK;
                    }
                }));
            }
            catch (InvalidOperationException)
            {
                // The handle is gone: the dialog was closed meanwhile.
            }
        }
    }
}
