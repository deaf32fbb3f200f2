/*
 * Describes who started a task and what it acts on: caller, action type, target entity, source
 * type and node.
 */
using LanroLia.Common.Data.Model;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Task
{
    public class TaskMetadata : ModelObject
    {
        /// <summary>
        /// nodeName and nodeId use camelCase keys while the other members use snake_case.
        /// TaskPlainModel copies every member except these two.
        /// </summary>
        [DataMember(Name = "nodeName")]
        public string NodeName { get; set; }

        [DataMember(Name = "nodeId")]
        public string NodeId { get; set; }

        [DataMember(Name = "caller_id")]
        public string CallerId { get; set; }
        [DataMember(Name = "caller_name")]
        public string CallerName { get; set; }
        [DataMember(Name = "action_type")]
        public string ActionType { get; set; }
        [DataMember(Name = "entity_id")]
        public string EntityId { get; set; }
        [DataMember(Name = "entity_type")]
        public string EntityType { get; set; }
        [DataMember(Name = "entity_name")]
        public string EntityName { get; set; }
        [DataMember(Name = "source_type")]
        public string SourceType { get; set; }
    }
}
