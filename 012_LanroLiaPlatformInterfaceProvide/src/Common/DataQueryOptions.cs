using System;
using System.Linq;

using System.Globalization;
using Microsoft.AspNetCore.Http;
using System.Web;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Common
{
	/// <summary>
	/// Query options read from the request query string; of these, only Filter and Top are filled
	/// in by ParseRequest.
	/// </summary>
	public class DataQueryOptions
    {
        /// <summary>
        /// Gets the value for this system query option indicates that the items selected by the request should be
        /// restricted based on the supplied filter(s).
        /// </summary>
        /// <value>The value for this system query option indicates that the items selected by the request should be
        /// restricted based on the supplied filter(s).</value>
        public string Filter { get; internal set; }

        /// <summary>
        /// Gets the value for this system query option indicates that the collection of items of a request should
        /// be sorted in a specific order, either ascending or descending.
        /// </summary>
        /// <value>The value for this system query option indicates that the collection of items of a request should
        /// be sorted in a specific order, either ascending or descending.</value>
        public string OrderBy { get; internal set; }

        /// <summary>
        /// Gets the value for this system query option indicates only the data values requested should
        /// be returned based on a certain index of entries.
        /// </summary>
        /// <value>The value for this system query option indicates only the data values requested should
        /// be returned based on a certain index of entries.</value>
        public int Top { get; internal set; }

        /// <summary>
        /// Gets the value for this system query option indicates only the data values after a certain
        /// number of entries should be returned excluding the amount specified.
        /// </summary>
        /// <value>The value for this system query option indicates only the data values after a certain
        /// number of entries should be returned excluding the amount specified.</value>
        public string Skip { get; internal set; }

        /// <summary>
        /// Gets the value for this system query option indicates that this response should only include
        /// the data values requested based on the property name/Id.
        /// </summary>
        /// <value>The value for this system query option indicates that this response should only include
        /// the data values requested based on the property name/Id.</value>
        public string Select { get; internal set; }

        /// <summary>
        /// Gets the value for this system query option indicates that the response should include
        /// related resources with the associated collection of entries returned.
        /// </summary>
        /// <value>The value for this system query option indicates that the response should include
        /// related resources with the associated collection of entries returned.</value>
        public string Expand { get; internal set; }

        /// <summary>
        /// Parses the request.
        /// </summary>
        /// <returns>The request.</returns>
        /// <param name="request">Request.</param>
        public static DataQueryOptions ParseRequest(HttpRequest request)
        {
            // Key matching is exact and case-sensitive: "filter" and "top" have no "$" prefix,
            // while the "$" options are recognised but ignored.
            var queryParams = HttpUtility.ParseQueryString(request.QueryString.Value);
            var queryOptions = new DataQueryOptions();

            try
            {
                foreach (var key in queryParams.Keys)
                {
                    // When a key repeats, only its first value is used.
                    var value = queryParams.GetValues(key as string)?.FirstOrDefault();

                    switch (key)
                    {
                        case "filter":
                            queryOptions.Filter = value;
                            break;
                        case "top":
                            // Parsed with the invariant culture; a non-numeric value throws and
                            // ends parsing, and keys after it are not read.
                            queryOptions.Top = Convert.ToInt32(value, CultureInfo.InvariantCulture);
                            break;
                        case "$orderby":
                            break;
                        case "$skip":
                            break;
                        case "$select":
                            break;
                        case "$expand":
                            break;
                    }
                }
            }
            catch (Exception)
            {
            }

            return queryOptions;
        }
    }
}
