/*
 * Holds an init vector and a pass phrase. It loads them from a JSON file in the application base
 * directory, or generates new random values and saves them when the file is absent. Call
 * EnsureCreated after construction to fill the fields.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using System.IO;
using LanroLia.Library.Utils;


namespace LanroLia.Utils
{
    [DataContract]
    public class SecureData
    {
        [DataMember] public string InitVector;
        [DataMember] public string PassPhrase;

        /// <summary>
        /// It has no DataMember attribute, so Newtonsoft leaves it out of the saved JSON.
        /// </summary>
        string _secureDataFileName = "ccsdlocal";


        public SecureData()
        {

        }

        public SecureData(string initVector, string passPhrase)
        {
            InitVector = initVector;
            PassPhrase = passPhrase;
        }

        /// <summary>
        /// Returns this so that creation can be chained. An existing file is reused as it is; only
        /// a missing file leads to new values, 16 and 32 characters long.
        /// </summary>
        public SecureData EnsureCreated()
        {
            string path = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, _secureDataFileName);

            if (File.Exists(path))
            {
                var secDt = JsonConvert.DeserializeObject<SecureData>(File.ReadAllText(path));
                InitVector = secDt.InitVector;
                PassPhrase = secDt.PassPhrase;
            }
            else
            {
                InitVector = CryptoHelper.RandomString(16);
                PassPhrase = CryptoHelper.RandomString(32);
                string serialized = JsonConvert.SerializeObject(this);
                File.WriteAllText(path, serialized);
            }

            return this;
        }

    }
}
