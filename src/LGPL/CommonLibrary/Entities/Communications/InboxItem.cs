namespace Fenlalio.CommonLibrary.Entities.Communications
{
    using System.Collections.Generic;

    /// <summary>
    /// An item of the inbox, to be processed by the consumer agent of its content class
    /// </summary>
    public class InboxItem : EntityBase
    {
        /// <summary>
        /// Also written as the first line of a queue message and copied into error records.
        /// </summary>
        public string ContentClassName { get; set; }

        public string ContentData { get; set; }

        public string CompanyCode { get; set; }

        public int Priority { get; set; }

        public InboxStateEnum State { get; set; }

        public int RetryCounter { get; set; }

        public string ErrorMessage { get; set; }

        /// <summary>
        /// Starts as an empty list, so recipients can be added to a new item straight away.
        /// </summary>
        public List<CommunicationAddress> Recipients { get; set; } = new List<CommunicationAddress>();
    }
}
