/*
 * Defines the data-contract models of the REST providers. ModelBase is an empty serializable root.
 * ModelObject adds a name, a description, OData annotations and parent and child links. Each link
 * is a ModelObjectReference that keeps only an object's id.
 */
using System;
using System.Runtime.Serialization;

namespace LanroLia.Common.Data.Model
{
    /// <summary>
    /// Base of the models the REST providers return.
    /// </summary>
    [DataContract]
    [Serializable]
    public abstract class ModelBase
    {
    }

    /// <summary>
    /// A model identified by an id.
    /// </summary>
    public interface IObjectIdentity
    {
        string Id { get; }
    }

    /// <summary>
    /// A named model object.
    /// </summary>
    [DataContract]
    [Serializable]
    public class ModelObject : ModelObjectIdentity
    {
        public ModelObject(string uid = null) : base(uid)
        {
        }

        [DataMember(Name = "name")]
        public virtual string Name { get; set; }

        /// <summary>
        /// EmitDefaultValue false leaves a null member out of the serialized output. Name has no
        /// such flag, so it is always written, even when null.
        /// </summary>
        [DataMember(Name = "description", EmitDefaultValue = false)]
        public string Description { get; set; }

        [DataMember(Name = "@odata.context", EmitDefaultValue = false)]
        public string ODataContext { get; set; }

        [DataMember(Name = "@odata.type", EmitDefaultValue = false)]
        public string ODataType { get; set; }

        [DataMember(Name = "@odata.id", EmitDefaultValue = false)]
        public string CustomODataId { get; set; }

        [DataMember(Name = "copyright", EmitDefaultValue = false)]
        public string Copyright { get; set; }

        [DataMember(Name = "parent", EmitDefaultValue = false)]
        public ModelObjectReference ParentObject { get; set; }

        /// <summary>
        /// Children hold references rather than full objects, so only ids are serialized.
        /// </summary>
        [DataMember(Name = "children", EmitDefaultValue = false)]
        public System.Collections.Generic.List<ModelObjectReference> ChildrenObject { get; set; }
    }

    /// <summary>
    /// A reference to a model object: its id.
    /// </summary>
    [DataContract]
    [Serializable]
    public class ModelObjectReference : ModelObjectIdentity
    {
        /// <summary>
        /// With no object, a null id is passed to the base.
        /// </summary>
        public ModelObjectReference(ModelObject obj = null) : base(obj?.Id)
        {
        }
    }
}
