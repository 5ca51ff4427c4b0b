/*
 * Subtype of Quantity with no members of its own; only the type differs.
 */
namespace TelsaDex.DAL_SQLite
{
    using TelsaDex.Common.PhysicalQuantity;
    
    public class LengthQuantity : Quantity
    {
    }
}
