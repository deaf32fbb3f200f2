/*
 * Concrete web socket handler that keeps the base class's connection tracking and sending but
 * discards every message it receives.
 */
using System.Net.WebSockets;
using System.Threading.Tasks;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.WebSockets
{
  public class MessageWebSocketHandler : WebSocketHandler
  {
    public MessageWebSocketHandler(WebSocketConnectionManager webSocketConnectionManager) : base(webSocketConnectionManager)
    {

    }

    /// <summary>
    /// Incoming data is ignored, and a completed task is returned at once.
    /// </summary>
    public override Task ReceiveAsync(WebSocket socket, WebSocketReceiveResult result, byte[] buffer)
    {
      return Task.CompletedTask;
    }

  }
}
