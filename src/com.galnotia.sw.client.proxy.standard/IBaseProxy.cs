/*
 * Declares the contract for a per-entity data proxy: reads by id, by plain or LINQ filter, single
 * and list results, untyped queries, and add, remove and update for one entity or a list, with
 * writes returning a success flag.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using com.galnotia.sw.model;
using com.galnotia.sw.client.proxy.standard.core.data;
using System.Linq.Expressions;

#pragma warning disable 1591

namespace com.galnotia.sw.client.proxy.standard
{
    public interface IBaseProxy<T> where T : BaseClass, new()
    {
        Task<T> GetByIdAsync(Guid Id);

        Task<IList<T>> GetAllAsync();

        Task<IList<T>> GetAsync(model.core.data.Expression Expression);

        /// <summary>
        /// C# takes optional defaults from the declared type of the call, so omitting Page and
        /// PageSize through this interface passes -1, while calling BaseProxy directly passes 0.
        /// </summary>
        Task<IList<T>> GetAsync(Expression<Func<T, bool>> Expression, int Page = -1, int PageSize = -1);

        Task<T> GetOneAsync(model.core.data.Expression Expression);

        Task<T> GetOneAsync(Expression<Func<T, bool>> Expression);

        Task<Object> GetQueryAsync(model.core.data.Expression Expression);

        Task<Object> GetQueryAsync(Expression<Func<T, bool>> Expression);

        Task<bool> AddAsync(T Entity);

        Task<bool> AddRangeAsync(IList<T> Entitys);

        Task<bool> RemoveAsync(model.core.data.Expression Expression);

        Task<bool> RemoveAsync(Expression<Func<T, bool>> Expression);

        Task<bool> RemoveByIdAsync(Guid Id);

        Task<bool> RemoveRangeAsync(IList<T> Entitys);

        Task<bool> RemoveAllAsync();

        Task<bool> UpdateAsync(T Entity);

        Task<bool> UpdateRangeAsync(IList<T> Entitys);
    }
}
