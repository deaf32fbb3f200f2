/*
 * Builds a query-options object from the request's query string. Each key is matched exactly and
 * case-sensitively, and only "filter" and "top" set a property. Every other key leaves the object
 * unchanged. Any exception during parsing is swallowed, so the caller always gets an object,
 * possibly partly filled.
 */
namespace LanroLia.Common.InterfaceProvider.Rest
{
    using Microsoft.AspNetCore.Http;
    using System;
    using System.Collections.Specialized;
    using System.Globalization;
    using System.Linq;
    using System.Web;

    public class DataQueryOptions
    {
        public string Filter { get; internal set; }
        public string OrderBy { get; internal set; }
        /// <summary>
        /// Stays 0 when "top" is absent or has no value.
        /// </summary>
        public int Top { get; internal set; }
        public string Skip { get; internal set; }
        public string Select { get; internal set; }
        public string Expand { get; internal set; }


        public static DataQueryOptions ParseRequest(HttpRequest request)
        {
            var parameters = HttpUtility.ParseQueryString(request.QueryString.Value);
            DataQueryOptions options = new DataQueryOptions();

            try
            {
                foreach (var key in parameters.Keys)
                {
                    // Repeated keys produce several values and only the first is used:
                    // "?top=5&top=9" gives Top = 5.
                    var value = ((NameValueCollection)parameters).GetValues(key?.ToString());
                    var qValue = value?.FirstOrDefault();

                    switch (key)
                    {
                        case "filter":
                            options.Filter = qValue;
                            break;
                        case "top":
                            // A null value converts to 0. A non-numeric value such as "abc" throws
                            // FormatException, which ends the loop, so keys after it are not read.
                            options.Top = Convert.ToInt32(qValue, CultureInfo.InvariantCulture);
                            break;
                        case "$orderby":
                            break;
                        case "$skip":
                            break;
                        case "$select":
                            break;
                        case "$expand":
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception)
            {

            }
            return options;
        }
    }
}
