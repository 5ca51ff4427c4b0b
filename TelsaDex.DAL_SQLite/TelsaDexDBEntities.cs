/*
 * Entity Framework 6 context that the repositories share, listing one DbSet per table they query
 * or change.
 */
namespace TelsaDex.DAL_SQLite
{
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    
    /// <summary>
    /// Connection and model come from the configuration entry named TelsaDexDBEntities, not from
    /// the classes here.
    /// </summary>
    public class TelsaDexDBEntities : DbContext
    {
        /// <summary>
        /// The name= form makes EF fail when the configuration lacks that entry instead of falling
        /// back to a database created by convention.
        /// </summary>
        public TelsaDexDBEntities()
            : base("name=TelsaDexDBEntities")
        {
        }
    
        /// <summary>
        /// EF calls this only when it would build the model by Code First convention; throwing
        /// stops that, so the model must come from the metadata the named entry points to.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            throw new UnintentionalCodeFirstException();
        }
    
        /// <summary>
        /// DbContext fills each public settable DbSet property during construction, so these are
        /// set once the constructor returns.
        /// </summary>
        public virtual DbSet<CephImage> CephImages { get; set; }
        public virtual DbSet<CephProject> CephProjects { get; set; }
        public virtual DbSet<CephPrototype> CephPrototypes { get; set; }
        public virtual DbSet<CephResult> CephResults { get; set; }
        public virtual DbSet<CephSolution> CephSolutions { get; set; }
        public virtual DbSet<Clinic> Clinics { get; set; }
        public virtual DbSet<ConversionFactor> ConversionFactors { get; set; }
        public virtual DbSet<Dimension> Dimensions { get; set; }
        public virtual DbSet<Enviroment> Enviroments { get; set; }
        public virtual DbSet<ExpectedValue> ExpectedValues { get; set; }
        public virtual DbSet<Offset> Offsets { get; set; }
        public virtual DbSet<Patient> Patients { get; set; }
        /// <summary>
        /// Singular set name; the repositories use it as Physical2DPoint.
        /// </summary>
        public virtual DbSet<Physical2DPoint> Physical2DPoint { get; set; }
        public virtual DbSet<PointMeta> PointMetas { get; set; }
        public virtual DbSet<RelationshipMeta> RelationshipMetas { get; set; }
        public virtual DbSet<ImageToSIMapper> ImageToSIMappers { get; set; }
        public virtual DbSet<Quantity> Quantities { get; set; }
        public virtual DbSet<Unit> Units { get; set; }
        public virtual DbSet<UReal> UReals { get; set; }
        public virtual DbSet<AssistPoint> AssistPoints { get; set; }
        public virtual DbSet<Profile> Profiles { get; set; }
        public virtual DbSet<CephPoint> CephPoints { get; set; }
    }
}
