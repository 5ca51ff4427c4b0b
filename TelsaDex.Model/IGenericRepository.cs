/*
 * Generic persistence contract for one entity type. The class constraint lets FindById and
 * FirstOrDefault return null.
 */
using System;
using System.Collections.Generic;

namespace TelsaDex.Model
{
    public interface IGenericRepository<TEntity> where TEntity : class
    {
        /// <summary>
        /// The predicates are delegates, not expression trees, so they run against entity objects.
        /// </summary>
        IEnumerable<TEntity> FindWith(IEnumerable<Func<TEntity, bool>> predicates);

        IEnumerable<TEntity> FindAll();

        TEntity FindById(string id);

        void Insert(TEntity entity);

        void Update(TEntity entity);

        void Remove(TEntity entity);

        TEntity FirstOrDefault();

        void Refresh(TEntity entity);
    }
}
