/*
 * Exercises the consumer agent base through a test agent that fails chosen recipients or throws.
 * The tests cover factory lookup, skipping recipients that already succeeded, synchronous and
 * asynchronous failure, error records and system notifications. Results are read back from disk:
 * the entity XML files under EntityStorePath and the queue message files under InboxQueuePath,
 * both from appSettings. Files from earlier runs stay on disk, so each helper filters by the
 * item's Id. Notifications are observed by redirecting Console.Out.
 */
namespace Fenlalio.Communication.Library.ConsumerAgent.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.IO;
    using System.Linq;
    using System.Xml.Serialization;
    using Fenlalio.CommonLibrary.Entities.Communications;
    using Xunit;

    public class ConsumerAgentBaseTests
    {
        /// <summary>
        /// Content class whose failures are expected to raise a system notification; other classes
        /// raise none.
        /// </summary>
        private const string FenlalioPackage = "Fenlalio.CommonLibrary.Entities.Vortalreceiver.FenlalioPackage";

        /// <summary>
        /// Reports an error for each recipient in Failing and success for the rest. When Throws is
        /// set, it instead throws an exception with an inner exception, so both messages can be
        /// checked.
        /// </summary>
        private class TestAgent : ConsumerAgentBase
        {
            public HashSet<Guid> Failing = new HashSet<Guid>();
            public bool Throws;

            public override IEnumerable<ProcessReport> ProcessItem(InboxItem item, IEnumerable<CommunicationAddress> targetRecipients)
            {
                if (Throws)
                    throw new InvalidOperationException("outer failure", new IOException("inner failure"));

                var list = new List<ProcessReport>();
                foreach (var recipient in targetRecipients)
                    if (Failing.Contains(recipient.GlobalIdentifier))
                        AddErrorsToProcessReportList(list, recipient, "refused " + recipient.GlobalIdentifier);
                    else
                        AddSuccessToProcessReportList(list, recipient);
                return list;
            }
        }

        /// <summary>
        /// Makes each Console.WriteLine throw, so the notification write fails while the item is
        /// being failed.
        /// </summary>
        private class UnreachableNotificationWriter : StringWriter
        {
            public override void WriteLine(string value)
            {
                throw new IOException("notification service unreachable");
            }
        }

        /// <summary>
        /// Priority 7 and the content class reappear in the queue message and error record checks;
        /// recipients keep the default Pending state unless a test sets it.
        /// </summary>
        private static InboxItem NewItem(string contentClassName, int recipientCount)
        {
            var item = new InboxItem { Id = Guid.NewGuid(), ContentClassName = contentClassName, ContentData = "data", CompanyCode = "C1", Priority = 7, State = InboxStateEnum.Locked };
            for (var i = 0; i < recipientCount; i++)
                item.Recipients.Add(new CommunicationAddress { GlobalIdentifier = Guid.NewGuid() });
            return item;
        }

        private static string Setting(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }

        private static T Load<T>(string path)
        {
            using (var stream = File.OpenRead(path))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }

        /// <summary>
        /// Reads the last save of the item, at the EntityStorePath/InboxItem/Id.xml path that
        /// Persist writes.
        /// </summary>
        private static InboxItem Stored(InboxItem item)
        {
            return Load<InboxItem>(Path.Combine(Setting("EntityStorePath"), "InboxItem", item.Id + ".xml"));
        }

        private static List<string[]> QueueMessages(InboxItem item)
        {
            var folder = Setting("InboxQueuePath");
            if (!Directory.Exists(folder))
                return new List<string[]>();
            return Directory.GetFiles(folder).Select(File.ReadAllLines).Where(lines => lines[1] == item.Id.ToString()).ToList();
        }

        private static List<InboxItemError> ErrorRecords(InboxItem item)
        {
            var folder = Path.Combine(Setting("EntityStorePath"), "InboxItemError");
            if (!Directory.Exists(folder))
                return new List<InboxItemError>();
            // Matches error records to the item through IdInboxItem, since the record has its own
            // Id.
            return Directory.GetFiles(folder).Select(Load<InboxItemError>).Where(error => error.IdInboxItem == item.Id).ToList();
        }

        [Fact]
        public void FactoryGivesTheDeployedAgentOfAContentClassAndNullOtherwise()
        {
            // Archive resolves to the deployed agent, while an unknown name and POTService both
            // give null.
            Assert.IsType<ArchiveConsumerAgent.ArchiveConsumerAgent>(ConsumerAgentFactory.GetConsumerAgent("Archive"));
            Assert.Null(ConsumerAgentFactory.GetConsumerAgent("NoSuchContent"));
            Assert.Null(ConsumerAgentFactory.GetConsumerAgent("POTService"));
        }

        [Fact]
        public void RecipientsAlreadySuccessAreSkippedAndAllSuccessProcessesTheItem()
        {
            // With recipient 0 already Success, only recipient 1 is targeted, so processed holds
            // just its id. Once every recipient succeeds, the item is Processed and nothing is
            // queued.
            var item = NewItem("Archive", 2);
            item.Recipients[0].State = CommunicationAddressStateEnum.Success;
            List<Guid> processed;

            Assert.True(ConsumerAgentFactory.GetConsumerAgent("Archive").Process(item, true, out processed));

            Assert.Equal(new[] { item.Recipients[1].GlobalIdentifier }, processed);
            Assert.Equal(InboxStateEnum.Processed, Stored(item).State);
            Assert.All(Stored(item).Recipients, recipient => Assert.Equal(CommunicationAddressStateEnum.Success, recipient.State));
            Assert.Empty(QueueMessages(item));
        }

        [Fact]
        public void SynchronousFailureFailsTheItemAndRequeuesIt()
        {
            // Recipients 0 and 1 start Failed, 2 starts Pending, and the agent refuses 0.
            // Expected: recipients 1 and 2 are processed, and retry counters become 1, 1, 0,
            // raised only for the recipients that were Failed before. The item is Failed with
            // RetryCounter 1 and takes the recipient's error message. One queue message holds
            // "Archive", the id and "7", and there is no error record.
            var item = NewItem("Archive", 3);
            item.Recipients[0].State = CommunicationAddressStateEnum.Failed;
            item.Recipients[1].State = CommunicationAddressStateEnum.Failed;
            var failing = item.Recipients[0];
            var agent = new TestAgent();
            agent.Failing.Add(failing.GlobalIdentifier);
            List<Guid> processed;

            Assert.False(agent.Process(item, false, out processed));

            Assert.Equal(new[] { item.Recipients[1].GlobalIdentifier, item.Recipients[2].GlobalIdentifier }, processed);
            var stored = Stored(item);
            Assert.Equal(InboxStateEnum.Failed, stored.State);
            Assert.Equal(1, stored.RetryCounter);
            Assert.Equal(new[] { 1, 1, 0 }, stored.Recipients.Select(recipient => recipient.RetryCounter));
            Assert.Equal(CommunicationAddressStateEnum.Failed, stored.Recipients[0].State);
            Assert.Equal("refused " + failing.GlobalIdentifier, stored.Recipients[0].ErrorMessage);
            Assert.Equal("refused " + failing.GlobalIdentifier, stored.ErrorMessage);
            var message = Assert.Single(QueueMessages(item));
            Assert.Equal(new[] { "Archive", item.Id.ToString(), "7" }, message);
            Assert.Empty(ErrorRecords(item));
        }

        [Fact]
        public void AsynchronousFailuresStayInProgressUntilMaxRetriesThenRecordTheError()
        {
            var item = NewItem("Archive", 1);
            var agent = new TestAgent();
            agent.Failing.Add(item.Recipients[0].GlobalIdentifier);
            List<Guid> processed;

            // The first two asynchronous failures leave the item InProgress with no error record.
            for (var call = 0; call < 2; call++)
            {
                Assert.False(agent.Process(item, true, out processed));
                Assert.Equal(InboxStateEnum.InProgress, Stored(item).State);
                Assert.Empty(ErrorRecords(item));
            }
            // The third failure ends retrying: the item is Failed with RetryCounter 2. Exactly one
            // FailedMaxRetries record carries the item's class and priority, and nothing is
            // queued.
            Assert.False(agent.Process(item, true, out processed));

            Assert.Empty(processed);
            Assert.Equal(InboxStateEnum.Failed, Stored(item).State);
            Assert.Equal(2, Stored(item).RetryCounter);
            var error = Assert.Single(ErrorRecords(item));
            Assert.Equal(ItemErrorStateEnum.FailedMaxRetries, error.State);
            Assert.Equal("Archive", error.ContentClassName);
            Assert.Equal(7, error.Priority);
            Assert.Empty(QueueMessages(item));
        }

        [Fact]
        public void ThrowingAgentFailsEveryTargetedRecipientWithMessagesAndStackTrace()
        {
            var item = NewItem("Archive", 2);
            List<Guid> processed;

            // A throwing agent fails every targeted recipient; each error text holds the outer and
            // inner messages and a stack frame naming ProcessItem. In asynchronous mode the item
            // stays InProgress.
            Assert.False(new TestAgent { Throws = true }.Process(item, true, out processed));

            Assert.Empty(processed);
            Assert.Equal(InboxStateEnum.InProgress, Stored(item).State);
            Assert.All(Stored(item).Recipients, recipient =>
            {
                Assert.Equal(CommunicationAddressStateEnum.Failed, recipient.State);
                Assert.Contains("outer failure", recipient.ErrorMessage);
                Assert.Contains("inner failure", recipient.ErrorMessage);
                Assert.Contains("ProcessItem", recipient.ErrorMessage);
            });
        }

        [Fact]
        public void FailedFenlalioPackageSendsSystemNotificationAndOtherContentDoesNot()
        {
            // Restored in finally so a failed assertion does not leave later tests writing into
            // this buffer.
            var output = Console.Out;
            var written = new StringWriter();
            Console.SetOut(written);
            try
            {
                // written accumulates across both passes, so the check after Archive sees no
                // notification, and the check after the package sees one.
                foreach (var contentClassName in new[] { "Archive", FenlalioPackage })
                {
                    var item = NewItem(contentClassName, 1);
                    var agent = new TestAgent();
                    agent.Failing.Add(item.Recipients[0].GlobalIdentifier);
                    List<Guid> processed;
                    agent.Process(item, false, out processed);
                    // The expected text assumes ApplicationName is ConsumerAgentTests in the test
                    // configuration.
                    Assert.Equal(contentClassName == FenlalioPackage, written.ToString().Contains("System notification from ConsumerAgentTests: [Nextway - Warning] - An inboxitem is in failed state!"));
                }

                // With the notification write throwing, the item is still saved as Failed with
                // RetryCounter 1 and queued once.
                Console.SetOut(new UnreachableNotificationWriter());
                var failing = NewItem(FenlalioPackage, 1);
                failing.Recipients[0].State = CommunicationAddressStateEnum.Failed;
                var failingAgent = new TestAgent();
                failingAgent.Failing.Add(failing.Recipients[0].GlobalIdentifier);
                List<Guid> none;

                Assert.False(failingAgent.Process(failing, false, out none));

                Assert.Equal(InboxStateEnum.Failed, Stored(failing).State);
                Assert.Equal(1, Stored(failing).RetryCounter);
                Assert.Single(QueueMessages(failing));
            }
            finally
            {
                Console.SetOut(output);
            }
        }
    }
}
