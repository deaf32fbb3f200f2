/*
 * Reference model for task results with no data members; both constructors leave the instance
 * empty.
 */
using LanroLia.Common.Data.Model;
using System.Runtime.Serialization;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Plugins.VMware
{
  [DataContract]
  public class ModelObjectReference
  {
    public ModelObjectReference()
    {
    }

    public ModelObjectReference(ModelObject obj)
    {
    }
  }
}
