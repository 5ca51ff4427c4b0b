/*
 * Adapts a relationship definition entity to the model interfaces. Points and Prototypes are
 * observable lists built on first read from PointMetas and CephPrototypes and then cached. Their
 * Add, Remove and Reset events are written back to the entity collections, and each later read
 * reconciles the cached list with the entity collection. GetExpectedValue looks up the quantity
 * recorded for a dentition stage.
 */
using TelsaDex.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace TelsaDex.DAL_SQLite
{
    public class RelationshipMeta : IRelationshipMeta, IRelationshipMetaSummary
    {
        /// <summary>
        /// Model-facing list kept in step with PointMetas; a Reset (Clear) clears the database
        /// collection.
        /// </summary>
        public IList<IPointMeta> Points
        {
            get
            {
                if (points == null)
                {
                    ObservableCollection<IPointMeta> pps = new ObservableCollection<IPointMeta>();
                    foreach (IPointMeta x in PointMetas) { pps.Add(x); }
                    // Items are passed through as PointMeta; Replace and Move actions are not
                    // forwarded.
                    pps.CollectionChanged += (s, arg) =>
                    {
                        switch (arg.Action)
                        {
                            case NotifyCollectionChangedAction.Add:
                                foreach (var r in arg.NewItems) { PointMetas.Add(r as PointMeta); }
                                break;
                            case NotifyCollectionChangedAction.Reset:
                                PointMetas.Clear();
                                break;
                            case NotifyCollectionChangedAction.Remove:
                                foreach (var point in arg.OldItems) { PointMetas.Remove(point as PointMeta); }
                                break;
                        }
                    };

                    this.points = pps;
                }
                else
                {
                    // Items in PointMetas but not in the list are added, and the Add event re-adds
                    // them to PointMetas, where the constructor's HashSet ignores them; list items
                    // missing from PointMetas are then removed. ToList takes a snapshot so the
                    // list can change during the loop, and SingleOrDefault throws if an item is
                    // listed twice.
                    foreach (var r in PointMetas.Where(r => points.SingleOrDefault(o => o == r) == null).ToList())
                        points.Add(r);

                    foreach (var r in points.Where(r => PointMetas.SingleOrDefault(o => o == r) == null).ToList())
                        points.Remove(r);
                }

                return this.points;
            }
        }

        public IList<ICephPrototype> Prototypes
        {
            get
            {
                if (prototypes == null)
                {
                    ObservableCollection<ICephPrototype> cps = new ObservableCollection<ICephPrototype>();
                    foreach (ICephPrototype x in CephPrototypes) { cps.Add(x); }
                    cps.CollectionChanged += (s, arg) =>
                    {
                        switch (arg.Action)
                        {
                            case NotifyCollectionChangedAction.Add:
                                foreach (var r in arg.NewItems) { CephPrototypes.Add(r as CephPrototype); }
                                break;
                            // Unlike Patient and Profile, a Reset here clears CephPrototypes, so
                            // Clear on the list empties the entity collection too.
                            case NotifyCollectionChangedAction.Reset:
                                CephPrototypes.Clear();
                                break;
                            case NotifyCollectionChangedAction.Remove:
                                foreach (var prototype in arg.OldItems) { CephPrototypes.Remove(prototype as CephPrototype); }
                                break;
                        }
                    };

                    this.prototypes = cps;
                }
                else
                {
                    // Same reconcile as Points. Example: CephPrototypes {A} and list {A, B} leaves
                    // list {A}; B's Remove event also removes it from CephPrototypes, where it is
                    // already absent.
                    foreach (var r in CephPrototypes.Where(r => prototypes.SingleOrDefault(o => o == r) == null).ToList())
                        prototypes.Add(r);

                    foreach (var r in prototypes.Where(r => CephPrototypes.SingleOrDefault(o => o == r) == null).ToList())
                        prototypes.Remove(r);
                }


                return this.prototypes;
            }
        }


        /// <summary>
        /// Returns the quantity of the first expected value whose stage matches, or null when none
        /// does; if several match, the one returned depends on the enumeration order of
        /// ExpectedValues.
        /// </summary>
        public TelsaDex.Common.PhysicalQuantity.IQuantity GetExpectedValue(DentitionStage stage)
        {
            var e = ExpectedValues.FirstOrDefault(r => r.DentitionStage == stage);
            if(e!=null)
                return e.Quantity;
            return null;
        }

        CephArithmetic IRelationshipMeta.Operation { get => this.Operation; set => this.Operation = value; }

        /// <summary>
        /// Caches for the Points and Prototypes lists, null until first read.
        /// </summary>
        private ObservableCollection<IPointMeta> points;
        private ObservableCollection<ICephPrototype> prototypes;

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public RelationshipMeta()
        {
            // With these empty sets a new object's lists start empty and GetExpectedValue returns
            // null.
            CephPrototypes = new HashSet<CephPrototype>();
            PointMetas = new HashSet<PointMeta>();
            ExpectedValues = new HashSet<ExpectedValue>();
        }

        public string Id { get; set; }
        public string Text { get; set; }
        public CephArithmetic Operation { get; set; }
        public int Sequence { get; set; }
        public string Comment { get; set; }

        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public virtual ICollection<CephPrototype> CephPrototypes { get; set; }

        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public virtual ICollection<PointMeta> PointMetas { get; set; }

        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public virtual ICollection<ExpectedValue> ExpectedValues { get; set; }
    }
}
