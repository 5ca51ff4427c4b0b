/*
 * Builds quantities from the application's main container and presets their unit. Each factory
 * method resolves a fresh IQuantity, sets its Id, and then calls one UnitExtension reset on its
 * Unit. The reset replaces the unit's three arrays with new nine-entry arrays. Value is left as
 * the container supplied it.
 */
using TelsaDex.App;
using TelsaDex.DI;

namespace TelsaDex.Common.PhysicalQuantity {
    public static class QuantityFactory {
        public static IQuantity NewQuantityWithUnitPoint(string id) {
            IQuantity quantity = TelsaDexApp.GetMainContainer().Resolve<IQuantity>();
            quantity.Id = id;
            // Resolve must return a quantity whose Unit is already set, because the reset
            // dereferences it.
            quantity.Unit.ResetToPoint();
            return quantity;
        }

        public static IQuantity NewQuantityWithUnitptPermm(string id) {
            IQuantity quantity = TelsaDexApp.GetMainContainer().Resolve<IQuantity>();
            quantity.Id = id;
            quantity.Unit.ResetToptPermm();
            return quantity;
        }

        public static IQuantity NewQuantityWithUnitAngle(string id) {
            IQuantity quantity = TelsaDexApp.GetMainContainer().Resolve<IQuantity>();
            quantity.Id = id;
            quantity.Unit.ResetToAngle();
            return quantity;
        }
    }
    /// <summary>
    /// Each simple reset puts 1 in one slot of both ConversionFactors and Dimensions and leaves all
    /// Offsets at zero: Point uses the last slot, Angle the eighth and Length the first.
    /// </summary>
    public static class UnitExtension {
        public static void ResetToPoint(this IUnit unit) {
            unit.ConversionFactors = new double[] { 0, 0, 0, 0, 0, 0, 0, 0, 1 };
            unit.Dimensions = new double[] { 0, 0, 0, 0, 0, 0, 0, 0, 1 };
            unit.Offsets = new double[] {0, 0, 0, 0, 0, 0, 0, 0, 0 };
        }

        public static void ResetToAngle(this IUnit unit) {
            unit.ConversionFactors = new double[] { 0, 0, 0, 0, 0, 0, 0, 1, 0 };
            unit.Dimensions = new double[] { 0, 0, 0, 0, 0, 0, 0, 1, 0 };
            unit.Offsets = new double[] { 0, 0, 0, 0, 0, 0, 0, 0, 0 };
        }

        public static void ResetToLength(this IUnit unit) {
            unit.ConversionFactors = new double[] { 1, 0, 0, 0, 0, 0, 0, 0, 0 };
            unit.Dimensions = new double[] { 1, 0, 0, 0, 0, 0, 0, 0, 0 };
            unit.Offsets = new double[] { 0, 0, 0, 0, 0, 0, 0, 0, 0 };
        }

        public static void ResetToptPermm(this IUnit unit) {
            unit.ConversionFactors = new double[] { 0.001, 1, 1, 1, 1, 1, 1, 1, 1 };
            // Dimensions of -1 in the first slot and 1 in the last combine the Length and Point
            // slots. Unlike the other resets, unused ConversionFactors slots hold 1 rather than 0.
            unit.Dimensions = new double[] { -1, 0, 0, 0, 0, 0, 0, 0, 1 };
            unit.Offsets = new double[] { 0, 0, 0, 0, 0, 0, 0, 0, 0 };
        }
    }
}
