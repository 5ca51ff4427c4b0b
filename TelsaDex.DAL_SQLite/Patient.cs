/*
 * Wraps a patient database entity so it can be used through the model's patient interfaces. The
 * public Solutions list is an observable copy of the CephSolutions collection, built on first read
 * and then cached. Its Add and Remove events are forwarded into CephSolutions, and each later read
 * reconciles the copy with CephSolutions in both directions. The summary view returns new objects
 * that carry only Id and Name.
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
    public class Patient : IPatient, IPatientSummary
    {
        #region IPatient members

        public IList<ICephSolution> Solutions
        {
            get
            {
                if (solutions == null)
                {
                    ObservableCollection<ICephSolution> ss = new ObservableCollection<ICephSolution>();
                    foreach (ICephSolution s in CephSolutions) { ss.Add(s); }
                    // Only Add and Remove are pushed into CephSolutions; a Reset, as raised by
                    // Clear, leaves CephSolutions unchanged, and Replace or Move actions are not
                    // forwarded.
                    ss.CollectionChanged += (s, arg) =>
                    {
                        switch (arg.Action)
                        {
                            case NotifyCollectionChangedAction.Add:
                                foreach (var r in arg.NewItems) { CephSolutions.Add(r as CephSolution); }
                                break;
                            case NotifyCollectionChangedAction.Reset:
                                break;
                            case NotifyCollectionChangedAction.Remove:
                                foreach (var cs in arg.OldItems) { CephSolutions.Remove(cs as CephSolution); }
                                break;
                        }
                    };

                    this.solutions = ss;
                }
                else
                {
                    // Membership is checked by reference. Example: CephSolutions {A, B} and list
                    // {A, C} gives B added, whose Add event re-adds B to CephSolutions where the
                    // constructor's HashSet ignores it, and C removed.
                    foreach (var r in CephSolutions.Where(r => solutions.SingleOrDefault(o => o == r) == null).ToList())
                        solutions.Add(r);

                    foreach (var r in solutions.Where(r => CephSolutions.SingleOrDefault(o => o == r) == null).ToList())
                        solutions.Remove(r);

                }

                return this.solutions;
            }
        }

        /// <summary>
        /// Each item is cast to CephSolution, so an entry of another ICephSolution type throws.
        /// </summary>
        IList<ICephSolutionSummary> IPatientSummary.Solutions
        {
            get
            {
                var summaries = new List<ICephSolutionSummary>();
                foreach (CephSolution s in Solutions) { summaries.Add(new CephSolution { Id = s.Id, Name = s.Name }); }
                return summaries;
            }
        }

        private ObservableCollection<ICephSolution> solutions;

        TelphoneType IPatient.TelType { get => TelType; set => TelType = value; }

        /// <summary>
        /// A null Sex reads as the enum's default value.
        /// </summary>
        Sex IPatient.Sex { get => this.Sex.GetValueOrDefault(); set => this.Sex = value; }

        #endregion

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public Patient()
        {
            CephSolutions = new HashSet<CephSolution>();
        }

        public string Id { get; set; }
        public string Name { get; set; }
        public int? Age { get; set; }
        public string Telephone { get; set; }
        public TelphoneType TelType { get; set; }
        public Sex? Sex { get; set; }
        public string Memo { get; set; }

        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public virtual ICollection<CephSolution> CephSolutions { get; set; }
    }
}
