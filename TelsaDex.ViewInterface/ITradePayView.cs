using CyreTro;

namespace TelsaDex.ViewInterface
{
    /// <summary>
    /// Payment screen: the QR code text is shown for the chosen platform along with order number
    /// and amount.
    /// </summary>
    public interface ITradePayView : IView
    {
        string Number { get; set; }

        string Title { get; set; }

        string Description { get; set; }

        decimal Amount { get; set; }

        string QRCode { get; set; }

        PayPlatform Platform { get; set; }

        /// <summary>
        /// Closes the payment dialog with OK once the payment shows; may be called from any thread.
        /// </summary>
        void CloseIfNeeded(bool paid);
    }
}
