/*
 * Entity row linking a dentition stage and a relation Id to one Quantity and one RelationshipMeta.
 */
namespace TelsaDex.DAL_SQLite
{
    public class ExpectedValue
    {
        public string Id { get; set; }
        public TelsaDex.Model.DentitionStage DentitionStage { get; set; }
        public string RelationId { get; set; }
    
        public virtual Quantity Quantity { get; set; }
        public virtual RelationshipMeta RelationshipMeta1 { get; set; }
    }
}
