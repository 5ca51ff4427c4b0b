/*
 * Adapts a profile entity to IProfile by exposing its AssistPoints and CephPoints collections as
 * observable lists. Each list is built on first read from the entity collection and then cached.
 * Its Add and Remove events are written back to the entity collection, while every later read
 * reconciles the cached list with the entity collection in both directions. Assigning either list
 * through the interface throws NotSupportedException.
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
    public class Profile : IProfile
    {
        /// <summary>
        /// Cached lists, null until the first read of the matching interface property; each stays
        /// attached to its change handler for the object's lifetime.
        /// </summary>
        private ObservableCollection<IAssistPoint> assistPoints;
        private ObservableCollection<ICephPoint> cephPoints;

        #region IProfile members

        IList<IAssistPoint> IProfile.AssistPoints
        {
            get
            {
                if (this.assistPoints == null)
                {
                    ObservableCollection<IAssistPoint> oap = new ObservableCollection<IAssistPoint>();
                    foreach (IAssistPoint x in AssistPoints) { oap.Add(x); }
                    // Only Add and Remove reach AssistPoints; a Reset raised by Clear leaves the
                    // entity collection as it was.
                    oap.CollectionChanged += (s, arg) =>
                    {
                        switch (arg.Action)
                        {
                            case NotifyCollectionChangedAction.Add:
                                foreach (var r in arg.NewItems) { AssistPoints.Add(r as AssistPoint); }
                                break;
                            case NotifyCollectionChangedAction.Reset:
                                break;
                            case NotifyCollectionChangedAction.Remove:
                                foreach (var point in arg.OldItems) { AssistPoints.Remove(point as AssistPoint); }
                                break;
                        }
                    };

                    this.assistPoints = oap;
                }
                else
                {
                    // Entity items missing from the cached list are added first, and their Add
                    // events re-add them to AssistPoints, where a HashSet ignores them; list items
                    // no longer in AssistPoints are then removed. ToList snapshots each query
                    // before the list changes. Matching is by reference, and SingleOrDefault
                    // throws if an item appears twice.
                    foreach (var r in AssistPoints.Where(r => this.assistPoints.SingleOrDefault(o => o == r) == null).ToList())
                        this.assistPoints.Add(r);

                    foreach (var r in this.assistPoints.Where(r => AssistPoints.SingleOrDefault(o => o == r) == null).ToList())
                        this.assistPoints.Remove(r);
                }

                return this.assistPoints;
            }
            set => throw new NotSupportedException();
        }

        IList<ICephPoint> IProfile.CephPoints
        {
            get
            {
                if (this.cephPoints == null)
                {
                    ObservableCollection<ICephPoint> ocp = new ObservableCollection<ICephPoint>();
                    foreach (ICephPoint x in CephPoints) { ocp.Add(x); }
                    // Same forwarding as for assist points: Add and Remove go to CephPoints, and
                    // Reset is ignored.
                    ocp.CollectionChanged += (s, arg) =>
                    {
                        switch (arg.Action)
                        {
                            case NotifyCollectionChangedAction.Add:
                                foreach (var r in arg.NewItems) { CephPoints.Add(r as CephPoint); }
                                break;
                            case NotifyCollectionChangedAction.Reset:
                                break;
                            case NotifyCollectionChangedAction.Remove:
                                foreach (var point in arg.OldItems) { CephPoints.Remove(point as CephPoint); }
                                break;
                        }
                    };

                    this.cephPoints = ocp;
                }
                else
                {
                    // Same two-way reconcile as above. Example: CephPoints {P, Q} and list {P, R}
                    // ends as {P, Q}, with R also removed from CephPoints through the Remove
                    // event.
                    foreach (var r in CephPoints.Where(r => this.cephPoints.SingleOrDefault(o => o == r) == null).ToList())
                        this.cephPoints.Add(r);

                    foreach (var r in this.cephPoints.Where(r => CephPoints.SingleOrDefault(o => o == r) == null).ToList())
                        this.cephPoints.Remove(r);
                }

                return this.cephPoints;
            }
            set => throw new NotSupportedException();
        }


        #endregion

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public Profile()
        {
            // Both collections start as empty sets, so a new profile's lists start empty.
            AssistPoints = new HashSet<AssistPoint>();
            CephPoints = new HashSet<CephPoint>();
        }

        public string Id { get; set; }
        public string CephProjectId { get; set; }

        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public virtual ICollection<AssistPoint> AssistPoints { get; set; }
        public virtual CephProject CephProject { get; set; }

        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public virtual ICollection<CephPoint> CephPoints { get; set; }
    }
}
