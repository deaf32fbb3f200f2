/*
 * Describes a remote or local appliance and can serialize itself to JSON.
 */
using Newtonsoft.Json;
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Appliance
{

	/// <summary>
	/// Remote is 0, so it is the default value of Type.
	/// </summary>
	public enum DtoApplianceTypeEnum
	{
		Remote,
		Local
	}

	public class DtoAppliance : DtoBase
	{

                /// <summary>
                /// Hides the base Uid but reads and writes the same base value.
                /// </summary>
                public new string Uid
                {
			get { return base.Uid; }
			set { base.Uid = value; }
		}

		/// <summary>
		/// Aliases Uid, so setting NodeId or Uid changes both.
		/// </summary>
		public string NodeId
		{
			get { return Uid; }
			set { Uid = value; }
		}

		public string Ip { get; set; }
		
		public string Username { get; set; }

		public string Version { get; set; }

		public string NodeName { get; set; }

		public long Capacity { get; set; }

		public string SShPublicKey { get; set; }

		public DtoApplianceTypeEnum Type { get; set; }

		public string ToJson()
		{
			// Uses Newtonsoft's default serialization of all public properties.
			return JsonConvert.SerializeObject(this);
		}


	}
}
