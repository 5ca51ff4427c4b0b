/*
 * Groups the data repositories for patients, Ceph projects, points, results and related records
 * around one TelsaDexDBEntities context, so all of them share the same change tracker. Each
 * repository property builds its repository on first access and caches it in a field. Commit
 * writes the pending changes from every repository in one SaveChanges call, and DiscardAllChanged
 * rolls tracked changes back instead. Disposing the unit of work disposes the shared context, and
 * repositories already handed out still refer to that disposed context.
 */
using TelsaDex.Model;
using System;
using System.Linq;
using System.Data.Entity;
using TelsaDex.Util;
using TelsaDex.Common;

namespace TelsaDex.DAL_SQLite
{
    public class UnitOfWork: IUnitOfWork
    {
        /// <summary>
        /// Created with the unit of work and owned by it. Every repository below receives this same
        /// instance, which is why a single Commit covers them all.
        /// </summary>
        private TelsaDexDBEntities dbContext = new TelsaDexDBEntities();

        /// <summary>
        /// Backing fields for the lazily built repositories; each stays null until its property is
        /// first read.
        /// </summary>
        private IGenericRepository<IPatient> patientRepository;
        private IGenericRepository<ICephSolution> solutionRepository;
        private IGenericRepository<ICephProject> projectRepository;
        private IGenericRepository<ICephPrototype> prototypeRepository;
        private IGenericRepository<IRelationshipMeta> relationshipMetaRepository;
        private IGenericRepository<ICephPoint> pointRepository;
        private IGenericRepository<IEnviroment> enviromentRepository;
        private IGenericRepository<IClinic> clinicRepository;
        private IGenericRepository<ICephResult> cephResultRepository;
        private IGenericRepository<IProfile> profileRepository;
        private IGenericRepository<IAssistPoint> assistPointRepository;
        /// <summary>
        /// Set by Dispose(bool) so that a repeated Dispose call does not dispose the context again.
        /// </summary>
        private bool disposed;

        public IGenericRepository<IPatient> PatientRepository
        {
            get
            {
                // Built once on first read and then returned from the field, so callers get the
                // same repository object on each later access.
                if (patientRepository == null)
                {
                    patientRepository = new GenericRepository<IPatient, Patient>(dbContext);
                }
                return patientRepository;
            }
        }

        public IGenericRepository<ICephPoint> CephPointRepository
        {

            get
            {
                if (pointRepository == null)
                {
                    // Uses the CephPointRepository type rather than GenericRepository, but is
                    // still given the shared context.
                    pointRepository = new CephPointRepository(dbContext);
                }
                return pointRepository;
            }
        }



        public IGenericRepository<ICephProject> ProjectRepository
        {
            get
            {
                if (projectRepository == null)
                {
                    projectRepository = new GenericRepository<ICephProject, CephProject>(dbContext);
                }
                return projectRepository;
            }
        }


        public IGenericRepository<ICephPrototype> CephPrototypeRepository
        {
            get
            {
                if (prototypeRepository == null)
                {
                    prototypeRepository = new GenericRepository<ICephPrototype, CephPrototype>(dbContext);
                }
                return prototypeRepository;
            }
        }



        public IGenericRepository<ICephSolution> SolutionRepository
        {
            get
            {
                if (solutionRepository == null)
                {
                    solutionRepository = new GenericRepository<ICephSolution, CephSolution>(dbContext);
                }
                return solutionRepository;
            }
        }

        public IGenericRepository<IRelationshipMeta> RelationshipMetaRepository
        {
            get
            {
                if (relationshipMetaRepository == null)
                {
                    relationshipMetaRepository = new GenericRepository<IRelationshipMeta, RelationshipMeta>(dbContext);
                }
                return relationshipMetaRepository;
            }
        }

        public IGenericRepository<IEnviroment> EnviromentRepository
        {
            get
            {
                if (enviromentRepository==null)
                {
                    enviromentRepository = new GenericRepository<IEnviroment, Enviroment>(dbContext);
                }
                return enviromentRepository;
            }
        }

        public IGenericRepository<IClinic> ClinicRepository
        {
            get
            {
                if (clinicRepository==null)
                {
                    clinicRepository = new GenericRepository<IClinic, Clinic>(dbContext);
                }
                return clinicRepository;
            }
        }

        public IGenericRepository<ICephResult> CephResultRepository
        {
            get
            {
                if (cephResultRepository == null)
                {
                    cephResultRepository = new GenericRepository<ICephResult, CephResult>(dbContext);
                }
                return cephResultRepository;
            }
        }

        public IGenericRepository<IProfile> ProfileRepository
        {
            get
            {
                if (profileRepository == null)
                {
                    // Uses the ProfileRepository type rather than GenericRepository, but is still
                    // given the shared context.
                    profileRepository = new ProfileRepository(dbContext);
                }
                return profileRepository;
            }
        }

        public IGenericRepository<IAssistPoint> AssistRepository
        {
            get
            {
                if (assistPointRepository == null)
                {
                    assistPointRepository = new GenericRepository<IAssistPoint, AssistPoint>(dbContext);
                }
                return assistPointRepository;
            }
        }



        /// <summary>
        /// Standard dispose pattern: the context is disposed only when this is called with
        /// disposing true, which is the path taken from the public Dispose. With false, nothing is
        /// released.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            
            if (!this.disposed)
            {
                if (disposing)
                {
                    dbContext.Dispose();
                }
            }
            this.disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            // Tells the garbage collector not to run a finalizer for this object, since its
            // resources are already released.
            GC.SuppressFinalize(this);
        }

        public void Commit()
        {
            try
            {
                // Persists every Added, Modified and Deleted entity tracked by the shared context,
                // whichever repository made the change.
                dbContext.SaveChanges();
            }
            catch (Exception e)
            {
                throw (e);
            }
        }

        /// <summary>
        /// Reverts every tracked entity that is not Unchanged, so a following Commit has nothing
        /// left to save.
        /// </summary>
        public void DiscardAllChanged()
        {
            // ToList takes a snapshot first because the loop changes entry states. Without it, the
            // tracker's entries would change while they are being enumerated.
            var changed = dbContext.ChangeTracker.Entries()
                .Where(x => x.State != EntityState.Unchanged).ToList();

            foreach (var entry in changed)
            {
                switch (entry.State)
                {
                    case EntityState.Modified:
                        // Copies the original values back into the current ones and marks the
                        // entry Unchanged. Reload then fetches the row from the database, so the
                        // entity also reflects changes saved elsewhere.
                        entry.CurrentValues.SetValues(entry.OriginalValues);
                        entry.State = EntityState.Unchanged;
                        entry.Reload();
                        break;
                    case EntityState.Added:
                        // A new entity has no database row to restore, so it is simply detached
                        // and no longer tracked by the context.
                        entry.State = EntityState.Detached;
                        break;
                    case EntityState.Deleted:
                        // Marking the entry Unchanged cancels the pending delete, and Reload then
                        // refreshes its values from the database.
                        entry.State = EntityState.Unchanged;
                        entry.Reload();
                        break;
                }
            }
        }
    }
}
