/*
 * Represents a measured value with its uncertainty and unit, backed by UReal and Unit entities. It
 * formats the value as text and adds or subtracts another quantity after rescaling that quantity
 * into this quantity's unit. It also divides quantities and clones itself.
 */
using TelsaDex.Common.PhysicalQuantity;
using System.Collections.Generic;
using System.Linq;

namespace TelsaDex.DAL_SQLite
{
    public class Quantity : IQuantity
    {
        #region IQuantity members

        string IQuantity.Id
        {
            get => Id;
            // Setting the Id through the interface also stamps it on Value and Unit, so both must
            // be set first.
            set { Id = value; Value.Id = value; this.Unit.Id = value; }
        }

        public IUReal Value
        {
            get => this.UReal;
            set
            {
                if (value != null)
                    this.UReal = value as UReal;
            }
        }

        public IUnit Unit
        {
            get => this.UnitNvg;
            set
            {
                if (value != null)
                    this.UnitNvg = value as Unit;
            }
        }

        public override string ToString()
        {
            // Example: X 1.5, U 0.1 and symbol mm give "1.5±0.1mm"; the numbers are formatted with
            // the current culture.
            return string.Format("{0}±{1}{2}",
                Value.X.ToString(),
                Value.U.ToString(),
                this.Unit.Symbol
                );
        }


        public string ToStringWithoutUnit()
        {
            return string.Format("{0}±{1}",
                Value.X.ToString(),
                Value.U.ToString()
            );
        }

        public string ToStringWithoutUnitAndU()
        {
            return string.Format("{0}", Value.X.ToString());
        }

        public string ToStringWithoutUnitAndU_WithSymbol()
        {
            var sign = string.Empty;
            // Negative values already carry their minus sign, and zero gets no sign.
            if (Value.X > 0) sign = "+";

            return string.Format("{0}{1}", sign, Value.X.ToString());
        }

        public IQuantity Minus(IQuantity rv)
        {
            List<double> dimensions = this.Unit.Dimensions.ToList();
            // Picks the first nonzero dimension; if every dimension is zero, Find returns 0 and
            // index 0 is used.
            int findIndex = dimensions.IndexOf(dimensions.Find(r => r != 0));

            // Example: factors 0.001 here and 0.01 in rv give conv 0.1, so rv's X of 2 is taken as
            // 20 in this unit. The result keeps this quantity's unit and uncertainty.
            var conv = this.Unit.ConversionFactors[findIndex] / rv.Unit.ConversionFactors[findIndex];
            IQuantity result = this.Clone();

            result.Value.X = this.Value.X - rv.Value.X / conv;
            return result;
        }

        public IQuantity Add(IQuantity rv)
        {
            List<double> dimensions = this.Unit.Dimensions.ToList();
            int findIndex = dimensions.IndexOf(dimensions.Find(r => r != 0));

            var conv = this.Unit.ConversionFactors[findIndex] / rv.Unit.ConversionFactors[findIndex];
            IQuantity result = this.Clone();
            result.Value.X = this.Value.X + rv.Value.X / conv;
            return result;
        }

        /// <summary>
        /// 複製します
        /// </summary>
        /// <returns>複製体</returns>
        public IQuantity Clone()
        {
            // Id and the navigation properties are not copied.
            return new Quantity()
            {
                UReal = this.UReal.Clone(),
                UnitNvg = this.UnitNvg.Clone(),
            };
        }

        public IQuantity DivideBy(IQuantity rv)
        {
            Quantity q = new Quantity();
            // Only X is set on the new value; the uncertainty is not computed.
            q.UReal = new UReal();
            q.UReal.X = this.Value.X / rv.Value.X;
            q.UnitNvg = this.Unit.DivideUnit(rv.Unit) as Unit;
            return q;
        }
        #endregion

        public string Id { get; set; }
        public string Phy2DPntId { get; set; }

        public virtual ExpectedValue ExpectedValue { get; set; }
        public virtual Physical2DPoint Physical2DPoint { get; set; }
        public virtual Unit UnitNvg { get; set; }
        public virtual UReal UReal { get; set; }
    }
}
