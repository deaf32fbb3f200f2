/*
 * Base for web socket handlers. Connecting and disconnecting add and remove sockets in a shared
 * connection manager. The send methods push UTF-8 text frames to one socket, to a socket looked up
 * by id, or to every tracked socket. Subclasses supply only the handling of received data.
 */
using System;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using LanroLia.Common.Data.Model;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.WebSockets
{

  public abstract class WebSocketHandler
  {
    protected WebSocketConnectionManager WebSocketConnectionManager { get; set; }


    public WebSocketHandler(WebSocketConnectionManager webSocketConnectionManager)
    {
      WebSocketConnectionManager = webSocketConnectionManager;
    }

    public virtual void OnConnected(WebSocket socket)
    {
      WebSocketConnectionManager.AddSocket(socket);
    }

    public virtual async Task OnDisconnected(WebSocket socket)
    {
      await WebSocketConnectionManager.RemoveSocket(socket);
    }

    public async Task SendMessageAsync(WebSocket socket, string message)
    {

      // Sockets that are not open are skipped silently rather than letting SendAsync raise an
      // error.
      if (socket.State != WebSocketState.Open)
        return;

      try
      {
        // Encoding.UTF8 may produce several bytes per character, so count uses the array length.
        // All characters are sent as UTF-8.
        var bytes = Encoding.UTF8.GetBytes(message);
        await socket.SendAsync(buffer: new ArraySegment<byte>(array: bytes,
                                                                              offset: 0,
                                                                              count: bytes.Length),
                                               messageType: WebSocketMessageType.Text,
                                               endOfMessage: true,
                                               cancellationToken: CancellationToken.None);
        }
        catch (System.Exception ex)
      {

        // Send failures are written to the console and swallowed, so one broken socket does not
        // stop a broadcast to the others.
        System.Console.WriteLine(ex);
      }

    }

    public async Task SendMessageAsync(string socketId, string message)
    {
      await SendMessageAsync(WebSocketConnectionManager.GetSocketById(socketId), message);
    }

    public async Task SendMessageToAllAsync(string message)
    {
      // Sends are awaited one after another, so a slow socket delays the rest; the open-state
      // check here repeats the one in SendMessageAsync.
      foreach (var pair in WebSocketConnectionManager.GetAll())
      {
        if (pair.Value.State == WebSocketState.Open)
          await SendMessageAsync(pair.Value, message);
      }
    }

    public abstract Task ReceiveAsync(WebSocket socket, WebSocketReceiveResult result, byte[] buffer);

  }
}
