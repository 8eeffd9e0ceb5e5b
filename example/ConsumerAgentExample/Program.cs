/*
 * Builds an inbox item from the command-line arguments, asks the factory for the consumer agent of
 * its content class, and runs that agent once. It then prints the item's state, each recipient's
 * state, and how many recipients were processed. It returns 1 when no agent matches the class,
 * otherwise 0.
 */
namespace ConsumerAgentExample
{
    using System;
    using System.Collections.Generic;
    using Fenlalio.CommonLibrary.Entities.Communications;
    using Fenlalio.Communication.Library.ConsumerAgent;

    /// <summary>
    /// Plays the consumer service: builds an inbox item and processes it through the agent of its content class.
    /// Arguments: contentClassName contentData recipientCount
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var item = new InboxItem { Id = Guid.NewGuid(), ContentClassName = args[0], ContentData = args[1], State = InboxStateEnum.Locked };
            // Fewer than three arguments, or a count that is not an integer, throws before any
            // agent runs; a count of 0 gives an item with no recipients.
            for (var i = 0; i < int.Parse(args[2]); i++)
                item.Recipients.Add(new CommunicationAddress { GlobalIdentifier = Guid.NewGuid() });

            var agent = ConsumerAgentFactory.GetConsumerAgent(item.ContentClassName);
            if (agent == null)
            {
                Console.WriteLine("No consumer agent found for content class " + item.ContentClassName);
                return 1;
            }

            List<Guid> processed;
            // Process fills processed, which the count below reads. The boolean result is
            // discarded, so the exit code is 0 even when processing fails.
            agent.Process(item, false, out processed);
            Console.WriteLine("Inbox item " + item.Id + ": " + item.State);
            foreach (var recipient in item.Recipients)
                Console.WriteLine("  recipient " + recipient.GlobalIdentifier + ": " + recipient.State);
            Console.WriteLine(processed.Count + " recipient(s) processed");
            return 0;
        }
    }
}
