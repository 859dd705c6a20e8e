// Stands in for Xamarin.Forms.Platform.Android's Deserializer: keeps Application.Properties in the app's data
// folder between runs (Forms saves them when the app goes to sleep).
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Xml;
using Xamarin.Forms.Internals;

namespace PRIBETRO.Stubs.Host.Platform
{
    public sealed class PropertyStore : IDeserializer
    {
        private static string FilePath => Path.Combine(HostFolders.DataDirectory, "PropertyStore.forms");

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            if (!File.Exists(FilePath))
            {
                return Task.FromResult<IDictionary<string, object>>(null);
            }

            using (var stream = File.OpenRead(FilePath))
            using (var reader = XmlDictionaryReader.CreateBinaryReader(stream, XmlDictionaryReaderQuotas.Max))
            {
                var serializer = new DataContractSerializer(typeof(Dictionary<string, object>));
                // A file that cannot be read makes this throw, unlike Android's Deserializer,
                // which logs the error and returns null.
                return Task.FromResult((IDictionary<string, object>)serializer.ReadObject(reader));
            }
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            using (var stream = File.Create(FilePath))
            using (var writer = XmlDictionaryWriter.CreateBinaryWriter(stream))
            {
                var serializer = new DataContractSerializer(typeof(Dictionary<string, object>));
                serializer.WriteObject(writer, new Dictionary<string, object>(properties));
            }

            return Task.CompletedTask;
        }
    }
}
