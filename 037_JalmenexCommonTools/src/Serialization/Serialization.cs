using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Jalmenex.Common.Tools.Serialization
{
    /// <summary>
    /// Data contract serialization of object graphs whose runtime types are given as known types:
    /// XML bytes for project files, one-line JSON for settings and maps.
    /// </summary>
    public static class Serialization
    {
        public static byte[] Serialize(object obj, Type[] knownTypes)
        {
            var serializer = CreateXmlSerializer(obj.GetType(), knownTypes);
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, obj);
                return stream.ToArray();
            }
        }

        public static object Deserialize(byte[] data, Type type, Type[] knownTypes)
        {
            var serializer = CreateXmlSerializer(type, knownTypes);
            using (var stream = new MemoryStream(data))
            {
                return serializer.ReadObject(stream);
            }
        }

        public static string SerializeJson(object obj, params Type[] knownTypes)
        {
            var serializer = new DataContractJsonSerializer(obj.GetType(), knownTypes);
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, obj);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public static object DeserializeJson(string json, Type type, params Type[] knownTypes)
        {
            var serializer = new DataContractJsonSerializer(type, knownTypes);
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                return serializer.ReadObject(stream);
            }
        }

        private static DataContractSerializer CreateXmlSerializer(Type type, Type[] knownTypes)
        {
            // Object references are kept, so shared objects and back references survive a round trip.
            return new DataContractSerializer(type, new DataContractSerializerSettings
            {
                KnownTypes = knownTypes,
                PreserveObjectReferences = true
            });
        }
    }
}
