/*
 * Registers the web socket services and mounts the web socket middleware with a given handler on a
 * path.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.WebSockets
{
  public static class ApplicationWebSocketsExtension
  {
    public static IApplicationBuilder MapWebSocketManager(this IApplicationBuilder app, PathString path, WebSocketHandler handler)
    {
      // Map branches the pipeline for requests whose path starts with path; the handler is passed
      // to the middleware's constructor.
      return app.Map(path, (_app) => _app.UseMiddleware<WebSocketsMiddleware>(handler));
    }

    public static IServiceCollection AddWebSocketManager(this IServiceCollection services)
    {
      services.AddTransient<WebSocketConnectionManager>();
      // The handler is a singleton, so the transient connection manager it receives is resolved
      // once and kept for the application's lifetime.
      services.AddSingleton<MessageWebSocketHandler>();
      return services;
    }
  }
}
