/*
 * Describes a unit as three parallel arrays (conversion factors, dimensions, offsets) plus a name
 * and a symbol, with a compatibility check and unit division.
 */
namespace TelsaDex.Common.PhysicalQuantity {
    public interface IUnit
    {
        string Id { get; set; }
        double[] ConversionFactors { get; set; }
        double[] Dimensions { get; set; }
        double[] Offsets { get; set; }

        bool IsUnitless { get; }
        string Name { get; }
        string Symbol { get; }

        bool IsCompatibleWith(IUnit u);

        IUnit DivideUnit(IUnit u);

    }
}
