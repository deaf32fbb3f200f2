using System.Collections.Generic;
using System.Runtime.Serialization;
using Log = LanroLia.Common.Log;

namespace LanroLia.Platform.InterfaceProvider.Widgets.Models
{
    /// <summary>
    /// Collection of models
    /// </summary>
    public class ModelCollection<TModel> : LanroLia.Common.Data.Model.ModelObject where TModel : LanroLia.Common.Data.Model.ModelObject
    {
        /// <summary>
        /// Model objects
        /// </summary>
        [DataMember(Name = "members")]
        public virtual List<TModel> Members { get; set; } 
    }
}
