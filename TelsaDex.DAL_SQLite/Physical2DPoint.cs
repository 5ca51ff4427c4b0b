/*
 * Stores a two-coordinate physical point as a set of quantities, where X is the quantity with the
 * smallest Id and Y the one with the largest. Each setter adds its value to Quantities and records
 * the first value assigned to that coordinate. Once both are recorded, their Ids are swapped if
 * needed so that X sorts first.
 */
using TelsaDex.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace TelsaDex.DAL_SQLite
{
    public class Physical2DPoint : IPhysical2DPoint
    {
        #region IPhysical2DPoint members

        TelsaDex.Common.PhysicalQuantity.IQuantity IPhysical2DPoint.X
        {
            // With a single stored quantity, X and Y both return it; with none, First throws.
            get { return Quantities.OrderBy(r => r.Id).First(); }
            set { if (value != null) { if (oriX == null) oriX = value; Quantities.Add(value as Quantity); OrderQuantityIds(); } }
        }

        TelsaDex.Common.PhysicalQuantity.IQuantity IPhysical2DPoint.Y
        {
            get { return Quantities.OrderBy(r => r.Id).Last(); }
            set { if (value != null) { if (oriY == null) oriY = value; Quantities.Add(value as Quantity); OrderQuantityIds(); } }
        }


        System.Drawing.PointF IPhysical2DPoint.Value
        {
            get
            {
                IPhysical2DPoint point = this;
                // Only the measured values are used; units and uncertainties are dropped.
                return new System.Drawing.PointF((float)point.X.Value.X, (float)point.Y.Value.X);
            }
        }

        private void OrderQuantityIds()
        {
            // Nothing is swapped until both coordinates have been assigned here.
            if (oriX == null || oriY == null) return;

            // Example: X set with Id "b" and Y set with Id "a" are swapped to "a" and "b", so the
            // getters return them as X and Y.
            if (string.Compare(oriX.Id, oriY.Id) > 0)
            {
                var idTemp = oriX.Id;
                oriX.Id = oriY.Id;
                oriY.Id = idTemp;
            }
        }

        private TelsaDex.Common.PhysicalQuantity.IQuantity oriX;
        private TelsaDex.Common.PhysicalQuantity.IQuantity oriY;
        #endregion

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public Physical2DPoint()
        {
            Quantities = new HashSet<Quantity>();
        }

        public string Id { get; set; }

        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public virtual ICollection<Quantity> Quantities { get; set; }
        public virtual AssistPoint AssistPoint { get; set; }
        public virtual CephPoint CephPoint { get; set; }
    }
}
