/*
 * Resource filter attribute that strips the form and jQuery form value provider factories before
 * model binding, so MVC does not read the request body as form values for the marked action or
 * controller.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanroLia.Platform.InterfaceProvider.LicenseManager.WebService.Attrributes
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
	public class DisableFormValueModelBindingAttribute : Attribute, IResourceFilter
	{
		public void OnResourceExecuting(ResourceExecutingContext context)
		{
			var factory = context.ValueProviderFactories
				.OfType<FormValueProviderFactory>()
				.FirstOrDefault();
			if (factory != null)
			{
				// Only the first matching factory of each kind is removed.
				context.ValueProviderFactories.Remove(factory);
			}

			var jqueryFactory = context.ValueProviderFactories
				.OfType<JQueryFormValueProviderFactory>()
				.FirstOrDefault();
			if (jqueryFactory != null)
			{
				context.ValueProviderFactories.Remove(jqueryFactory);
			}
		}

		public void OnResourceExecuted(ResourceExecutedContext context)
		{
		}

	}
}
