/*
 * Maps an inbox item's content class name to a consumer agent and creates that agent by
 * reflection. Each switch case sets the agent class name and an assembly-qualified type name.
 * Type.GetType loads the type, and Activator.CreateInstance builds it before the cast to
 * IConsumerAgent. Matching is exact and case-sensitive, so a name with the "Multicast|" prefix
 * reaches a different agent than the same name without it. An unknown name, or a type that
 * Type.GetType cannot find, yields null rather than an exception.
 */
namespace Fenlalio.Communication.Library.ConsumerAgent
{
    using System;

    /// <summary>
    /// ConsumerAgentFactory
    /// </summary>
    public class ConsumerAgentFactory
    {
        /// <summary>
        /// Returns a consumer agent that implements IConsumerAgent interface
        /// </summary>
        /// <returns></returns>
        public static IConsumerAgent GetConsumerAgent()
        {
            // Passes null, which matches no case in the switch, so this overload returns null.
            return GetConsumerAgent(null);
        }

        /// <summary>
        /// Builds a new agent instance on every call, and returns null for any name not listed
        /// below.
        /// </summary>
        public static IConsumerAgent GetConsumerAgent(string contentClassName)
        {
            // Stays null unless a case below sets itemType and the type loads.
            IConsumerAgent agent = null;
            string consumerAgentClassName;
            Type itemType = null;
            // Example: "Archive" sets consumerAgentClassName to "ArchiveConsumerAgent", and the
            // format makes it the class of that name in namespace and assembly
            // Fenlalio.Communication.Library.ArchiveConsumerAgent.
            switch (contentClassName)
            {
                // Stacked case labels let several content names share one agent type.
                case "NewRequestInSameProcedure":
                case "XML.RequestNotification" :
                    consumerAgentClassName = "RequestNotificationConsumerAgent";
                    // The {0} placeholder receives consumerAgentClassName; the text after the
                    // comma names the assembly that Type.GetType loads the type from.
                    itemType = Type.GetType(string.Format("Fenlalio.Communication.Library.MessageConsumerAgent.{0}, Fenlalio.Communication.Library.MessageConsumerAgent", consumerAgentClassName));
                    break;
                // Same namespace and assembly as the request notification cases, with a different
                // class.
                case "NextWay.Entities.Marketplace.Tendering.ProcessMessage":
                    consumerAgentClassName = "ProcessMessageConsumerAgent";
                    itemType = Type.GetType(string.Format("Fenlalio.Communication.Library.MessageConsumerAgent.{0}, Fenlalio.Communication.Library.MessageConsumerAgent", consumerAgentClassName));
                    break;

                // The package, receipt and envelope cases load three classes from one shared
                // assembly.
                case "Fenlalio.CommonLibrary.Entities.Vortalreceiver.FenlalioPackage":
                    consumerAgentClassName = "FenlalioPackageConsumerAgent";
                    itemType = Type.GetType(string.Format("Fenlalio.Communication.Library.FenlalioReceiverConsumerAgent.{0}, Fenlalio.Communication.Library.FenlalioReceiverConsumerAgent", consumerAgentClassName));
                    break;
                case "Fenlalio.CommonLibrary.Entities.Vortalreceiver.FenlalioReceipt":
                    consumerAgentClassName = "FenlalioReceiverReceiptConsumerAgent";
                    itemType = Type.GetType(string.Format("Fenlalio.Communication.Library.FenlalioReceiverConsumerAgent.{0}, Fenlalio.Communication.Library.FenlalioReceiverConsumerAgent", consumerAgentClassName));
                    break;
                case "Fenlalio.CommonLibrary.Entities.Vortalreceiver.FenlalioEnvelope":
                    consumerAgentClassName = "FenlalioEnvelopeConsumerAgent";
                    itemType = Type.GetType(string.Format("Fenlalio.Communication.Library.FenlalioReceiverConsumerAgent.{0}, Fenlalio.Communication.Library.FenlalioReceiverConsumerAgent", consumerAgentClassName));
                    break;
                // Here the namespace and the assembly both take the agent's own name.
                case "Fenlalio.CommonLibrary.Entities.Vortalreceiver.DocumentReceiver":
                    consumerAgentClassName = "DocumentReceiverConsumerAgent";
                    itemType = Type.GetType(string.Format("Fenlalio.Communication.Library.DocumentReceiverConsumerAgent.{0}, Fenlalio.Communication.Library.DocumentReceiverConsumerAgent", consumerAgentClassName));
                    break;

                // Without the Multicast prefix a message name goes to this agent; with the prefix
                // it goes to MulticastMessageConsumerAgent below.
                case "Fenlalio.CommonLibrary.Entities.Messages.Message":
                    consumerAgentClassName = "FenlalioMessageConsumerAgent";
                    itemType = Type.GetType(string.Format("Fenlalio.Communication.Library.FenlalioMessageConsumerAgent.{0}, Fenlalio.Communication.Library.FenlalioMessageConsumerAgent", consumerAgentClassName));
                    break;

                // Short names such as "Archive" are plain keys, not type names, and must match
                // exactly.
                case "Archive":
                    consumerAgentClassName = "ArchiveConsumerAgent";
                    itemType = Type.GetType(string.Format("Fenlalio.Communication.Library.ArchiveConsumerAgent.{0}, Fenlalio.Communication.Library.ArchiveConsumerAgent", consumerAgentClassName));
                    break;

                case "NextWay.CommonBusiness.Entities.Events.BusinessEvent":
                    consumerAgentClassName = "EventConsumerAgent";
                    itemType = Type.GetType(string.Format("Fenlalio.Communication.Library.EventConsumerAgent.{0}, Fenlalio.Communication.Library.EventConsumerAgent", consumerAgentClassName));
                    break;

                // Eight content names share ContractConsumerAgent.
                case "NextWay.Entities.Marketplace.Tendering.ReplyEnvelope":
                case "NextWay.Entities.Marketplace.Tendering.ProcurementContract":
                case "NextWay.ProcurementProcedureDocuments.MetaModel.ActionTypeName":
                case "Fenlalio.CommonLibrary.Entities.Documents.Document":
                case "NextWay.Entities.Marketplace.Tendering.ProcurementContractModification":
                case "NextWay.Entities.Marketplace.Tendering.SalesContractModification":
                case "ChangeStateOnSalesContractFromBuyerSide":
                case "ChangeSalesContractStateToInExecution":
                    consumerAgentClassName = "ContractConsumerAgent";
                    itemType = Type.GetType(string.Format("Fenlalio.Communication.Library.ContractConsumerAgent.{0}, Fenlalio.Communication.Library.ContractConsumerAgent", consumerAgentClassName));
                    break;
                // This case and the next two, like ContractDocument below, load other classes from
                // the same ContractConsumerAgent assembly.
                case "NextWay.Entities.Marketplace.Tendering.ContractInvoice":
                    consumerAgentClassName = "ContractInvoiceConsumerAgent";
                    itemType = Type.GetType(string.Format("Fenlalio.Communication.Library.ContractConsumerAgent.{0}, Fenlalio.Communication.Library.ContractConsumerAgent", consumerAgentClassName));
                    break;
                case "NextWay.Entities.Marketplace.Tendering.SupplierWarranties":
                    consumerAgentClassName = "SupplierWarrantyConsumerAgent";
                    itemType = Type.GetType(string.Format("Fenlalio.Communication.Library.ContractConsumerAgent.{0}, Fenlalio.Communication.Library.ContractConsumerAgent", consumerAgentClassName));
                    break;

                case "NextWay.Entities.Marketplace.TenderingSupport.ContractExecutionPlan":
                    consumerAgentClassName = "ContractExecutionPlanConsumerAgent";
                    itemType = Type.GetType(string.Format("Fenlalio.Communication.Library.ContractConsumerAgent.{0}, Fenlalio.Communication.Library.ContractConsumerAgent", consumerAgentClassName));
                    break;
                // Another short key, mapped to an agent in its own namespace and assembly.
                case "POTService":
                    consumerAgentClassName = "POTServiceConsumerAgent";
                    itemType = Type.GetType(string.Format("Fenlalio.Communication.Library.POTServiceConsumerAgent.{0}, Fenlalio.Communication.Library.POTServiceConsumerAgent", consumerAgentClassName));
                    break;

                // Sixteen prefixed names all map to the same multicast agent.
                case "Multicast|XML.RequestNotification":
                case "Multicast|NextWay.Entities.Marketplace.Tendering.ProcessMessage":
                case "Multicast|Fenlalio.CommonLibrary.Entities.Vortalreceiver.FenlalioEnvelope":
                case "Multicast|Fenlalio.CommonLibrary.Entities.Vortalreceiver.DocumentReceiver":
                case "Multicast|Fenlalio.CommonLibrary.Entities.Vortalreceiver.FenlalioPackage":
                case "Multicast|Fenlalio.CommonLibrary.Entities.Vortalreceiver.FenlalioReceipt":
                case "Multicast|Fenlalio.CommonLibrary.Entities.Messages.Message":
                case "Multicast|NextWay.CommonBusiness.Entities.Events.BusinessEvent":
                case "Multicast|Fenlalio.CommonLibrary.Entities.Communications.CustomMailMessage":
                case "Multicast|ChangeStateOnOpportunityFromBuyerSide":
                case "Multicast|ChangeStateComplexOnOpportunityFromBuyerSide":
                case "Multicast|ChangeOpportunityDossierState":
                case "Multicast|ChangeOpportunityDossierStateRetro":
                case "Multicast|ChangeStateOnOpportunityFromBuyerSideRetro":
                case "Multicast|ChangeStateComplexOnOpportunityFromBuyerSideRetro":
                case "Multicast|MigrationChangeOpportunitiesDossierStateRetro":
                    consumerAgentClassName = "MulticastMessageConsumerAgent";
                    // The namespace part is
                    // Fenlalio.Communication.Library.FenlalioMessageConsumerAgent while the
                    // assembly is Fenlalio.Communication.Library.MulticastMessageConsumerAgent;
                    // both parts must match where the class is defined for Type.GetType to find
                    // it.
                    itemType = Type.GetType(string.Format("Fenlalio.Communication.Library.FenlalioMessageConsumerAgent.{0}, Fenlalio.Communication.Library.MulticastMessageConsumerAgent", consumerAgentClassName));
                    break;
                // The unprefixed mail message name; its Multicast form is in the group above.
                case "Fenlalio.CommonLibrary.Entities.Communications.CustomMailMessage":
                    consumerAgentClassName = "CustomMailMessageConsumerAgent";
                    itemType = Type.GetType(string.Format("Fenlalio.Communication.Library.CustomMailMessageConsumerAgent.{0}, Fenlalio.Communication.Library.CustomMailMessageConsumerAgent", consumerAgentClassName));
                    break;
                // Each of these seven names also appears with the Multicast prefix above, where it
                // goes to the multicast agent instead.
                case "ChangeStateOnOpportunityFromBuyerSide":
                case "ChangeOpportunityDossierState":
                case "ChangeStateComplexOnOpportunityFromBuyerSide":
                case "ChangeOpportunityDossierStateRetro":
                case "ChangeStateOnOpportunityFromBuyerSideRetro":
                case "ChangeStateComplexOnOpportunityFromBuyerSideRetro":
                case "MigrationChangeOpportunitiesDossierStateRetro":
                    consumerAgentClassName = "OpportunityDossierConsumerAgent";
                    // The type name is written out in full here rather than built from
                    // consumerAgentClassName.
                    itemType = Type.GetType("Fenlalio.Communication.Library.OpportunityDossierConsumerAgent.OpportunityDossierConsumerAgent, Fenlalio.Communication.Library.OpportunityDossierConsumerAgent");
                    break;
                // The class name here has no ConsumerAgent suffix, while the namespace and
                // assembly do.
                case "FinishPublishContract.CreateReceipt":
                    consumerAgentClassName = "FinishPublishContractCreateReceipt";
                    itemType = Type.GetType(string.Format("Fenlalio.Communication.Library.FinishPublishContractCreateReceiptConsumerAgent.{0}, Fenlalio.Communication.Library.FinishPublishContractCreateReceiptConsumerAgent", consumerAgentClassName));
                    break;

                // Only this exact name reaches the e-auction invitation agent; no prefixed form is
                // listed.
                case "XML.EAuctionNotification":
                    consumerAgentClassName = "EAuctionInvitationConsumerAgent";
                    itemType = Type.GetType(string.Format("Fenlalio.Communication.Library.EAuctionInvitationConsumerAgent.{0}, Fenlalio.Communication.Library.EAuctionInvitationConsumerAgent", consumerAgentClassName));
                    break;

                case "Fenlalio.CommonLibrary.Entities.AppProfiles.ServiceProvisionItem":
                    consumerAgentClassName = "FenlalioServiceConsumerAgent";
                    itemType = Type.GetType(string.Format("Fenlalio.Communication.Library.FenlalioServiceConsumerAgent.{0}, Fenlalio.Communication.Library.FenlalioServiceConsumerAgent", consumerAgentClassName));
                    break;

                // Loads another class from the ContractConsumerAgent assembly, like the contract
                // cases above.
                case "ContractDocument":
                    consumerAgentClassName = "ContractDocumentConsumerAgent";
                    itemType = Type.GetType(string.Format("Fenlalio.Communication.Library.ContractConsumerAgent.{0}, Fenlalio.Communication.Library.ContractConsumerAgent", consumerAgentClassName));
                    break;
                // Both procedure message names load one class from the
                // FenlalioMessageConsumerAgent assembly.
                case "ProcedureMessage.SendPublicMessageToCommunity":
                case "ProcedureMessage.GenerateWallEvents": 
                    consumerAgentClassName = "ProcedureMessageEventsConsumerAgent";
                    itemType = Type.GetType(string.Format("Fenlalio.Communication.Library.FenlalioMessageConsumerAgent.{0}, Fenlalio.Communication.Library.FenlalioMessageConsumerAgent", consumerAgentClassName));
                    break;
                // Loads a class from the same MessageConsumerAgent assembly as the request
                // notification cases.
                case "PublishBiddersRepliesList":
                    consumerAgentClassName = "PublishBiddersRepliesListConsumerAgent";
                    itemType = Type.GetType(string.Format("Fenlalio.Communication.Library.MessageConsumerAgent.{0}, Fenlalio.Communication.Library.MessageConsumerAgent", consumerAgentClassName));
                    break;
            }

            // A null itemType here covers both an unmatched name and a type name that Type.GetType
            // could not resolve.
            if (itemType != null)
            {
                // Needs a public parameterless constructor; the cast throws InvalidCastException
                // if the type does not implement IConsumerAgent.
                agent = (IConsumerAgent)Activator.CreateInstance(itemType);
            }
            // Callers get null, not an exception, when no agent is mapped.
            return agent;
        }
    }
}
