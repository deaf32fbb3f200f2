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

        [DataMember(Name = "description", EmitDefaultValue = false)]
        public string Description { get; set; }
    }

    /// <summary>
    /// A reference to a model object: its id.
    /// </summary>
    [DataContract]
    [Serializable]
    public class ModelObjectReference : ModelObjectIdentity
    {
        public ModelObjectReference(ModelObject obj = null) : base(obj?.Id)
        {
        }
    }
}
