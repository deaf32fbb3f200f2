/*
 * Extends the base view lookup with "/wwwroot/{0}.html" so views can also resolve to static HTML
 * under wwwroot. Union drops duplicates and keeps the base locations first.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc.Razor;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService;

public class ViewsLocator : LanroLia.Common.InterfaceProvider.Rest.ViewsLocator
{
    public override IEnumerable<string> ExpandViewLocations(ViewLocationExpanderContext context, IEnumerable<string> viewLocations)
    {
        var result = base.ExpandViewLocations(context, viewLocations);
        return result.Union(new[] { "/wwwroot/{0}.html" });
    }
}
