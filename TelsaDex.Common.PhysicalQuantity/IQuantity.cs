/*
 * Describes a value with a unit and an Id, with text forms that can leave out the unit and U,
 * arithmetic against another quantity, and cloning.
 */
namespace TelsaDex.Common.PhysicalQuantity {
    public interface IQuantity
    {
        string Id { get; set; }
        IUReal Value { get; set; }
        IUnit Unit { get; set; }

        string ToStringWithoutUnit();
        string ToStringWithoutUnitAndU();
        string ToStringWithoutUnitAndU_WithSymbol();

        IQuantity Minus(IQuantity rv);
        IQuantity Add(IQuantity rv);
        IQuantity DivideBy(IQuantity rv);

        IQuantity Clone();
    }
}
