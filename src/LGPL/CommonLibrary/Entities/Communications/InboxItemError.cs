/*
 * Declares the error record kept for an inbox item, tied to it by IdInboxItem and carrying its
 * content class and priority.
 */
namespace Fenlalio.CommonLibrary.Entities.Communications
{
    using System;

    /// <summary>
    /// Error record of an inbox item
    /// </summary>
    public class InboxItemError : EntityBase
    {
        public Guid IdInboxItem { get; set; }

        public ItemErrorStateEnum State { get; set; }

        public DateTime Timestamp { get; set; }

        public string ContentClassName { get; set; }

        public int Priority { get; set; }
    }
}
