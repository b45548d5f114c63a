/*
 * Immutable description of a device configuration stored in a file, whose Bundle is the file path
 * itself. The Guid constructor stores the id as its string form and is the only way to set Model;
 * the other constructor leaves Model null.
 */
using System;
using Configurer.CommonObjects.Interfaces;

namespace Configurer.CommonObjects.ConfigurationClasses
{
    public class FileDeviceConfiguration: IDeviceConfiguration
    {
        public FileDeviceConfiguration(string id, string name, string category, string version, string hash, string filePath)
        {
            Id = id;
            Name = name;
            Version = version;
            FilePath = filePath;
            Category = category;
            IdentityHash = hash;
        }

        public FileDeviceConfiguration(Guid id, string model, string name, string category, string version, string hash, string filePath)
            : this(id.ToString(), name, category, version, hash, filePath)
        {
            Model = model;
        }

        public string Id { get; }

        public string Model { get; }

        public string Name { get; }

        public string Version { get; }

        public string Category { get; }

        public string IdentityHash { get; }

        /// <summary>
        /// Bundle hands out the path, not the file contents.
        /// </summary>
        public object Bundle => FilePath;

        public string FilePath { get; }
    }
}
