namespace TelsaDex.DAL_SQLite
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Metadata of one landmark, with the relationship metas it takes part in.
    /// </summary>
    public class PointMeta : TelsaDex.Model.IPointMeta
    {
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public PointMeta()
        {
            // Starts empty so the collection is never null on a new object; CA2214 is suppressed
            // because the virtual property is set here.
            RelationshipMetas = new HashSet<RelationshipMeta>();
        }

        public string Id { get; set; }
        public string Text { get; set; }
        public int GroupId { get; set; }
        public int Sequence { get; set; }
        public string Comment { get; set; }

        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public virtual ICollection<RelationshipMeta> RelationshipMetas { get; set; }
    }
}
