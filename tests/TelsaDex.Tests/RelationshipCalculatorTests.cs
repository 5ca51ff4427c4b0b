/*
 * Builds a project outside the UI from the main Unity container, using a hand-made prototype with
 * four relationships and five landmarks. It then checks what
 * IRelationshipCalculator.CalcAllRelationship returns for each relationship id. Results are keyed
 * by relationship id: an angle comes from the landmarks alone, a missing landmark gives null, and
 * a length is null until a ruler mapper gives a scale in millimetres.
 */
using System;
using System.Drawing;
using Microsoft.Practices.Unity;
using TelsaDex.App;
using TelsaDex.BLL.RelationshipAlgorithm;
using TelsaDex.Common.PhysicalQuantity;
using TelsaDex.DAL_SQLite;
using TelsaDex.Model;
using TelsaDex.Util.Widget;
using Xunit;

namespace TelsaDex.Tests
{
    public class RelationshipCalculatorTests
    {
        /// <summary>
        /// One container is shared by both tests; each point and project is resolved fresh from it.
        /// </summary>
        private static readonly IUnityContainer container = TelsaDexApp.GetMainContainer();

        /// <summary>
        /// Places a landmark the way Context.AddCephPoint does.
        /// </summary>
        private static void Place(ICephProject project, string pointMetaId, int x, int y)
        {
            ICephPoint point = container.Resolve<ICephPoint>();
            // Each point gets a new 32-digit id, and its PointMeta carries only the landmark id.
            point.Id = Guid.NewGuid().To32DigitsString();
            point.PointMeta = new PointMeta { Id = pointMetaId };
            point.Location = DatabaseTests.Location(point.Id, x, y);
            project.Points.Add(point);
        }

        private static ICephProject NewProject()
        {
            ICephProject project = container.Resolve<ICephProject>();
            project.Prototype = new CephPrototype();
            project.Prototype.Relationships.Add(new RelationshipMeta { Id = CephMetaConstant.R_SNA, Operation = CephArithmetic.Angle });
            project.Prototype.Relationships.Add(new RelationshipMeta { Id = CephMetaConstant.R_ANB, Operation = CephArithmetic.Angle });
            project.Prototype.Relationships.Add(new RelationshipMeta { Id = CephMetaConstant.R_1_NALength, Operation = CephArithmetic.Distance });
            project.Prototype.Relationships.Add(new RelationshipMeta { Id = CephMetaConstant.R_Po_NB, Operation = CephArithmetic.Distance });
            // The points are N (100, 100), S (0, 100), A (100, 200), B (200, 200) and UI (150,
            // 150). From N, S lies straight left and A straight below, so SNA is 90 degrees.
            Place(project, CephMetaConstant.P_N, 100, 100);
            Place(project, CephMetaConstant.P_S, 0, 100);
            Place(project, CephMetaConstant.P_A, 100, 200);
            Place(project, CephMetaConstant.P_B, 200, 200);
            Place(project, CephMetaConstant.P_UI, 150, 150);
            return project;
        }

        [Fact]
        public void AnglesComeFromTheLandmarksAndMissingLandmarksGiveNoValue()
        {
            var results = container.Resolve<IRelationshipCalculator>().CalcAllRelationship(NewProject());

            Assert.Equal(4, results.Count);
            // The third argument is the number of decimal places compared.
            Assert.Equal(90.0, results[CephMetaConstant.R_SNA].Value.X, 1);
            // SNB (135) is above SNA (90), so ANB is negative.
            Assert.Equal(-45.0, results[CephMetaConstant.R_ANB].Value.X, 1);
            // Po is not placed.
            Assert.Null(results[CephMetaConstant.R_Po_NB]);
        }

        [Fact]
        public void LengthsAreMeasuredAgainstTheRulerScale()
        {
            ICephProject project = NewProject();
            var calculator = container.Resolve<IRelationshipCalculator>();

            // With no ruler mapper, a length cannot be given in millimetres, so the entry is null.
            Assert.Null(calculator.CalcAllRelationship(project)[CephMetaConstant.R_1_NALength]);

            IImageToSIMapper ruler = container.Resolve<IImageToSIMapper>();
            // The ruler's ends are 100 pixels apart and stand for 10 mm, which gives 10 pixels a
            // millimetre.
            ruler.BeginPoint = new Point(0, 0);
            ruler.EndPoint = new Point(0, 100);
            ruler.LengthByMillimetre = 10;
            project.Mapper = ruler;
            IQuantity length = calculator.CalcAllRelationship(project)[CephMetaConstant.R_1_NALength];

            // UI lies 50 pixels from the line N-A; the ruler gives 10 pixels a millimetre.
            Assert.Equal(5.0, length.Value.X, 1);
            // The quantity is returned in millimetres, whose symbol is "mm".
            Assert.Equal("mm", length.Unit.Symbol);
        }
    }
}
