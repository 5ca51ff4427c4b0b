/*
 * Exposes Entity Framework 6 entities of type TEntity to callers as the interface type BaseType,
 * reading and writing through one DbSet taken from the context passed in. Write methods only stage
 * Added, Deleted or Modified states in that context; nothing here calls SaveChanges, so changes
 * reach the database only when the shared context is saved. Refresh reloads an entity from the
 * store and then resets its loaded collections, using the object-space metadata found by
 * GetNavigationProperties.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure;
using System.Linq;
using TelsaDex.Model;

namespace TelsaDex.DAL_SQLite
{
    public class GenericRepository<BaseType, TEntity> : IGenericRepository<BaseType>
        where BaseType : class
        where TEntity : class, BaseType
    {
        #region Constructors

        public GenericRepository(TelsaDexDBEntities context)
        {
            dbContext = context;
            dbSet = context.Set<TEntity>();
        }

        #endregion

        #region Public

        public virtual IEnumerable<BaseType> FindAll()
        {
            // Returns the set itself, so each enumeration runs a new query, and LINQ applied to
            // the IEnumerable result runs in memory.
            return dbSet;
        }

        public virtual BaseType FindById(string id)
        {
            // Find returns an instance the context already tracks without querying, otherwise
            // queries by key; null when no row matches.
            return dbSet.Find(id);
        }

        public virtual void Insert(BaseType entity)
        {
            // An object that is not a TEntity becomes null here.
            var e = entity as TEntity;
            dbSet.Add(e);
        }

        public virtual void Remove(BaseType entity)
        {
            var e = entity as TEntity;
            // Attaching first lets Remove mark an entity built by hand or loaded elsewhere as
            // Deleted.
            if (dbContext.Entry(e).State == EntityState.Detached)
            {
                dbSet.Attach(e);
            }

            dbSet.Remove(e);
        }

        public virtual void Update(BaseType entity)
        {
            var e = entity as TEntity;

            // State is read before attaching, so a detached entity is attached and then marked
            // Modified below.
            var state = dbContext.Entry(e).State;

            if (state == EntityState.Detached)
            {
                dbSet.Attach(e);
            }

            // An Added entity stays Added; marking it Modified would make the save update a row
            // never inserted.
            if (state == EntityState.Added)
            {
                return;
            }

            // Marks every property modified; an Unchanged, Modified or Deleted entity all end up
            // Modified.
            dbContext.Entry(e).State = EntityState.Modified;
        }

        public virtual BaseType FirstOrDefault()
        {
            return dbSet.FirstOrDefault();
        }

        public IEnumerable<BaseType> FindWith(IEnumerable<Func<BaseType, bool>> predicates)
        {
            // The predicates are delegates, not expressions, so this is Enumerable.Where: every
            // row is loaded and filtered in memory, and the filters combine as AND. An empty
            // sequence throws InvalidOperationException from First.
            IEnumerable<BaseType> result = dbSet.Where(predicates.First());
            foreach (var predicate in predicates.Skip(1))
            {
                result = result.Where(predicate);
            }
            return result;
        }

        public void Refresh(BaseType entity)
        {
            // The StoreWins refresh below overwrites the entity's scalar values with the database
            // row, discarding unsaved local changes.
            var e = entity as TEntity;
            ((IObjectContextAdapter)dbContext).ObjectContext.Refresh(System.Data.Entity.Core.Objects.RefreshMode.StoreWins, e);
            var entry = dbContext.Entry(entity);
            if (entry == null) return;
            // Only collection navigations are handled; reference navigations are left as they are.
            foreach (var property in GetNavigationProperties(dbContext, entity.GetType()))
            {
                // is a collection
                if (property.ToEndMember.RelationshipMultiplicity >=
                    RelationshipMultiplicity.Many)
                {
                    var collection = entry.Collection(property.Name);

                    IList<object> values = new List<object>();
                    // Unloaded collections are skipped. A loaded, non-empty collection has its
                    // items detached so the context stops tracking them; a loaded but empty one is
                    // loaded again to pick up rows added in the store.
                    if (collection.IsLoaded)
                    {
                        foreach (var item in collection.CurrentValue as System.Collections.IEnumerable)
                        {
                            values.Add(item);
                        }
                        if (values.Count > 0)
                        {
                            foreach (var value in values)
                            {
                                dbContext.Entry(value).State = EntityState.Detached;
                            }
                            continue;
                        }

                        collection.Load();


                    }
                }
            }
        }
        #endregion

        #region Private
        /// <summary>
        /// Strips a proxy type to its entity type, then matches object-space metadata by simple
        /// name only; empty when the type is not in the loaded metadata.
        /// </summary>
        private static IEnumerable<NavigationProperty> GetNavigationProperties(
            System.Data.Entity.DbContext context,
            System.Type type)
        {
            System.Data.Entity.Core.Objects.ObjectContext octx = ((IObjectContextAdapter)context).ObjectContext;
            System.Type entityType = System.Data.Entity.Core.Objects.ObjectContext.GetObjectType(type);
            EntityType metadata =
                octx.MetadataWorkspace.GetItems(DataSpace.OSpace).OfType<EntityType>()
                    .FirstOrDefault(et => et.Name == entityType.Name);

            if (metadata == null)
            {
                // object not in context
                return Enumerable.Empty<NavigationProperty>();
            }

            return metadata.NavigationProperties;
        }
        #endregion

        #region Fields

        /// <summary>
        /// Internal so subclasses such as ProfileRepository can reach the typed sets; the
        /// repository neither creates nor disposes the context.
        /// </summary>
        internal TelsaDexDBEntities dbContext;
        internal DbSet<TEntity> dbSet;

        #endregion
    }
}
