namespace Fenlalio.CommonLibrary.Entities
{
    using System;
    using System.Configuration;
    using System.IO;
    using System.Xml.Serialization;

    /// <summary>
    /// Base of the persisted entities
    /// </summary>
    public abstract class EntityBase
    {
        public Guid Id { get; set; }

        /// <summary>
        /// Saves the entity as XML to EntityStorePath/type name/Id.xml, replacing the earlier save
        /// </summary>
        public void Persist()
        {
            // An empty Id gets a new one here, so the file name is always a real id.
            if (Id == Guid.Empty)
                Id = Guid.NewGuid();

            // A missing EntityStorePath makes Path.Combine throw. Each subclass gets its own
            // folder named after its type, for example InboxItem/.
            var folder = Path.Combine(ConfigurationManager.AppSettings["EntityStorePath"], GetType().Name);
            Directory.CreateDirectory(folder);
            // File.Create truncates any earlier file, so only the latest state is kept.
            using (var stream = File.Create(Path.Combine(folder, Id + ".xml")))
            {
                new XmlSerializer(GetType()).Serialize(stream, this);
            }
        }
    }
}
