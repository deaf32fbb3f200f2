using Newtonsoft.Json;
using RestSharp;
using LanroLia.Storage.Management.Types;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanroLia.Storage.Management.DTO
{
    /// <summary>
    /// Wraps a raw REST response and deserializes it on demand through the target type's own
    /// methods.
    /// </summary>
    internal class WCResponse : IWCResponse
    {
        /// <summary>
        /// A command, that made REST request
        /// </summary>
        private string _cmdName;

        public string _responseRaw;

        /// <summary>
        /// Time, when the command was started (before sending REST request)
        /// </summary>
        public DateTime StartTimeUtc { get; }

        /// <summary>
        /// Initiates instance of WCResponse object
        /// </summary>
        /// <param name="cmdName">A command, that made REST request</param>
        /// <param name="responseRaw">Response received from REST</param>
        /// <param name="startTimeUtc">Time, when the command was started (before sending REST request)</param>
        public WCResponse(string cmdName, string responseRaw, DateTime startTimeUtc = default(DateTime))
        {
            _cmdName = cmdName;

            _responseRaw = responseRaw;

            StartTimeUtc = startTimeUtc;
        }

        /// <summary>
        /// Check whether a command was completed successfully
        /// </summary>
        /// <returns>Operation result</returns>
        public bool IsSuccess()
        {
            // Reports success for every response, whatever its content.
            return true;
        }

        /// <summary>
        /// Deserialize an object from the response
        /// </summary>
        /// <typeparam name="T">Туре of an object to deserialize</typeparam>
        /// <returns>Received object</returns>
        public T ToObject<T>() where T : WCTypeBase, new()
        {
            // The result is null if the type's DeserializeObject returns an object that is not of
            // type T.
            return (new T().DeserializeObject(_responseRaw)) as T;
        }

        /// <summary>
        /// Deserialize a list of objects from the response
        /// </summary>
        /// <typeparam name="T">Туре of an object to deserialize</typeparam>
        /// <returns>List of received objects</returns>
        public IList<T> ToListObject<T>() where T : WCTypeBase, new()
        {
            return new T().DeserializeListObject(_responseRaw).Cast<T>().ToList();
        }
    }
}
