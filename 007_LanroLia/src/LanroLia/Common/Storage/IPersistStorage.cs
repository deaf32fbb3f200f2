/*
 * Extends the storage contract with an async removal whose query filter also receives a TContext
 * instance.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using LanroLia.DTO;

namespace LanroLia.Common.Storage
{
    public interface IPersistStorage<TContext> : IPersistStorage
    {
        /// <summary>
        /// The filter narrows an IQueryable&lt;T&gt;, and T must derive from DtoBase&lt;T2&gt;.
        /// </summary>
        Task<int> RemoveAsync<T, T2>(Expression<Func<TContext, IQueryable<T>, IQueryable<T>>> filter) where T : DtoBase<T2>;
    }
}
