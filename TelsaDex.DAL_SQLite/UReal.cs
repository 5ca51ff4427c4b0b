/*
 * Entity row holding two doubles and a link to its Quantity; Clone copies just the two doubles.
 */
namespace TelsaDex.DAL_SQLite
{
    using TelsaDex.Common.PhysicalQuantity;
    
    public class UReal : IUReal
    {
        public string Id { get; set; }
        public double U { get; set; }
        public double X { get; set; }
    
        public virtual Quantity Quantity { get; set; }

        /// <summary>
        /// The copy has no Id or Quantity, so it is a new, unlinked row.
        /// </summary>
        public UReal Clone()
        {
            return new UReal
            {
                X = X,
                U = U
            };
        }
    }
}
