/*
 * Generic repository over an entity class. It looks items up by an id of type object, reads all or
 * filtered items in async or sync form, adds asynchronously, and updates or deletes one or many
 * items synchronously.
 */
using System.Linq.Expressions;

namespace LanroLia.Storage.Management.DataProviders;

public interface IRepository<T> where T : class
{
    Task<T> GetByIdAsync(object id);
    Task<IEnumerable<T>> GetAllAsync();
    Task<IEnumerable<T>> GetAllAsync(Expression<Func<T, bool>> filter);
    IEnumerable<T> GetAll();
    Task AddAsync(T entity);
    void Update(T entity);
    void Delete(T entity);
    void Delete(T[] entity);
}
