/*
 * Row of nine numeric slots owned one-to-one by a Unit, which reads and writes them as its
 * Dimensions array; Unit.Symbol treats each slot as an integer exponent.
 */
namespace TelsaDex.DAL_SQLite
{
    public class Dimension
    {
        public string Id { get; set; }
        public double Value1 { get; set; }
        public double Value2 { get; set; }
        public double Value3 { get; set; }
        public double Value4 { get; set; }
        public double Value5 { get; set; }
        public double Value6 { get; set; }
        public double Value7 { get; set; }
        public double Value8 { get; set; }
        public double Value9 { get; set; }
    
        public virtual Unit Unit { get; set; }
    }
}
