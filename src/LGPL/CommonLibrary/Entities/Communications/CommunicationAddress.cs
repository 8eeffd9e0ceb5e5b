namespace Fenlalio.CommonLibrary.Entities.Communications
{
    using System;

    /// <summary>
    /// A recipient of an inbox item
    /// </summary>
    public class CommunicationAddress
    {
        public Guid GlobalIdentifier { get; set; }

        /// <summary>
        /// A new address starts Pending, the enum's zero value.
        /// </summary>
        public CommunicationAddressStateEnum State { get; set; }

        public int RetryCounter { get; set; }

        public string ErrorMessage { get; set; }
    }
}
