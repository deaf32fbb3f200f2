/*
 * Wraps a single string under a uid.
 */
using System;
using LanroLia.DTO;


namespace LanroLia.Common.DTO
{

    [Serializable]
    public class DtoVSADataContainer : DtoBase
    {
        /// <summary>
        /// The parameterless constructor leaves Data null.
        /// </summary>
        public DtoVSADataContainer() { }

        public DtoVSADataContainer(string uid, string data):base(uid)
        {
            this.Data = data;
        }

        public string Data { get; set; }
    }
}
