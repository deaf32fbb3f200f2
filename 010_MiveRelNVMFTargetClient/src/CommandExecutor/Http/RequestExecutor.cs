/*
 * Sends each command descriptor as a JSON POST body to one fixed URL, then turns a 200 response
 * body into a CommandResult with Json.NET. Every failure reaches the caller as an
 * SpdkClientException wrapping the inner exception, including the null and blank command checks,
 * which are caught and wrapped again.
 */
using System;
using System.Net;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Authenticators;
using Spdk.Client.Exceptions;
using Spdk.Client.Interfaces;
using Spdk.Client.Models;
using Method = RestSharp.Method;

namespace Spdk.Client.CommandExecutor.Http
{
    public class RequestExecutor : ICommandExecutor
    {
        private Uri _clientUrl;
        private int _requestTimeout;

        /// <summary>
        /// requestTimeout becomes each request's Timeout, and is 5000 when not given.
        /// </summary>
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

                // A new RestClient is created for every call.
                var client = new RestClient();
                var request = new RestRequest(_clientUrl, Method.Post)
                              {
                                  RequestFormat = DataFormat.Json,
                                  Timeout = _requestTimeout
                              }
                                .AddJsonBody(commandDescriptor);

                var response = client.Execute<CommandResult>(request);

                // Only status 200 counts as success; any other status, including other 2xx codes,
                // raises an error naming the numeric code.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    return JsonConvert.DeserializeObject<CommandResult>(response.Content);
                }
                else
                {
                    throw new SpdkClientException($"Request error, status code: {(int)response.StatusCode}");
                }
            }
            catch (Exception exception)
            {
                throw new SpdkClientException(exception);
            }

        }
    }
}
