using System;
using System.ComponentModel.DataAnnotations;
using LanroLia.Common;
using LanroLia.Common.Data.Model;
using LanroLia.Common.InterfaceProvider.Rest.Controllers;
using LanroLia.Common.InterfaceProvider.Rest.DataServices;
using LanroLia.Telegraf.MetricsStore.InterfaceProvider.DataServices;
using LanroLia.Telegraf.MetricsStore.InterfaceProvider.Models;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace LanroLia.Telegraf.MetricsStore.InterfaceProvider.Controllers;

[ApiController]
[Route("api/v1/metrics")]
public class MetricsController : ModelController<IMetricService>
{
	/// <summary>
	/// Passes a service root built from null to the base controller.
	/// </summary>
	public MetricsController(IPlatform platform, IDataServiceRepository repository) : base(platform, repository, new ServiceRoot(null))
	{
	}

	/// <summary>
	/// Saves the specified metrics in metrics store.
	/// </summary>
	/// <param name="saveMetricsRequest">The HTTP request message with the metrics to save.</param>
	/// <response code="200">OK.</response>
	/// <response code="400">Bad request.</response>
	/// <response code="500">Server failed to handle the request.</response>
	[HttpPost]
	[Produces("application/json")]
	[ProducesResponseType(typeof(string), StatusCodes.Status200OK)]
	[ProducesResponseType(typeof(string), StatusCodes.Status400BadRequest)]
	[ProducesResponseType(typeof(string), StatusCodes.Status500InternalServerError)]
	public IActionResult SaveMetrics([FromBody, Required] SaveTelegrafMetricsRequest saveMetricsRequest)
	{
		// Any failure from the service, including errors already logged below, is reported to the
		// caller as status 500 with only the exception message.
		try
		{
			Service.SaveMetrics(saveMetricsRequest);
			return Ok();
		}
		catch (Exception e)
		{
			return StatusCode(StatusCodes.Status500InternalServerError, e.Message);
		}
	}
}
