/*
 * Sends a command descriptor as a JSON POST to a fixed URL and reads a CommandResult back from the
 * response body. Every problem, including the argument checks, a non-200 status and transport
 * failures, comes out as an SpdkClientException that wraps the original exception.
 */
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Net;
using Spdk.Client.Interfaces;
using Spdk.Client.CommandExecutor;
using Spdk.Client.Exceptions;
using Spdk.Client.Models;

namespace LanroLia.Storage.Management.SPDK.CommandExecutor.Http
{
    /// <summary>
    /// Реализация исполнителя комманд, выполняющийся через HTTP-запрос к серверу на целевом хосте 
    /// </summary>
    public class RequestExecutor : ICommandExecutor
    {
        private Uri _clientUrl;
        /// <summary>
        /// The request timeout in milliseconds, set on each RestRequest; it defaults to 5000.
        /// </summary>
        private int _requestTimeout;

        public RequestExecutor(Uri url, int requestTimeout = 5000)
        {
            _clientUrl = url;
            _requestTimeout = requestTimeout;
        }

        public CommandResult Execute(CommandDescriptor commandDescriptor)
        {
            try
            {
                if (commandDescriptor == null)
                {
                    throw new SpdkClientException(ClientMessage.COMMAND_DESCRIPTOR_NULL);
                }
                if (string.IsNullOrWhiteSpace(commandDescriptor.Command))
                {
                    throw new SpdkClientException(ClientMessage.COMMAND_IS_EMPTY);
                }
                // A new RestClient is created on every call, so no client object is shared between
                // commands.
                var client = new RestClient();
                var request = new RestRequest(_clientUrl, Method.Post) { RequestFormat = DataFormat.Json, Timeout = _requestTimeout };
                request.AddJsonBody(commandDescriptor);

                var response = client.Execute<CommandResult>(request);
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    // The body is parsed again with Json.NET instead of using RestSharp's typed
                    // result, so Json.NET's rules decide the mapping.
                    return JsonConvert.DeserializeObject<CommandResult>(response.Content);
                }

                throw new SpdkClientException($"Request error, status code: {(int)response.StatusCode}");
            }
            catch (Exception ex)
            {
                // This also wraps the SpdkClientExceptions thrown above, so callers find those as
                // inner exceptions.
                throw new SpdkClientException(ex);
            }
        }
    }
}
