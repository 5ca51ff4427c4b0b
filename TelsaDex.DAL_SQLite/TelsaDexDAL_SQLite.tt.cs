/*
 * Entity classes for the SQLite data layer, and most of them implement a TelsaDex.Model interface
 * by showing their database-mapped members through interface-typed properties. Interface setters
 * downcast the incoming object to this layer's concrete entity with an as cast. Navigation
 * collections are exposed through ObservableCollection wrappers that are created lazily and kept
 * in step with the entity collections in both directions. Dates are stored as text and converted
 * in the explicit interface properties, and the image is stored as encoded bytes with a cached
 * decoded copy. CephPointRepository deletes a point together with the unit graph behind its
 * quantities.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelsaDex.DAL_SQLite
{
    /// <summary>
    /// Adds nothing to Quantity; its constructor only runs the base constructor.
    /// </summary>
    public class AngleQuantity : Quantity
    {
        public AngleQuantity()
            : base()
        {

        }
    }
}
namespace TelsaDex.DAL_SQLite
{
    /// <summary>
    /// Ties a profile, held both as ProfileId and as the Profile navigation, to one physical point,
    /// with an integer Sequence stored beside them.
    /// </summary>
    public class AssistPoint : TelsaDex.Model.IAssistPoint
    {
        public string Id { get; set; }
        public string ProfileId { get; set; }
        public int Sequence { get; set; }
        public virtual Profile Profile { get; set; }
        public virtual Physical2DPoint Physical2DPoint { get; set; }

        #region IAssistPoint members

        /// <summary>
        /// The setter keeps only this layer's Physical2DPoint, because the as cast turns any other
        /// implementation of the interface into null. A null argument throws NullReferenceException
        /// rather than clearing the point. The other interface setters in this file follow the same
        /// rule unless their own comment says otherwise.
        /// </summary>
        public TelsaDex.Model.IPhysical2DPoint Location
        {
            get
            {
                return this.Physical2DPoint;
            }
            set
            {
                if (value != null)
                    this.Physical2DPoint = value as Physical2DPoint;
                else
                    throw new NullReferenceException();
            }
        }

        #endregion
    }
}
namespace TelsaDex.DAL_SQLite
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// Keeps the picture as encoded bytes in the mapped byte[] Image property. It hands out a
    /// decoded System.Drawing.Image through the explicit ICephImage.Image member and caches the
    /// decoded object in the private image field.
    /// </summary>
    public class CephImage : TelsaDex.Model.ICephImage
    {
        public string Id { get; set; }
        public byte[] Image { get; set; }
        public virtual CephProject CephProject { get; set; }

        /// <summary>
        /// Re-encodes the image in its own raw format, checked in one else-if chain that ends with
        /// any other format (Tiff, say) saved as itself.
        /// </summary>
        private byte[] ImageToByteArray(Image image)
        {
            // RawFormat is the format the image was decoded from, so a picture loaded from a PNG
            // is written back as PNG.
            var format = image.RawFormat;
            using (MemoryStream ms = new MemoryStream())
            {
                if (format.Equals(ImageFormat.Jpeg))
                {
                    image.Save(ms, ImageFormat.Jpeg);
                }
                else if (format.Equals(ImageFormat.Png))
                {
                    image.Save(ms, ImageFormat.Png);
                }
                else if (format.Equals(ImageFormat.Bmp))
                {
                    image.Save(ms, ImageFormat.Bmp);
                }
                else if (format.Equals(ImageFormat.Gif))
                {
                    image.Save(ms, ImageFormat.Gif);
                }
                else if (format.Equals(ImageFormat.Icon))
                {
                    image.Save(ms, ImageFormat.Icon);
                }
                else if (format.Equals(ImageFormat.MemoryBmp))
                {
                    // A bitmap built in memory, rather than decoded from a file, reports MemoryBmp
                    // and is written out as Bmp.
                    image.Save(ms, ImageFormat.Bmp);
                }
                else
                {
                    image.Save(ms, format);
                }
                // The array is sized to the whole encoded length. The stream is rewound first
                // because Save leaves the position at the end, where Read would return 0 at once.
                Byte[] bArray = new byte[ms.Length];
                ms.Seek(0, SeekOrigin.Begin);
                // Read fills bArray from its start, and the loop stops once Read returns 0 at the
                // end of the stream.
                while (ms.Read(bArray, 0, bArray.Length) > 0)
                {
                    ;
                }
                return bArray;
            }
        }
        /// <summary>
        /// Decodes only on the first call and returns the cached object afterwards, even if buffer
        /// has changed since then. That is why every change of the bytes must also reset the image
        /// field. A null buffer makes the MemoryStream constructor throw.
        /// </summary>
        private Image ByteArrayToImage(byte[] buffer)
        {
            if (image == null)
            {
                // The stream stays open: the image reads from it as long as it lives.
                image = System.Drawing.Image.FromStream(new MemoryStream(buffer));
            }
            return image;
        }
        /// <summary>
        /// Decoded-image cache. Null means the current bytes have not been decoded yet.
        /// </summary>
        private Image image;
        #region ICephImage members

        /// <summary>
        /// This is an explicit member, so code holding a CephImage sees the byte[] Image, while
        /// code holding an ICephImage sees a decoded Image.
        /// </summary>
        Image TelsaDex.Model.ICephImage.Image
        {
            get { return ByteArrayToImage(this.Image); }
            set
            {
                if (value != null)
                {
                    // Inside the class the simple name Image resolves to the public byte[]
                    // property, so this line stores the newly encoded bytes.
                    Image = ImageToByteArray(value);
                    // Clearing the cache makes the next get decode the new bytes. Assigning the
                    // byte[] property directly skips this step and leaves the previously decoded
                    // image in the cache.
                    image = null;
                }
                else
                    throw new NullReferenceException();
            }
        }

        #endregion

    }
}
namespace TelsaDex.DAL_SQLite
{
    /// <summary>
    /// Joins a PointMeta, a project and a physical position. Profiles starts as an empty HashSet,
    /// so a new point never has a null collection.
    /// </summary>
    public class CephPoint : TelsaDex.Model.ICephPoint
    {
        public CephPoint()
        {
            this.Profiles = new HashSet<Profile>();
        }

        public string Id { get; set; }
        public string CephProjectId { get; set; }
        public string PointMetaId { get; set; }
        public virtual PointMeta PointMeta { get; set; }
        public virtual CephProject CephProject { get; set; }
        public virtual Physical2DPoint Physical2DPoint { get; set; }
        public virtual ICollection<Profile> Profiles { get; set; }

        #region ICephPoint members
        public TelsaDex.Model.IPhysical2DPoint Location
        {
            get
            {
                return this.Physical2DPoint;
            }
            set
            {
                if (value != null)
                    this.Physical2DPoint = value as Physical2DPoint;
                else
                    throw new NullReferenceException();
            }
        }
        /// <summary>
        /// Uses the same downcast and null rule as Location, applied to PointMeta.
        /// </summary>
        TelsaDex.Model.IPointMeta TelsaDex.Model.ICephPoint.PointMeta
        {
            get
            {
                return this.PointMeta;
            }
            set
            {
                if (value != null)
                    this.PointMeta = value as PointMeta;
                else
                    throw new NullReferenceException();
            }
        }

        IList<TelsaDex.Model.IProfile> TelsaDex.Model.ICephPoint.Profiles
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }


        #endregion
    }
}
namespace TelsaDex.DAL_SQLite
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Adding and querying come from GenericRepository. Remove is overridden so that deleting a
    /// point also deletes the rows reached through its quantities.
    /// </summary>
    public class CephPointRepository : GenericRepository<TelsaDex.Model.ICephPoint, CephPoint>
    {
        public CephPointRepository(TelsaDexDBEntities context) : base(context) { }
        public override void Remove(TelsaDex.Model.ICephPoint entity)
        {
            // The entity is cast with as, so anything that is not a CephPoint becomes null, and
            // the next line then throws NullReferenceException.
            var cephPoint = entity as CephPoint;
            var physicalPoint = cephPoint.Physical2DPoint;
            List<ConversionFactor> cfs = new List<ConversionFactor>();
            // Only the first two quantities are handled. ElementAtOrDefault yields null when there
            // are fewer than two, and reading UnitNvg from that null throws before any removal
            // call is made.
            cfs.Add(cephPoint.Physical2DPoint.Quantities.ElementAtOrDefault(0).UnitNvg.ConversionFactor);
            cfs.Add(cephPoint.Physical2DPoint.Quantities.ElementAtOrDefault(1).UnitNvg.ConversionFactor);

            List<Dimension> dims = new List<Dimension>();
            dims.Add(cephPoint.Physical2DPoint.Quantities.ElementAtOrDefault(0).UnitNvg.Dimension);
            dims.Add(cephPoint.Physical2DPoint.Quantities.ElementAtOrDefault(1).UnitNvg.Dimension);

            List<Offset> offs = new List<Offset>();
            offs.Add(cephPoint.Physical2DPoint.Quantities.ElementAtOrDefault(0).UnitNvg.Offset);
            offs.Add(cephPoint.Physical2DPoint.Quantities.ElementAtOrDefault(1).UnitNvg.Offset);

            List<Unit> units = new List<Unit>();
            units.Add(cephPoint.Physical2DPoint.Quantities.ElementAtOrDefault(0).UnitNvg);
            units.Add(cephPoint.Physical2DPoint.Quantities.ElementAtOrDefault(1).UnitNvg);

            List<UReal> reals = new List<UReal>();
            reals.Add(cephPoint.Physical2DPoint.Quantities.ElementAtOrDefault(0).UReal);
            reals.Add(cephPoint.Physical2DPoint.Quantities.ElementAtOrDefault(1).UReal);

            List<Quantity> qs = new List<Quantity>();
            qs.Add(cephPoint.Physical2DPoint.Quantities.ElementAtOrDefault(0));
            qs.Add(cephPoint.Physical2DPoint.Quantities.ElementAtOrDefault(1));
            // Removals start with the parts hanging off each unit (conversion factors, dimensions,
            // offsets), then the units, reals and quantities, then the physical point, and the
            // ceph point comes last.
            dbContext.ConversionFactors.RemoveRange(cfs);
            dbContext.Dimensions.RemoveRange(dims);
            dbContext.Offsets.RemoveRange(offs);
            dbContext.Units.RemoveRange(units);
            dbContext.UReals.RemoveRange(reals);
            dbContext.Quantities.RemoveRange(qs);
            dbContext.Physical2DPoint.Remove(physicalPoint);
            dbContext.CephPoints.Remove(cephPoint);
        }
    }
}
namespace TelsaDex.DAL_SQLite
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Collections.Specialized;
    using System.Linq;
    using TelsaDex.Common.PhysicalQuantity;
    using TelsaDex.Common;



    /// <summary>
    /// Project entity linking an image, points, profiles, solution, result, image-to-SI mapper and
    /// prototype. The interface members below translate between these entity types and the model
    /// interfaces.
    /// </summary>
    public class CephProject : TelsaDex.Model.ICephProject
    {


        /// <summary>
        /// Both collections start empty, so the lazy wrappers below can copy from them without a
        /// null check.
        /// </summary>
        public CephProject()
        {
            this.Profiles = new HashSet<Profile>();
            this.CephPoints = new HashSet<CephPoint>();
        }
        public string Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// CreateDate and ModifyDate are stored as text. The explicit ICephProject members convert
        /// them to and from DateTime.
        /// </summary>
        public string CreateDate { get; set; }
        public string ModifyDate { get; set; }
        public string CreateDoc { get; set; }
        public TelsaDex.Model.DentitionStage Stage { get; set; }
        public string SolutionId { get; set; }
        public string PrototypeId { get; set; }
        public virtual CephImage CephImage { get; set; }
        public virtual ICollection<Profile> Profiles { get; set; }
        public virtual ICollection<CephPoint> CephPoints { get; set; }
        public virtual CephSolution CephSolution { get; set; }
        public virtual CephResult CephResult { get; set; }
        public virtual ImageToSIMapper ImageToSIMapper { get; set; }
        public virtual CephPrototype CephPrototype { get; set; }
        #region ICephProject members

        public TelsaDex.Model.ICephImage Image
        {
            get
            {
                return this.CephImage;
            }
            set
            {
                if (value != null)
                    this.CephImage = value as CephImage;
                else
                    throw new NullReferenceException();
            }
        }
        /// <summary>
        /// Writes invariant-culture text with a four-digit year, slash-separated month and day,
        /// 24-hour time and three fractional digits. Reading uses Convert.ToDateTime, which parses
        /// with the current culture. A null string reads back as DateTime.MinValue, and an empty
        /// string throws FormatException.
        /// </summary>
        DateTime TelsaDex.Model.ICephProject.CreateDate
        {
            get
            {
                return Convert.ToDateTime(CreateDate);
            }
            set
            {
                CreateDate = value.ToString("yyyy/MM/dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
            }
        }
        /// <summary>
        /// Null is written as an empty string. On reading, NullableConverter turns an empty string
        /// back into null and parses any other text as a DateTime.
        /// </summary>
        DateTime? TelsaDex.Model.ICephProject.ModifyDate
        {
            get
            {
                NullableConverter converter = new NullableConverter(typeof(DateTime?));
                return (DateTime?)converter.ConvertFromString(ModifyDate);
            }
            set
            {
                ModifyDate = value == null ? string.Empty : value.Value.ToString("yyyy/MM/dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
            }
        }
        /// <summary>
        /// Forwards to the public Stage property, which has the same enum type.
        /// </summary>
        TelsaDex.Model.DentitionStage TelsaDex.Model.ICephProject.Stage
        {
            get
            {
                return Stage;
            }
            set
            {
                this.Stage = value;
            }
        }

        /// <summary>
        /// Lazy mirror of CephPoints typed as ICephPoint. It stays null until Points is first read.
        /// </summary>
        private ObservableCollection<TelsaDex.Model.ICephPoint> points;
        public IList<TelsaDex.Model.ICephPoint> Points
        {
            get
            {
                // On the first read the existing entities are copied before the handler is
                // attached, so the copy does not echo back into CephPoints.
                if (points == null)
                {
                    points = new ObservableCollection<TelsaDex.Model.ICephPoint>();
                    foreach (var cephPoint in CephPoints)
                    {
                        points.Add(cephPoint);
                    }
                    // Only Add and Remove on the wrapper are forwarded to CephPoints; Replace,
                    // Move and Reset are not. Items pass through an as cast, so an object that is
                    // not a CephPoint arrives as null.
                    points.CollectionChanged += (s, arg) =>
                    {
                        if (arg.Action == NotifyCollectionChangedAction.Add)
                        {
                            foreach (var point in arg.NewItems)
                            {
                                this.CephPoints.Add(point as CephPoint);
                            }
                        }
                        else if (arg.Action == NotifyCollectionChangedAction.Remove)
                        {
                            foreach (var point in arg.OldItems)
                            {
                                this.CephPoints.Remove(point as CephPoint);
                            }
                        }
                    };
                }
                else
                {
                    // Later reads reconcile the two collections by reference: entity items missing
                    // from the wrapper are added, then wrapper items no longer in CephPoints are
                    // removed. For example, CephPoints {A,B,C} and wrapper {A,B,D} give a wrapper
                    // of {A,B,C}. These calls raise CollectionChanged and echo into CephPoints,
                    // where re-adding an item it already holds or removing an absent one changes
                    // nothing for a HashSet. SingleOrDefault throws if the same object appears
                    // twice in the searched collection.
                    var toAdds = this.CephPoints.Where(r => points.SingleOrDefault(o => o == r) == null).ToList();
                    foreach (var a in toAdds)
                        points.Add(a);
                    var toRemoves = points.Where(r => CephPoints.SingleOrDefault(o => o == r) == null).ToList();
                    foreach (var r in toRemoves)
                        points.Remove(r);
                }
                return points;
            }
        }
        /// <summary>
        /// Prototype, Mapper and Result below all use the same downcast and null rule as Image.
        /// </summary>
        public TelsaDex.Model.ICephPrototype Prototype
        {
            get
            {
                return this.CephPrototype;
            }
            set
            {
                if (value != null)
                    this.CephPrototype = value as CephPrototype;
                else
                    throw new NullReferenceException();
            }
        }
        public TelsaDex.Model.IImageToSIMapper Mapper
        {
            get
            {
                return this.ImageToSIMapper;
            }
            set
            {
                if (value != null)
                    this.ImageToSIMapper = value as ImageToSIMapper;
                else
                    throw new NullReferenceException();
            }
        }
        public TelsaDex.Model.ICephResult Result
        {
            get
            {
                return this.CephResult;
            }
            set
            {
                if (value != null)
                    this.CephResult = value as CephResult;
                else
                    throw new NullReferenceException();
            }
        }
        /// <summary>
        /// Lazy mirror of Profiles for the interface property. It is built and reconciled exactly
        /// as points is for Points.
        /// </summary>
        private ObservableCollection<TelsaDex.Model.IProfile> profiles;
        /// <summary>
        /// This is an explicit member because the public Profiles property is the entity collection
        /// of concrete Profile objects.
        /// </summary>
        IList<TelsaDex.Model.IProfile> TelsaDex.Model.ICephProject.Profiles
        {
            get
            {
                if (profiles == null)
                {
                    profiles = new ObservableCollection<TelsaDex.Model.IProfile>();
                    foreach (var profile in Profiles)
                    {
                        profiles.Add(profile);
                    }
                    profiles.CollectionChanged += (s, arg) =>
                    {
                        if (arg.Action == NotifyCollectionChangedAction.Add)
                        {
                            foreach (var profile in arg.NewItems)
                            {
                                this.Profiles.Add(profile as Profile);
                            }
                        }
                        else if (arg.Action == NotifyCollectionChangedAction.Remove)
                        {
                            foreach (var profile in arg.OldItems)
                            {
                                this.Profiles.Remove(profile as Profile);
                            }
                        }
                    };
                }
                else
                {
                    var toAdds = this.Profiles.Where(r => profiles.SingleOrDefault(o => o == r) == null).ToList();
                    foreach (var a in toAdds)
                        profiles.Add(a);
                    var toRemoves = profiles.Where(r => Profiles.SingleOrDefault(o => o == r) == null).ToList();
                    foreach (var r in toRemoves)
                        profiles.Remove(r);
                }
                return profiles;
            }
            set
            {
                throw new NotImplementedException();
            }
        }
        #endregion
    }
}
namespace TelsaDex.DAL_SQLite
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Collections.Specialized;
    using System.Linq;


    /// <summary>
    /// Prototype entity. All three collections start as empty HashSets so the Relationships wrapper
    /// can copy from RelationshipMetas straight away.
    /// </summary>
    public class CephPrototype : TelsaDex.Model.ICephPrototype
    {


        public CephPrototype()
        {
            this.RelationshipMetas = new HashSet<RelationshipMeta>();
            this.CephProjects = new HashSet<CephProject>();
            this.Enviroments = new HashSet<Enviroment>();
        }
        public string Id { get; set; }
        public string Name { get; set; }
        public virtual ICollection<RelationshipMeta> RelationshipMetas { get; set; }
        public virtual ICollection<CephProject> CephProjects { get; set; }
        public virtual ICollection<Enviroment> Enviroments { get; set; }
        /// <summary>
        /// Lazy mirror of RelationshipMetas. It is created on first read, forwards wrapper adds and
        /// removes to the entity set, and is reconciled on later reads by reference, like
        /// CephProject.Points.
        /// </summary>
        private ObservableCollection<TelsaDex.Model.IRelationshipMeta> relationships;
        public IList<TelsaDex.Model.IRelationshipMeta> Relationships
        {
            get
            {
                if (relationships == null)
                {
                    relationships = new ObservableCollection<TelsaDex.Model.IRelationshipMeta>();
                    foreach (var r in RelationshipMetas)
                    {
                        relationships.Add(r);
                    }
                    relationships.CollectionChanged += (s, arg) =>
                    {
                        if (arg.Action == NotifyCollectionChangedAction.Add)
                        {
                            foreach (var relationship in arg.NewItems)
                            {
                                this.RelationshipMetas.Add(relationship as RelationshipMeta);
                            }
                        }
                        else if (arg.Action == NotifyCollectionChangedAction.Remove)
                        {
                            foreach (var relationship in arg.OldItems)
                            {
                                this.RelationshipMetas.Remove(relationship as RelationshipMeta);
                            }
                        }
                    };
                }
                else
                {
                    var toAdds = this.RelationshipMetas.Where(r => relationships.SingleOrDefault(o => o == r) == null).ToList();
                    foreach (var a in toAdds)
                        relationships.Add(a);
                    var toRemoves = relationships.Where(r => RelationshipMetas.SingleOrDefault(o => o == r) == null).ToList();
                    foreach (var r in toRemoves)
                        relationships.Remove(r);
                }
                return relationships;
            }
        }
    }
}
namespace TelsaDex.DAL_SQLite
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Stores a text Conclusion for one project, with no conversion logic.
    /// </summary>
    public class CephResult : TelsaDex.Model.ICephResult
    {
        public string Id { get; set; }
        public string Conclusion { get; set; }
        public virtual CephProject CephProject { get; set; }
    }
}
namespace TelsaDex.DAL_SQLite
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Collections.Specialized;
    using System.Linq;

    /// <summary>
    /// One entity serves both the full solution interface and the summary interface. CreateDate and
    /// ModifyDate use the same text storage and conversions as CephProject.
    /// </summary>
    public class CephSolution : TelsaDex.Model.ICephSolution, TelsaDex.Model.ICephSolutionSummary
    {


        public CephSolution()
        {
            this.CephProjects = new HashSet<CephProject>();

        }
        public string Id { get; set; }
        public string Name { get; set; }
        public string CreateDate { get; set; }
        public string ModifyDate { get; set; }
        public string PatientId { get; set; }
        public virtual ICollection<CephProject> CephProjects { get; set; }
        public virtual Patient Patient { get; set; }
        /// <summary>
        /// Uses the same invariant write format and current-culture Convert.ToDateTime read as
        /// CephProject.CreateDate, including MinValue for null text.
        /// </summary>
        DateTime TelsaDex.Model.ICephSolution.CreateDate
        {
            get
            {
                return Convert.ToDateTime(CreateDate);
            }
            set
            {
                CreateDate = value.ToString("yyyy/MM/dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
            }
        }
        /// <summary>
        /// Null is stored as an empty string, and NullableConverter reads an empty string back as
        /// null.
        /// </summary>
        DateTime? TelsaDex.Model.ICephSolution.ModifyDate
        {
            get
            {
                NullableConverter converter = new NullableConverter(typeof(DateTime?));
                return (DateTime?)converter.ConvertFromString(ModifyDate);
            }
            set
            {
                ModifyDate = value == null ? string.Empty : value.Value.ToString("yyyy/MM/dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Lazy mirror of CephProjects. Wrapper adds and removes go to the entity set through as
        /// casts, and later reads add missing entities and drop stale wrapper items.
        /// </summary>
        private ObservableCollection<TelsaDex.Model.ICephProject> projects;
        public IList<TelsaDex.Model.ICephProject> Projects
        {
            get
            {
                if (projects == null)
                {
                    projects = new ObservableCollection<TelsaDex.Model.ICephProject>();
                    foreach (var project in CephProjects)
                    {
                        projects.Add(project);
                    }
                    projects.CollectionChanged += (s, arg) =>
                    {
                        if (arg.Action == NotifyCollectionChangedAction.Add)
                        {
                            foreach (var project in arg.NewItems)
                            {
                                this.CephProjects.Add(project as CephProject);
                            }
                        }
                        else if (arg.Action == NotifyCollectionChangedAction.Remove)
                        {
                            foreach (var project in arg.OldItems)
                            {
                                this.CephProjects.Remove(project as CephProject);
                            }
                        }
                    };
                }
                else
                {
                    var toAdds = this.CephProjects.Where(r => projects.SingleOrDefault(o => o == r) == null).ToList();
                    foreach (var a in toAdds)
                        projects.Add(a);
                    var toRemoves = projects.Where(r => CephProjects.SingleOrDefault(o => o == r) == null).ToList();
                    foreach (var r in toRemoves)
                        projects.Remove(r);
                }
                return projects;
            }
        }
    }
}
namespace TelsaDex.DAL_SQLite
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Contact fields of a clinic held as plain strings.
    /// </summary>
    public class Clinic : TelsaDex.Model.IClinic
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Telephone { get; set; }
        public string Address { get; set; }
        public string Web { get; set; }
    }
}
namespace TelsaDex.DAL_SQLite
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Nine double values with no model interface. CephPointRepository reaches them through Unit
    /// and removes them together with the unit.
    /// </summary>
    public class ConversionFactor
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
namespace TelsaDex.DAL_SQLite
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Collections.Specialized;
    using System.Linq;
    using TelsaDex.Common.PhysicalQuantity;

    /// <summary>
    /// Default settings: a ruler length in millimetres, a dentition stage and a default prototype,
    /// held both as DefaultPrototypeId and as a navigation.
    /// </summary>
    public class Enviroment : TelsaDex.Model.IEnviroment
    {
        public string Id { get; set; }
        public int DefaultRulerByMillimetre { get; set; }
        public TelsaDex.Model.DentitionStage DefaultDentitionStage { get; set; }
        public string DefaultPrototypeId { get; set; }
        public virtual CephPrototype DefaultPrototype { get; set; }

        /// <summary>
        /// Forwards to the public property of the same type.
        /// </summary>
        TelsaDex.Model.DentitionStage TelsaDex.Model.IEnviroment.DefaultDentitionStage
        {
            get
            {
                return DefaultDentitionStage;
            }
            set
            {
                DefaultDentitionStage = value;
            }
        }

        /// <summary>
        /// Unlike the project setters, this one does not reject null. Null, or any ICephPrototype
        /// that is not this layer's CephPrototype, leaves DefaultPrototype null.
        /// </summary>
        TelsaDex.Model.ICephPrototype TelsaDex.Model.IEnviroment.DefaultPrototype
        {
            get
            {
                return this.DefaultPrototype;
            }
            set
            {
                this.DefaultPrototype = value as CephPrototype;
            }
        }
    }
}
namespace TelsaDex.DAL_SQLite
{
    using TelsaDex.Common.PhysicalQuantity;
    using TelsaDex.Util.Widget;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Drawing;
    /// <summary>
    /// Stores a reference segment on the image as two integer points plus its real length in whole
    /// millimetres, and derives a scale from them.
    /// </summary>
    public class ImageToSIMapper : TelsaDex.Model.IImageToSIMapper
    {
        public string Id { get; set; }
        public int ImageId { get; set; }
        public int LengthByMillimetre { get; set; }
        public int BeginPointX { get; set; }
        public int BeginPointY { get; set; }
        public int EndPointX { get; set; }
        public int EndPointY { get; set; }
        public virtual CephProject CephProject { get; set; }

        /// <summary>
        /// System.Drawing.Point is a struct, so the getter returns a fresh copy. Setting X on the
        /// returned value does not reach BeginPointX; assign a whole Point instead.
        /// </summary>
        public Point BeginPoint
        {
            get
            {
                return new Point(BeginPointX, BeginPointY);
            }
            set
            {

                this.BeginPointX = value.X;
                this.BeginPointY = value.Y;
            }
        }
        /// <summary>
        /// Same copy rule as BeginPoint, backed by EndPointX and EndPointY.
        /// </summary>
        public Point EndPoint
        {
            get
            {
                return new Point(EndPointX, EndPointY);
            }
            set
            {

                this.EndPointX = value.X;
                this.EndPointY = value.Y;
            }
        }
        /// <summary>
        /// Each read builds a new quantity with a new id from the factory. Its X is the absolute
        /// vertical pixel distance divided by LengthByMillimetre, and the X coordinates do not
        /// enter the result.
        /// </summary>
        public IQuantity Scale
        {
            get
            {
                IQuantity scale = QuantityFactory.NewQuantityWithUnitptPermm(Guid.NewGuid().To32DigitsString());
                // Multiplying by 1.0 makes the division floating-point. With BeginPointY 100,
                // EndPointY 305 and a length of 10, the result is 20.5 rather than an integer 20.
                // A length of 0 gives positive infinity, or NaN when both points share a Y.
                scale.Value.X = Math.Abs((this.EndPointY - this.BeginPointY) * 1.0 / this.LengthByMillimetre);
                return scale;
            }
        }
    }
}
