/*
 * Base model class that gives each object a string id, serialized under the name "id".
 */
using LanroLia.DTO;
using System;
using System.Runtime.Serialization;

namespace LanroLia.Common.Data.Model
{
    [DataContract]
    [Serializable]
    public class ModelObjectIdentity : ModelBase, IObjectIdentity
    {
        private string _uid = string.Empty;

        protected ModelObjectIdentity(string uid = null)
        {
            // Null and empty input both get a freshly generated GUID id.
            if (string.IsNullOrEmpty(uid))
            {
                this._uid = ModelObjectIdGenerator.Generate().ToString();
            }
            else
            {
                this._uid = uid;
            }
        }

        [DataMember(Name = "id", Order = 1)]
        public virtual string Id
        {
            get
            {
                return this._uid;
            }
            // The setter stores any value, including null or empty, unchecked.
            set
            {
                this._uid = value;
            }
        }
    }
}
