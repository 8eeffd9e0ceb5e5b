namespace Fenlalio.CommonLibrary.Common.Helpers
{
    using System;
    using System.Configuration;
    using System.IO;

    public static class InboxItemQueueHelper
    {
        /// <summary>
        /// Sends an inbox item to the inbox queue: one message file in the folder of appSettings InboxQueuePath,
        /// holding the content class name, the item's id and its priority, a line each
        /// </summary>
        public static void SendToQueue(string contentClassName, Guid id, int priority)
        {
            // If InboxQueuePath is missing, this is null and CreateDirectory throws.
            var folder = ConfigurationManager.AppSettings["InboxQueuePath"];
            Directory.CreateDirectory(folder);
            // A fresh file name per call means a send never overwrites another message. Readers
            // rely on this line order: the id is the second line.
            File.WriteAllLines(Path.Combine(folder, Guid.NewGuid() + ".msg"), new[] { contentClassName, id.ToString(), priority.ToString() });
        }
    }
}
