namespace LanroLia.Common.InterfaceProvider.Rest
{
    using Microsoft.AspNetCore.Mvc.Razor;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Finds all cshtml pages with controller's "Views" folder
    /// </summary>
    public class ViewsLocator : IViewLocationExpander
    {
        /// <summary>
        /// Implement this method to add values to be consumed later in ExpandViewLocations
        /// </summary>
        public void PopulateValues(ViewLocationExpanderContext context)
        {
        }

        /// <summary>
        /// Exapnd specific controller's all memebrs "View" to "WebService/Views"
        /// </summary>
        public virtual IEnumerable<string> ExpandViewLocations(ViewLocationExpanderContext context, IEnumerable<string> viewLocations)
        {
            // Rewrites each default path, for example "/Views/{1}/{0}.cshtml" becomes
            // "/WebService/Views/{1}/{0}.cshtml". The original locations are dropped rather than
            // kept alongside.
            return viewLocations.Select(f => f.Replace("/Views/", "/WebService/Views/"));
        }
    }
}
