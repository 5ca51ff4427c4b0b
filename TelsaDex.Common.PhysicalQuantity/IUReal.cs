/*
 * A real X paired with a U value, tagged by Id.
 */
namespace TelsaDex.Common.PhysicalQuantity {
    public interface IUReal
    {
        string Id { get; set; }
        double X { get; set; }
        double U { get; set; }

    }
}
