using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;

namespace PELBETOR.Data
{
    /// <summary>
    /// Reads and changes one entity set of a unit of work's context. Changes reach the database
    /// only on IUnitOfWork.Save; Sql runs at once.
    /// </summary>
    public class GenericRepository<TEntity> where TEntity : class
    {
        private readonly PELBETORDbEntities context;
        private readonly DbSet<TEntity> dbSet;

        public GenericRepository(PELBETORDbEntities context)
        {
            this.context = context;
            this.dbSet = context.Set<TEntity>();
        }

        /// <summary>
        /// Filters, includes the comma-separated navigation properties and orders the rows, and
        /// reads them at once.
        /// </summary>
        public IEnumerable<TEntity> Get(
            Expression<Func<TEntity, bool>> filter = null,
            Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> orderBy = null,
            string includeProperties = "")
        {
            return GetQuery(filter, orderBy, includeProperties).ToList();
        }

        /// <summary>
        /// As Get, but the query is left for the caller to refine before it runs.
        /// </summary>
        public IQueryable<TEntity> GetQuery(
            Expression<Func<TEntity, bool>> filter = null,
            Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> orderBy = null,
            string includeProperties = "")
        {
            IQueryable<TEntity> query = dbSet;
            if (filter != null)
            {
                query = query.Where(filter);
            }
            foreach (var includeProperty in (includeProperties ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                query = query.Include(includeProperty.Trim());
            }
            return orderBy != null ? orderBy(query) : query;
        }

        public TEntity FindById(object id)
        {
            return dbSet.Find(id);
        }

        public int Count()
        {
            return dbSet.Count();
        }

        public void Insert(TEntity entity)
        {
            dbSet.Add(entity);
        }

        public void Update(TEntity entity)
        {
            dbSet.Attach(entity);
            context.Entry(entity).State = EntityState.Modified;
        }

        public void Delete(TEntity entity)
        {
            if (context.Entry(entity).State == EntityState.Detached)
            {
                dbSet.Attach(entity);
            }
            dbSet.Remove(entity);
        }

        /// <summary>
        /// Runs the SQL text as it is and returns the number of rows it changed.
        /// </summary>
        public int Sql(string sql)
        {
            return context.Database.ExecuteSqlCommand(sql);
        }
    }
}
