// Stand-in for the Archive consumer agent plug-in, which the consumer service deploys beside itself:
// it reports every target recipient as processed.
namespace Fenlalio.Communication.Library.ArchiveConsumerAgent
{
    using System.Collections.Generic;
    using Fenlalio.CommonLibrary.Entities.Communications;
    using Fenlalio.Communication.Library.ConsumerAgent;

    public class ArchiveConsumerAgent : ConsumerAgentBase
    {
        public override IEnumerable<ProcessReport> ProcessItem(InboxItem item, IEnumerable<CommunicationAddress> targetRecipients)
        {
            return AddSuccessToProcessReportList(targetRecipients);
        }
    }
}
