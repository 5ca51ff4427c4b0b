/*
 * Wraps a unit row and its three nine-slot child rows, exposing each as a nine-element array and
 * deriving a name, a symbol and compatibility from them. Slot i of every array lines up with
 * Symbols[i], and the Dimension slots act as integer exponents in Symbol. The array properties and
 * most methods dereference the child rows, so all three must be attached before use; Clone and
 * DivideUnit create them, and the IUnit.Id setter gives them the unit's Id and back-links.
 */
using TelsaDex.Common.PhysicalQuantity;
using System.Linq;
using System;
using System.Collections.Generic;

namespace TelsaDex.DAL_SQLite
{
    public class Unit : IUnit
    {
        /// <summary>
        /// Base symbol per slot, e.g. index 0 is m, 7 is °, 8 is pt; Symbol indexes this directly,
        /// so the order must match the child rows' slots.
        /// </summary>
        private static string[] Symbols = new string[] { "m", "g", "s", "A", "K", "mol", "cd", "°", "pt" };
        /// <summary>
        /// Maps a conversion factor to its prefix, e.g. 0.001 to m and 1000 to k. Keys are exact
        /// doubles, so a factor like 0.0001 has no entry and Symbol throws KeyNotFoundException.
        /// </summary>
        private static Dictionary<double, string>
            conversionSymbols = new Dictionary<double, string>()
            {
                { 0.000001, "μ" },
                { 0.001, "m" },
                { 0.01, "c" },
                { 0.1, "d" },
            { 1,"" },
            { 1000,"k" },
            {1000000,"M"}
            };

        public string Id { get; set; }

        public virtual ConversionFactor ConversionFactor { get; set; }
        public virtual Dimension Dimension { get; set; }
        public virtual Offset Offset { get; set; }
        public virtual Quantity Quantity { get; set; }

        /// <summary>
        /// Each read builds a fresh array, so writing into the returned array changes nothing;
        /// assign a whole array through the setter.
        /// </summary>
        public double[] ConversionFactors
        {
            get
            {
                return new double[]
                {
                ConversionFactor.Value1,
                ConversionFactor.Value2,
                ConversionFactor.Value3,
                ConversionFactor.Value4,
                ConversionFactor.Value5,
                ConversionFactor.Value6,
                ConversionFactor.Value7,
                ConversionFactor.Value8,
                ConversionFactor.Value9
                };
            }
            set
            {
                // Null is ignored; an array shorter than nine throws IndexOutOfRangeException
                // after earlier slots are written, and elements past index 8 are ignored.
                if (value != null)
                {
                    ConversionFactor.Value1 = value[0];
                    ConversionFactor.Value2 = value[1];
                    ConversionFactor.Value3 = value[2];
                    ConversionFactor.Value4 = value[3];
                    ConversionFactor.Value5 = value[4];
                    ConversionFactor.Value6 = value[5];
                    ConversionFactor.Value7 = value[6];
                    ConversionFactor.Value8 = value[7];
                    ConversionFactor.Value9 = value[8];
                }
            }
        }

        /// <summary>
        /// Exponents per slot, read and set with the same rules as ConversionFactors.
        /// </summary>
        public double[] Dimensions
        {
            get
            {
                return new double[]
                {
                    Dimension.Value1,
                    Dimension.Value2,
                    Dimension.Value3,
                    Dimension.Value4,
                    Dimension.Value5,
                    Dimension.Value6,
                    Dimension.Value7,
                    Dimension.Value8,
                    Dimension.Value9
                };
            }
            set
            {
                if (value != null)
                {
                    Dimension.Value1 = value[0];
                    Dimension.Value2 = value[1];
                    Dimension.Value3 = value[2];
                    Dimension.Value4 = value[3];
                    Dimension.Value5 = value[4];
                    Dimension.Value6 = value[5];
                    Dimension.Value7 = value[6];
                    Dimension.Value8 = value[7];
                    Dimension.Value9 = value[8];
                }
            }
        }

        public bool IsUnitless
        {
            get
            {
                // True only when all nine exponents are exactly zero.
                return Dimensions.All(r => r == 0);
            }
        }

        /// <summary>
        /// A negative slot 1 with a positive slot 8 is a per-length name; otherwise the first
        /// nonzero of slot 1, slot 8, slot 9, checked in that order, picks the name; empty when
        /// none applies.
        /// </summary>
        public string Name
        {
            get
            {
                if (Dimension.Value1 < 0 && Dimension.Value8 > 0) return "单位长度点数";
                if (Dimension.Value1 != 0) return "长度";
                if (Dimension.Value8 != 0) return "角度";
                if (Dimension.Value9 != 0) return "点";
                return string.Empty;
            }
        }

        /// <summary>
        /// Same copy and set rules as ConversionFactors.
        /// </summary>
        public double[] Offsets
        {
            get
            {
                return new double[]
                {
                Offset.Value1,
                Offset.Value2,
                Offset.Value3,
                Offset.Value4,
                Offset.Value5,
                Offset.Value6,
                Offset.Value7,
                Offset.Value8,
                Offset.Value9
                };
            }
            set
            {
                if (value != null)
                {
                    Offset.Value1 = value[0];
                    Offset.Value2 = value[1];
                    Offset.Value3 = value[2];
                    Offset.Value4 = value[3];
                    Offset.Value5 = value[4];
                    Offset.Value6 = value[5];
                    Offset.Value7 = value[6];
                    Offset.Value8 = value[7];
                    Offset.Value9 = value[8];
                }
            }
        }

        /// <summary>
        /// Prefix, then positive-exponent symbols, then a slash and negative ones, joined by •.
        /// Example: slot 0 = 2 with factor 0.01 gives c plus m², so cm²; slot 0 = 1, slot 2 = -1
        /// and factor 1 give m/s.
        /// </summary>
        public string Symbol
        {
            get
            {
                string positive = string.Empty;
                string negative = string.Empty;
                // Stays -1 when every factor is zero; -1 is not a key of conversionSymbols, so the
                // lookup below then throws.
                double prefix = -1;
                for (int i = 0; i < Dimensions.Length; i++)
                {
                    // The last nonzero factor wins even in a slot with zero exponent, and its
                    // prefix goes before the whole symbol.
                    if (ConversionFactors[i] != 0)
                    {
                        prefix = ConversionFactors[i];
                    }
                    // Casting truncates, so an exponent of 0.5 counts as 0 and the slot is
                    // dropped.
                    int power = (int)Dimensions[i];
                    if (power != 0)
                    {
                        string symbol = Symbols[i];
                        // Only magnitudes 2 and 3 get a superscript; the sign only decides which
                        // side the symbol lands on.
                        if (Math.Abs(power) == 2)
                        {
                            symbol += "²";
                        }
                        else if (Math.Abs(power) == 3)
                        {
                            symbol += "³";
                        }
                        symbol += "•";
                        if (power > 0)
                        {
                            positive += symbol;
                        }
                        else
                        {
                            negative += symbol;
                        }

                    }
                }
                // Only the trailing separator goes; inner ones stay, e.g. m•s.
                if (!string.IsNullOrEmpty(positive) && positive.Last() == '•')
                {
                    positive = positive.Remove(positive.Length - 1);
                }
                if (!string.IsNullOrEmpty(negative) && negative.Last() == '•') negative = negative.Remove(negative.Length - 1);

                string result = conversionSymbols[prefix] + positive;
                if (!string.IsNullOrEmpty(negative))
                {
                    result += '/' + negative;
                }
                return result;
            }
        }

        /// <summary>
        /// Setting Id through IUnit also stamps it on the three child rows and points them back
        /// here, so all four share one key; the public Id setter does neither.
        /// </summary>
        string IUnit.Id
        {
            get
            {
                return Id;
            }
            set
            {
                Id = value;
                Dimension.Id = value;
                Dimension.Unit = this;
                ConversionFactor.Id = value;
                ConversionFactor.Unit = this;
                Offset.Id = value;
                Offset.Unit = this;

            }
        }

        /// <summary>
        /// Copies all 27 slot values into new child rows, so edits to the clone never touch this
        /// unit; Id, Quantity, child Ids and back-links are not copied.
        /// </summary>
        public Unit Clone()
        {
            Unit res = new Unit();
            res.ConversionFactor = new ConversionFactor();
            res.Dimension = new Dimension();
            res.Offset = new Offset();

            res.ConversionFactor.Value1 = this.ConversionFactor.Value1;
            res.ConversionFactor.Value2 = this.ConversionFactor.Value2;
            res.ConversionFactor.Value3 = this.ConversionFactor.Value3;
            res.ConversionFactor.Value4 = this.ConversionFactor.Value4;
            res.ConversionFactor.Value5 = this.ConversionFactor.Value5;
            res.ConversionFactor.Value6 = this.ConversionFactor.Value6;
            res.ConversionFactor.Value7 = this.ConversionFactor.Value7;
            res.ConversionFactor.Value8 = this.ConversionFactor.Value8;
            res.ConversionFactor.Value9 = this.ConversionFactor.Value9;

            res.Offset.Value1 = this.Offset.Value1;
            res.Offset.Value2 = this.Offset.Value2;
            res.Offset.Value3 = this.Offset.Value3;
            res.Offset.Value4 = this.Offset.Value4;
            res.Offset.Value5 = this.Offset.Value5;
            res.Offset.Value6 = this.Offset.Value6;
            res.Offset.Value7 = this.Offset.Value7;
            res.Offset.Value8 = this.Offset.Value8;
            res.Offset.Value9 = this.Offset.Value9;

            res.Dimension.Value1 = this.Dimension.Value1;
            res.Dimension.Value2 = this.Dimension.Value2;
            res.Dimension.Value3 = this.Dimension.Value3;
            res.Dimension.Value4 = this.Dimension.Value4;
            res.Dimension.Value5 = this.Dimension.Value5;
            res.Dimension.Value6 = this.Dimension.Value6;
            res.Dimension.Value7 = this.Dimension.Value7;
            res.Dimension.Value8 = this.Dimension.Value8;
            res.Dimension.Value9 = this.Dimension.Value9;

            return res;
        }

        /// <summary>
        /// True when both have exponent exactly 1 in slot 7, or both a nonzero exponent in slot 0.
        /// Example: m and mm² match; ° and °² do not.
        /// </summary>
        public bool IsCompatibleWith(IUnit u)
        {
            return (Dimensions[7] == 1 && u.Dimensions[7] == 1) || (Dimensions[0] != 0 && u.Dimensions[0] != 0);
        }

        /// <summary>
        /// The result has exponent 1 in slot 0 and the first conversion factor from u's slot 0,
        /// everything else zero; this unit's values are not read.
        /// </summary>
        public IUnit DivideUnit(IUnit u)
        {
            Unit unit = new Unit();
            unit.ConversionFactor = new ConversionFactor();
            unit.Dimension = new Dimension();
            unit.Offset = new Offset();
            unit.ConversionFactor.Value1 = u.ConversionFactors[0];
            unit.Dimension.Value1 = 1; 
            return unit;
        }
    }
}
