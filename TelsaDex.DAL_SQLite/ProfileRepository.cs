/*
 * Deletes a profile together with the rows hanging off its assist points, staging every deletion
 * in the shared context without saving.
 */
using System.Linq;
using TelsaDex.Model;

namespace TelsaDex.DAL_SQLite
{
    public class ProfileRepository: GenericRepository<IProfile, Profile>
    {
        public ProfileRepository(TelsaDexDBEntities context) : base(context)
        {
        }

        /// <summary>
        /// Precondition: entity is a Profile whose assist points, each point's Physical2DPoint and
        /// that point's first two quantities with their units can all be reached; a missing
        /// quantity gives null from ElementAtOrDefault and a NullReferenceException. Unlike the
        /// base Remove, nothing is attached first.
        /// </summary>
        public override void Remove(IProfile entity)
        {
            var profile = entity as Profile;
            foreach (var point in profile.AssistPoints)
            {
                var p2d = point.Physical2DPoint;
                var cfs = new System.Collections.Generic.List<ConversionFactor>();
                // Only quantities at index 0 and 1 are handled; further quantities of the point
                // are not touched.
                cfs.Add(point.Physical2DPoint.Quantities.ElementAtOrDefault(0).UnitNvg.ConversionFactor);
                cfs.Add(point.Physical2DPoint.Quantities.ElementAtOrDefault(1).UnitNvg.ConversionFactor);

                var dimensions = new System.Collections.Generic.List<Dimension>();
                dimensions.Add(point.Physical2DPoint.Quantities.ElementAtOrDefault(0).UnitNvg.Dimension);
                dimensions.Add(point.Physical2DPoint.Quantities.ElementAtOrDefault(1).UnitNvg.Dimension);

                var offsets = new System.Collections.Generic.List<Offset>();
                offsets.Add(point.Physical2DPoint.Quantities.ElementAtOrDefault(0).UnitNvg.Offset);
                offsets.Add(point.Physical2DPoint.Quantities.ElementAtOrDefault(1).UnitNvg.Offset);

                var units = new System.Collections.Generic.List<Unit>();
                units.Add(point.Physical2DPoint.Quantities.ElementAtOrDefault(0).UnitNvg);
                units.Add(point.Physical2DPoint.Quantities.ElementAtOrDefault(1).UnitNvg);

                var ureals = new System.Collections.Generic.List<UReal>();
                ureals.Add(point.Physical2DPoint.Quantities.ElementAtOrDefault(0).UReal);
                ureals.Add(point.Physical2DPoint.Quantities.ElementAtOrDefault(1).UReal);

                var quantities = new System.Collections.Generic.List<Quantity>();
                quantities.Add(point.Physical2DPoint.Quantities.ElementAtOrDefault(0));
                quantities.Add(point.Physical2DPoint.Quantities.ElementAtOrDefault(1));

                // For each point, the ConversionFactor, Dimension and Offset rows of both quantity
                // units are deleted along with the Physical2DPoint itself.
                dbContext.ConversionFactors.RemoveRange(cfs);
                dbContext.Dimensions.RemoveRange(dimensions);
                dbContext.Offsets.RemoveRange(offsets);
                dbContext.Physical2DPoint.Remove(p2d);
            }
            // After the loop, all assist points and then the profile are marked Deleted.
            dbContext.AssistPoints.RemoveRange(profile.AssistPoints);
            dbContext.Profiles.Remove(profile);
        }
    }
}
