/*
 * Declares the asynchronous write operations a repository offers for one entity type; each returns
 * a count of affected rows.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Elvevo.Cloud.Data.Interface
{
    public interface IRepository<T> where T : class
    {
        Task<int> InsertAsync(params T[] entities);

        Task<int> DeleteAsync(T entity);

        Task<int> DeleteAsync(Expression<Func<T, bool>> expression);

        Task<int> UpdateAsync(T entity);

        Task<int> InsertBulkAsync(params T[] entities);
    }
}
