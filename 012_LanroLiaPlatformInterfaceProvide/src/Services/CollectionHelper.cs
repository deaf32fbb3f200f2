using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Extensions;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Services
{
    // Appliance 2.1 Business Logic: Editable

    #region Class CollectionHelper

    /// <summary>
    /// Class provides methods which help work with collections.
    /// </summary>
    internal static class CollectionHelper
    {
        // Appliance 2.1 Business Logic: Editable

        #region Fields

        // Appliance 2.1 Business Logic: Editable

        private static ILogger _logger = LogManager.GetCurrentClassLogger();

        #endregion

        #region Methods

        // Appliance 2.1 Business Logic: Editable

        /// <summary>
        /// Gets the ordered collection.
        /// </summary>
        /// <param name="memberName">The member name.</param>
        /// <param name="ascending">Direction of sorting (true - ascending, false - descending).</param>
        /// <param name="collection">The collection.</param>
        /// <returns>Sorted collection.</returns>
        public static IReadOnlyCollection<T> GetCollectionOrderBy<T>(string memberName, bool ascending, IReadOnlyCollection<T> collection)
        {
            // Appliance 2.1 Business Logic: Editable
            if (collection == null)
            {
                // A null input is treated as empty, so callers always get a non-null collection
                // back.
                collection = new List<T>();
            }

            // No sort field means the input is returned unchanged, in its original order.
            if (string.IsNullOrEmpty(memberName))
            {
                return collection;
            }

            try
            {
                // OrderBy here is the string-keyed extension, which resolves the member by name at
                // run time; ToList materializes the result so the sorted copy is independent of
                // the query.
                return collection.AsQueryable().OrderBy(memberName, ascending).ToList();
            }
            catch (ArgumentException)
            {
                // An unknown member name is logged and the unsorted input is returned instead of
                // failing the request.
                _logger?.Error($"Repository: Sort field '{memberName}' isn't find.");
                return collection;
            }
        }

        #endregion
    }

    #endregion
}
