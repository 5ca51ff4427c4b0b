/*
 * Defines a purchase view holding TradeTypeInfo options and a read-only AliPay flag.
 */
using System.Collections.Generic;

namespace TelsaDex.ViewInterface
{
    public interface IPurchaseView : IView
    {
        List<TradeTypeInfo> TradeTypeInfos { get; set; }

        bool AliPay { get; }
    }
}
