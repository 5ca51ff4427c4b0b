/*
 * Holds one purchasable option with id, title, amount, description and a Selected flag;
 * IPurchaseView.TradeTypeInfos carries a list of these.
 */
namespace TelsaDex.ViewInterface
{
    public class TradeTypeInfo
    {
        public string Id { get; set; }

        public bool Selected { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// Decimal keeps the money amount exact.
        /// </summary>
        public decimal Amount { get; set; }

        public string Description { get; set; }
    }
}
