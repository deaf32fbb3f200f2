using Newtonsoft.Json;

namespace LanroLia.Storage.Management.Types
{
    /// <summary>
    /// Base of the objects the storage service returns; each type reads itself from the response text.
    /// </summary>
    public abstract class WCTypeBase
    {
        public abstract WCTypeBase DeserializeObject(string value);

        public abstract IList<WCTypeBase> DeserializeListObject(string value);
    }

    /// <summary>
    /// A VTL device of the storage service.
    /// </summary>
    public class WCSWVTLTarget
    {
    }

    /// <summary>
    /// A device of the storage service.
    /// </summary>
    public class SWDevice
    {
    }

    /// <summary>
    /// Resources of the storage service host.
    /// </summary>
    public class StorageMonitorInfo
    {
    }

    /// <summary>
    /// A device the storage service created.
    /// </summary>
    public class WCDevice : WCTypeBase
    {
        public override WCTypeBase DeserializeObject(string value)
        {
            return JsonConvert.DeserializeObject<WCDevice>(value);
        }

        public override IList<WCTypeBase> DeserializeListObject(string value)
        {
            return JsonConvert.DeserializeObject<List<WCDevice>>(value)?.ToList<WCTypeBase>();
        }
    }
}
