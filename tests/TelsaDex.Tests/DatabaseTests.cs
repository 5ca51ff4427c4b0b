/*
 * Stores cephalometric projects through the unit of work and reads them back in a fresh unit of
 * work. It then checks the stored rows, the default prototype's relationships, landmarks and
 * norms, and the relationship calculator on stored and built projects. The constructor points
 * |DataDirectory| at a new temporary folder and creates the database there before any test body
 * runs, and Dispose clears the setting and deletes the folder. NewProject, Place, Location and
 * AddOutline build the object graph as the application's context does, and StoreProject commits it
 * in its own unit of work so each read-back goes to the database.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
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
    /// <summary>
    /// Each test works on a database made from TelsaDex.sql in a folder of its own (the
    /// connection string's |DataDirectory|).
    /// </summary>
    [Collection("Database")]
    public class DatabaseTests : IDisposable
    {
        /// <summary>
        /// One container for all tests of the class, static so it is built once; every entity, unit
        /// of work and calculator in these tests is resolved from it.
        /// </summary>
        private static readonly IUnityContainer container = TelsaDexApp.GetMainContainer();
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets a folder with a new 32-digit
        /// name and its own database file.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "telsadex-db-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// SetData must come before CreateIfMissing because the connection string resolves
        /// |DataDirectory| from the AppDomain, so the database is created in, and later opened
        /// from, this folder. That setting is shared by the whole AppDomain, which is why the class
        /// sits in the Database collection, whose tests xUnit does not run in parallel.
        /// </summary>
        public DatabaseTests()
        {
            Directory.CreateDirectory(folder);
            AppDomain.CurrentDomain.SetData("DataDirectory", folder);
            DatabaseCreator.CreateIfMissing();
        }

        /// <summary>
        /// Clears |DataDirectory| first, then removes the folder recursively, with the database and
        /// everything else in it.
        /// </summary>
        public void Dispose()
        {
            AppDomain.CurrentDomain.SetData("DataDirectory", null);
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// A new project as Context.CreateProjectWithImage and SetRuler make it: 10 pixels a
        /// millimetre.
        /// </summary>
        private static ICephProject NewProject(IUnitOfWork unitOfWork)
        {
            ICephProject project = container.Resolve<ICephProject>();
            project.Id = Guid.NewGuid().To32DigitsString();
            ICephImage image = container.Resolve<ICephImage>();
            image.Id = Guid.NewGuid().To32DigitsString();
            // A 4 by 3 bitmap, enough for the read-back test to compare its size.
            image.Image = new Bitmap(4, 3);
            project.Image = image;
            unitOfWork.ProjectRepository.Insert(project);
            // Stage and prototype come from the first environment row of the created database;
            // with no such row, enviroment is null and the next line throws.
            IEnviroment enviroment = unitOfWork.EnviromentRepository.FirstOrDefault();
            project.Stage = enviroment.DefaultDentitionStage;
            ICephResult result = container.Resolve<ICephResult>();
            result.Id = project.Id;
            result.Conclusion = string.Empty;
            project.Result = result;
            project.Prototype = enviroment.DefaultPrototype;
            project.CreateDate = DateTime.Now;
            project.Mapper = container.Resolve<IImageToSIMapper>();
            // The ruler runs 100 pixels from (0,0) to (0,100) and stands for 10 mm, so the scale
            // is 100 / 10 = 10 pixels per millimetre, the 10.0 the first test reads back.
            project.Mapper.BeginPoint = new Point(0, 0);
            project.Mapper.EndPoint = new Point(0, 100);
            project.Mapper.LengthByMillimetre = 10;
            return project;
        }

        /// <summary>
        /// Two coordinates as QuantityFactory makes them, with the id of their point.
        /// </summary>
        internal static IPhysical2DPoint Location(string id, double x, double y)
        {
            // The location takes the id of its point; each coordinate is a separate quantity with
            // a new id, and its number is kept in that quantity's Value.X, for Y as well as X.
            IPhysical2DPoint location = container.Resolve<IPhysical2DPoint>();
            location.Id = id;
            location.X = QuantityFactory.NewQuantityWithUnitPoint(Guid.NewGuid().To32DigitsString());
            location.X.Value.X = x;
            location.Y = QuantityFactory.NewQuantityWithUnitPoint(Guid.NewGuid().To32DigitsString());
            location.Y.Value.X = y;
            return location;
        }

        /// <summary>
        /// Places a landmark of the project's prototype as Context.AddCephPoint does.
        /// </summary>
        private static ICephPoint Place(ICephProject project, string pointMetaId, double x, double y)
        {
            ICephPoint point = container.Resolve<ICephPoint>();
            point.Id = Guid.NewGuid().To32DigitsString();
            // First throws when the prototype has no landmark with this id, so only landmarks of
            // the project's prototype can be placed.
            point.PointMeta = project.Prototype.GetPrototypeAllPoints().First(r => r.Id == pointMetaId);
            point.Location = Location(point.Id, x, y);
            project.Points.Add(point);
            return point;
        }

        /// <summary>
        /// An outline through two landmarks with three assist points, as Context.AddProfile makes it.
        /// </summary>
        private static void AddOutline(ICephProject project, params ICephPoint[] points)
        {
            IProfile profile = container.Resolve<IProfile>();
            profile.Id = Guid.NewGuid().To32DigitsString();
            // Three assist points in sequence 0, 1, 2 at (0,0), (10,20) and (20,40); the removal
            // test later expects none of their rows to remain.
            for (int i = 0; i < 3; i++)
            {
                IAssistPoint assistPoint = container.Resolve<IAssistPoint>();
                assistPoint.Id = Guid.NewGuid().To32DigitsString();
                assistPoint.Sequence = i;
                assistPoint.Location = Location(assistPoint.Id, 10 * i, 20 * i);
                profile.AssistPoints.Add(assistPoint);
            }
            // Any number of landmarks can be linked; the tests pass two.
            foreach (ICephPoint point in points)
            {
                profile.CephPoints.Add(point);
            }
            project.Profiles.Add(profile);
        }

        /// <summary>
        /// Builds a project, lets the caller place its points, commits and returns the id, so a
        /// test can read the project back through a new unit of work that loads it from the
        /// database.
        /// </summary>
        private static string StoreProject(Action<ICephProject> placePoints)
        {
            using (IUnitOfWork unitOfWork = container.Resolve<IUnitOfWork>())
            {
                ICephProject project = NewProject(unitOfWork);
                placePoints(project);
                unitOfWork.Commit();
                return project.Id;
            }
        }

        [Fact]
        public void AProjectIsStoredUnderAPatientAndReadBackWithItsPointsImageAndRuler()
        {
            string patientId = Guid.NewGuid().To32DigitsString();
            string projectId;
            using (IUnitOfWork unitOfWork = container.Resolve<IUnitOfWork>())
            {
                ICephProject project = NewProject(unitOfWork);
                Place(project, CephMetaConstant.P_S, 0, 100);
                Place(project, CephMetaConstant.P_N, 100, 100);
                // Saving, as Context.AttachCurProjectToPatient does.
                IPatient patient = container.Resolve<IPatient>();
                patient.Id = patientId;
                patient.Name = "张三";
                patient.Sex = Sex.Female;
                unitOfWork.PatientRepository.Insert(patient);
                ICephSolution solution = container.Resolve<ICephSolution>();
                solution.Id = Guid.NewGuid().To32DigitsString();
                solution.CreateDate = DateTime.Now;
                unitOfWork.SolutionRepository.Insert(solution);
                // The project reaches the database only through the solution and the patient,
                // which are inserted before they are linked; the read-back starts from the patient
                // to prove that chain.
                solution.Projects.Add(project);
                patient.Solutions.Add(solution);
                unitOfWork.Commit();
                projectId = project.Id;
            }

            using (IUnitOfWork unitOfWork = container.Resolve<IUnitOfWork>())
            {
                // Single on both levels asserts that the patient holds exactly one solution and
                // that solution exactly one project.
                ICephProject project = unitOfWork.PatientRepository.FindById(patientId).Solutions.Single().Projects.Single();
                Assert.Equal(projectId, project.Id);
                // Sorted by text, so the check does not depend on the order in which the points
                // are loaded.
                Assert.Equal(new[] { "N", "S" }, project.Points.Select(r => r.PointMeta.Text).OrderBy(r => r));
                ICephPoint n = project.Points.Single(r => r.PointMeta.Id == CephMetaConstant.P_N);
                Assert.Equal(new PointF(100, 100), n.Location.Value);
                Assert.Equal(new Size(4, 3), project.Image.Image.Size);
                Assert.Equal(10.0, project.Mapper.Scale.Value.X);
                // Permanent dentition and prototype P are the environment's defaults in the
                // created database.
                Assert.Equal(DentitionStage.Permanent, project.Stage);
                Assert.Equal("P", project.Prototype.Name);
                // The image, the result and the ruler carry the project's id.
                Assert.Equal(projectId, project.Image.Id);
                Assert.Equal(projectId, project.Result.Id);
                Assert.Equal(projectId, ((ImageToSIMapper)project.Mapper).Id);
            }
        }

        [Fact]
        public void RemovingAPointAndAnOutlineCommitsAndLeavesNoRowsOfThem()
        {
            string projectId = StoreProject(project =>
            {
                ICephPoint s = Place(project, CephMetaConstant.P_S, 0, 100);
                ICephPoint n = Place(project, CephMetaConstant.P_N, 100, 100);
                AddOutline(project, s, n);
            });

            using (IUnitOfWork unitOfWork = container.Resolve<IUnitOfWork>())
            {
                // As Context.DelCephPoint and DelProfile do.
                ICephProject project = unitOfWork.ProjectRepository.FindById(projectId);
                IProfile profile = project.Profiles.Single();
                // Each object is removed both from its repository and from the project's
                // collection, the outline before the point, and both removals go to the database
                // in one Commit.
                unitOfWork.ProfileRepository.Remove(profile);
                project.Profiles.Remove(profile);
                ICephPoint s = project.Points.Single(r => r.PointMeta.Id == CephMetaConstant.P_S);
                unitOfWork.CephPointRepository.Remove(s);
                project.Points.Remove(s);
                unitOfWork.Commit();
            }

            using (IUnitOfWork unitOfWork = container.Resolve<IUnitOfWork>())
            {
                ICephProject project = unitOfWork.ProjectRepository.FindById(projectId);
                Assert.Equal(CephMetaConstant.P_N, project.Points.Single().PointMeta.Id);
                Assert.Empty(project.Profiles);
            }
            // A context of its own counts the rows directly, bypassing the repositories.
            using (var db = new TelsaDexDBEntities())
            {
                // The norms' 50 quantities and the two of N.
                Assert.Equal(52, db.Quantities.Count());
                // Each of these five tables is expected to hold one row per quantity, 52 in all.
                Assert.Equal(new[] { 52, 52, 52, 52, 52 }, new[] { db.UReals.Count(), db.Units.Count(), db.ConversionFactors.Count(), db.Dimensions.Count(), db.Offsets.Count() });
                // Only N's location is left; the locations of S and of the three assist points are
                // gone with them.
                Assert.Equal(1, db.Physical2DPoint.Count());
                Assert.Empty(db.AssistPoints);
                // The link table between outlines and landmarks is counted with raw SQL, whose
                // COUNT comes back as a long.
                Assert.Equal(0, db.Database.SqlQuery<long>("SELECT COUNT(*) FROM ProfileCephPoint").Single());
            }
        }

        [Fact]
        public void TheDefaultPrototypeLoadsItsRelationshipsLandmarksAndNorms()
        {
            using (IUnitOfWork unitOfWork = container.Resolve<IUnitOfWork>())
            {
                ICephPrototype prototype = unitOfWork.EnviromentRepository.FirstOrDefault().DefaultPrototype;

                Assert.Equal("P", prototype.Name);
                // Ids and names must match the constants exactly, compared as sorted key-value
                // pairs so that loading order does not matter.
                Assert.Equal(CephMetaConstant.RelationshipMetaIDAndName.OrderBy(r => r.Key),
                    prototype.Relationships.ToDictionary(r => r.Id, r => r.Text).OrderBy(r => r.Key));
                Assert.Equal(CephMetaConstant.PointMetaIDAndName.OrderBy(r => r.Key),
                    prototype.GetPrototypeAllPoints().ToDictionary(r => r.Id, r => r.Text).OrderBy(r => r.Key));
                // A second stored prototype, H, is checked only for its count of 14 relationships.
                Assert.Equal(14, unitOfWork.CephPrototypeRepository.FindAll().Single(r => r.Name == "H").Relationships.Count);
                foreach (IRelationshipMeta relationship in prototype.Relationships)
                {
                    // Distance relationships carry norms in millimetres and every other operation
                    // carries them in degrees, for both primary and permanent dentition.
                    string unit = relationship.Operation == CephArithmetic.Distance ? "mm" : "°";
                    Assert.Equal(unit, relationship.GetExpectedValue(DentitionStage.Primary).Unit.Symbol);
                    Assert.Equal(unit, relationship.GetExpectedValue(DentitionStage.Permanent).Unit.Symbol);
                }
                Assert.Equal(5, prototype.Relationships.Count(r => r.Operation == CephArithmetic.Distance));
            }
        }

        /// <summary>
        /// A right-facing head, in pixels.
        /// </summary>
        private static readonly Dictionary<string, PointF> face = new Dictionary<string, PointF>
        {
            { CephMetaConstant.P_S, new PointF(300, 300) }, { CephMetaConstant.P_N, new PointF(600, 260) },
            { CephMetaConstant.P_P, new PointF(180, 380) }, { CephMetaConstant.P_Or, new PointF(540, 370) },
            { CephMetaConstant.P_ANS, new PointF(650, 420) }, { CephMetaConstant.P_PNS, new PointF(360, 430) },
            { CephMetaConstant.P_A, new PointF(610, 450) }, { CephMetaConstant.P_UI, new PointF(635, 560) },
            { CephMetaConstant.P_UIA, new PointF(580, 440) }, { CephMetaConstant.P_LI, new PointF(625, 555) },
            { CephMetaConstant.P_LIA, new PointF(560, 660) }, { CephMetaConstant.P_B, new PointF(585, 640) },
            { CephMetaConstant.P_Po, new PointF(600, 710) }, { CephMetaConstant.P_Gn, new PointF(590, 745) },
            { CephMetaConstant.P_Me, new PointF(560, 760) }, { CephMetaConstant.P_T2, new PointF(380, 700) },
            { CephMetaConstant.P_Go, new PointF(290, 640) }, { CephMetaConstant.P_Ar, new PointF(260, 430) },
            { CephMetaConstant.P_Sn, new PointF(690, 450) }, { CephMetaConstant.P_Ls, new PointF(710, 520) },
            { CephMetaConstant.P_Li, new PointF(700, 600) }, { CephMetaConstant.P_Pg, new PointF(680, 720) },
        };

        [Fact]
        public void TheCalculatorOnAStoredProjectGivesTheValuesOfItsLandmarks()
        {
            // Five landmarks: N at (100,100), S at (0,100), A at (100,200), B at (200,200) and UI
            // at (150,150), on the ruler of 10 pixels a millimetre.
            string projectId = StoreProject(project =>
            {
                Place(project, CephMetaConstant.P_N, 100, 100);
                Place(project, CephMetaConstant.P_S, 0, 100);
                Place(project, CephMetaConstant.P_A, 100, 200);
                Place(project, CephMetaConstant.P_B, 200, 200);
                Place(project, CephMetaConstant.P_UI, 150, 150);
            });

            var calculator = container.Resolve<IRelationshipCalculator>();
            using (IUnitOfWork unitOfWork = container.Resolve<IUnitOfWork>())
            {
                ICephProject project = unitOfWork.ProjectRepository.FindById(projectId);
                var results = calculator.CalcAllRelationship(project);

                // SNA is the angle at N between S, straight left, and A, straight down: 90°. ANB
                // compares N-A (down) with N-B (down-right at 45°), giving 45° with the
                // calculator's sign. UI lies 50 pixels from the line N-A at x = 100, which at 10
                // pixels a millimetre is 5 mm.
                Assert.Equal(90.0, results[CephMetaConstant.R_SNA].Value.X, 1);
                Assert.Equal(-45.0, results[CephMetaConstant.R_ANB].Value.X, 1);
                Assert.Equal(5.0, results[CephMetaConstant.R_1_NALength].Value.X, 1);
                // Po is not placed, so the Po-NB key is present with a null value.
                Assert.Null(results[CephMetaConstant.R_Po_NB]);
                // Against the stored norms (permanent SNA 82.8, ḻ-NA 5.1 mm), as Context.CalcResultDelta does.
                IRelationshipMeta sna = project.Prototype.Relationships.Single(r => r.Id == CephMetaConstant.R_SNA);
                // 90 - 82.8 = 7.2 here, and 5.0 - 5.1 = -0.1 below, both compared to one decimal
                // place.
                Assert.Equal(7.2, results[sna.Id].Minus(sna.GetExpectedValue(project.Stage)).Value.X, 1);
                IRelationshipMeta length = project.Prototype.Relationships.Single(r => r.Id == CephMetaConstant.R_1_NALength);
                Assert.Equal(-0.1, results[length.Id].Minus(length.GetExpectedValue(project.Stage)).Value.X, 1);

                // Each relationship is calculated from the landmarks linked to it alone.
                foreach (IRelationshipMeta relationship in project.Prototype.Relationships)
                {
                    // A bare project with the stored prototype and ruler gets just the
                    // relationship's own landmarks, taken from face. A relationship that needs a
                    // landmark outside its Points list yields null and fails with its name as the
                    // message.
                    ICephProject alone = container.Resolve<ICephProject>();
                    alone.Prototype = project.Prototype;
                    alone.Mapper = project.Mapper;
                    foreach (IPointMeta landmark in relationship.Points)
                    {
                        Place(alone, landmark.Id, face[landmark.Id].X, face[landmark.Id].Y);
                    }
                    Assert.True(calculator.CalcAllRelationship(alone)[relationship.Id] != null, relationship.Text);
                }

                // APDI is the facial angle (NP-FH) plus the AB plane angle (AB-NP) plus the palatal
                // plane angle (PP-FH).
                ICephProject whole = container.Resolve<ICephProject>();
                // Every landmark in face is placed, so each part of APDI can be calculated.
                whole.Prototype = project.Prototype;
                foreach (var landmark in face)
                {
                    Place(whole, landmark.Key, landmark.Value.X, landmark.Value.Y);
                }
                var all = calculator.CalcAllRelationship(whole);
                double parts = all[CephMetaConstant.R_NP_FH].Value.X + all[CephMetaConstant.R_AB_NP].Value.X + all[CephMetaConstant.R_PP_FH].Value.X;
                // APDI and the sum of its three parts may differ by up to 0.2 in either direction.
                Assert.InRange(all[CephMetaConstant.R_APDI].Value.X - parts, -0.2, 0.2);
            }
        }
    }
}
