namespace Fenlalio.Communication.Library.ConsumerAgent
{
    using System;
    using System.Collections.Generic;
    using Fenlalio.CommonLibrary.Entities.Communications;

    /// <summary>
    /// Consumer agents must implement this interface
    /// </summary>
    public interface IConsumerAgent
    {
        /// <summary>
        /// processedRecipients receives the recipients reported successful during this call.
        /// </summary>
        bool Process(InboxItem item, bool isAsyncCall, out List<Guid> processedRecipients);
    }
}
