using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using LanroLia.DTO;

namespace LanroLia.Common.Storage
{
    /// <summary>
    /// A store of DTOs keyed by their Uid.
    /// </summary>
    public interface IPersistStorage
    {
        void SaveObject(DtoBase dtoObject);

        void UpdateObject(DtoBase dtoObject);

        /// <summary>
        /// Null when nothing is stored under the uid.
        /// </summary>
        T LoadObject<T>(string dtoUid) where T : DtoBase;

        List<T> LoadObjects<T>() where T : DtoBase;

        List<T> LoadObjects<T>(Expression<Func<T, bool>> whereFilter = null, Expression<Func<T, object>> orderByAscExpression = null,
            Expression<Func<T, object>> orderByDescExpression = null, int take = 0, int skip = 0) where T : DtoBase;

        void RemoveObject<T>(string dtoUid) where T : DtoBase;
    }
}
