namespace LanroLia.Platform.Plugin.VSAManagement.DTO {
	/// <summary>
	/// Keys in command metadata. NodeName and NodeId match the strings of the same keys in
	/// EventParametersKeys, so a node found in an event can be passed to a command unchanged; keep
	/// both sets in step.
	/// </summary>
	public class DtoCommandMetadataKeys {
		/// <summary>
		/// Type of action that was generated from UI
		/// </summary>
		public const string ActionType = "action_type";

		/// <summary>
		/// Id of the entity
		/// </summary>
		public const string EntityId = "entity_id";

		/// <summary>
		/// Type info of the entity
		/// </summary>
		public const string EntityTypeInfo = "entity_type_info";

		/// <summary>
		/// Name of the entity
		/// </summary>
		public const string EntityName = "entity_name";

		/// <summary>
		/// Type info of something
		/// </summary>
		public const string TypeInfo = "type_info";

		/// <summary>
		/// Node that we are running the command on
		/// </summary>
		public const string NodeName = "node_name";

		/// <summary>
		/// Id of the node that we are running the command on
		/// </summary>
		public const string NodeId = "node_id";
	}
}
