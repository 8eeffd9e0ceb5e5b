/*
 * Runs one inbox item through a subclass's ProcessItem and records the outcome for each recipient
 * and for the item. Process picks the recipients that have not yet succeeded, raises retry
 * counters for those that failed before, calls ProcessItem, and matches each returned
 * ProcessReport to a recipient by GlobalIdentifier. It then sets the item's state. On failure it
 * either requeues the item or, once retries are used up, writes an error record, and in every case
 * it persists the item. The protected Add*ToProcessReportList helpers let subclasses build the
 * report list that ProcessItem returns.
 */
namespace Fenlalio.Communication.Library.ConsumerAgent
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using NextWay.Services.Community.Contracts.Administration;
    using Fenlalio.CommonLibrary.SOA;
    using Fenlalio.CommonLibrary.Common;
    using Fenlalio.CommonLibrary.Common.Helpers;
    using Fenlalio.CommonLibrary.Entities;
    using Fenlalio.CommonLibrary.Entities.Communications;

    /// <summary>
    /// Subclasses supply only ProcessItem; the retry, state and persistence rules in Process are
    /// shared by all of them.
    /// </summary>
    public abstract class ConsumerAgentBase : IConsumerAgent
    {
        /// <summary>
        /// Holds the retry limit after the first read, so the app setting is read at most once per
        /// agent instance.
        /// </summary>
        private int? _maxNumberOfRetries = null;

        protected int MaxNumberOfRetries
        {
            get
            {
                if (!_maxNumberOfRetries.HasValue)
                {
                    // A missing MaxRetryCount setting gives Convert.ToInt32(null) = 0, so every
                    // retry counter counts as at the limit; a non-numeric value throws
                    // FormatException here.
                    _maxNumberOfRetries = Convert.ToInt32(ConfigurationManager.AppSettings["MaxRetryCount"]);
                }
                return _maxNumberOfRetries.Value;
            }
        }

        /// <summary>
        /// Returns true only when the item ends in the Processed state. processedRecipients gets
        /// only the identifiers that succeeded in this call, not those that had succeeded before.
        /// </summary>
        public bool Process(InboxItem item, bool isAsyncCall, out List<Guid> processedRecipients)
        {
            // Keeps the item's RetryCounter from rising by more than one per call, however many
            // recipients had failed.
            var retryCounterIncreased = false;
            IEnumerable<ProcessReport> processResult = null;
            var recipients = new List<CommunicationAddress>();
            processedRecipients = new List<Guid>();

            // Example: with recipients A Success, B Failed and C Failed, B and C are sent again
            // with RetryCounter +1 each, the item's counter goes up by 1, and A is skipped.
            // Recipients in any other non-Success state are sent without counting a retry.
            foreach (var recipient in item.Recipients)
                if (recipient.State != CommunicationAddressStateEnum.Success)
                {
                    recipients.Add(recipient);
                    if (recipient.State == CommunicationAddressStateEnum.Failed)
                    {
                        recipient.RetryCounter++;
                        if (!retryCounterIncreased)
                        {
                            item.RetryCounter++;
                            retryCounterIncreased = true;
                        }

                    }
                }
            // An exception from ProcessItem becomes an error report for every target recipient, so
            // the state handling below still runs and the item is still persisted.
            try
            {
                processResult = ProcessItem(item, recipients);
            }
            catch (Exception ex)
            {
                var resultFromException = new List<ProcessReport>();
                foreach (var recipient in recipients)
                    resultFromException.Add(new ProcessReport()
                    {
                        HasErrors = true,
                        ErrorMessage = ex.GetAllMessagesAndStackTrace(),
                        RecipientIdentifier = recipient.GlobalIdentifier
                    });

                processResult = resultFromException;
            }

            foreach (var report in processResult)
            {
                // Reports are matched against the target recipients chosen above, not against all
                // of the item's recipients.
                var recipient = recipients.Find(rec => rec.GlobalIdentifier == report.RecipientIdentifier);
                if (report.HasErrors)
                {
                    recipient.State = CommunicationAddressStateEnum.Failed;
                    // When several recipients fail, the item keeps only the last error message
                    // seen in this loop.
                    item.ErrorMessage = recipient.ErrorMessage = report.ErrorMessage;
                    // A Locked item is moved to InProgress on its first recipient error.
                    if (item.State == InboxStateEnum.Locked)
                        item.State = InboxStateEnum.InProgress;
                }
                else
                {
                    recipient.State = CommunicationAddressStateEnum.Success;
                    processedRecipients.Add(report.RecipientIdentifier);
                }
            }

            // Checks all recipients of the item, including those that succeeded before this call;
            // an item with no recipients counts as Processed.
            if (item.Recipients.TrueForAll(rec => rec.State == CommunicationAddressStateEnum.Success))
                item.State = InboxStateEnum.Processed;
            else if (!isAsyncCall || item.RetryCounter >= this.MaxNumberOfRetries)
            {
                item.State = InboxStateEnum.Failed;

                //Send System Notification Service notification of problem
                if (ConfigurationManager.AppSettings["SystemNotificationEnabled"] != null &&
                    Convert.ToBoolean(ConfigurationManager.AppSettings["SystemNotificationEnabled"]) &&
                    item.ContentClassName == "Fenlalio.CommonLibrary.Entities.Vortalreceiver.FenlalioPackage")
                {
                    var requestMessage = new SendSystemNotificationRequestMessage(
                        new RequestMessageInfo
                        {
                            ApplicationName = CommonSettings.ApplicationName,
                            CompanyCode = CommonSettings.SystemCompanyCode,
                            UserCode = CommonSettings.SystemUserCode
                        });

                    requestMessage.MessageSubject = "[Nextway - Warning] - An inboxitem is in failed state!";
                    // The body is HTML and embeds the item's content data and company code.
                    requestMessage.MessageBody = "<br>We hereby to inform that one reply/envelope sent to a request with inboxitem content: <br><br><b>" + item.ContentData + "</b><br><br> from the Supplier Code: <b>" + item.CompanyCode + "</b>, are with delay problems in the \"Replies Queing System\".<br><br><b>Make sure to solve this issue imediately for security and legal issues mitigation with our clients!</b>";

                    try
                    {
                        using (var svc = new AdministrationServiceClient())
                        {
                            svc.SendSystemNotification(requestMessage);
                        }
                    }
                    catch (Exception)
                    {
                        //A notification that cannot be sent must not keep the failed item from being requeued and saved
                    }
                }

                // For an item still below the retry limit (possible only on a synchronous call)
                // this requeues it; at or above the limit it writes an error record instead.
                ProcessInboxItemError(item);

            }

            // Saved on every path, including success and the asynchronous case that is still
            // retrying.
            item.Persist();
            return item.State == InboxStateEnum.Processed;
        }

        private void ProcessInboxItemError(InboxItem item)
        {
            // Same limit test as in Process; this method is reached only after the item is set to
            // Failed.
            if (item.RetryCounter >= this.MaxNumberOfRetries)
            {
                InsertInboxErrorMaxRetry(item);
            }
            else
                InboxItemQueueHelper.SendToQueue(item.ContentClassName, item.Id, (int)item.Priority);

        }


        /// <summary>
        /// Writes an error record tied to the item's Id, carrying its content class, its priority
        /// and the local time, marked FailedMaxRetries.
        /// </summary>
        public void InsertInboxErrorMaxRetry(InboxItem inboxItem)
        {
            var inboxError = new InboxItemError
            {
                IdInboxItem = inboxItem.Id,
                State = ItemErrorStateEnum.FailedMaxRetries,
                Timestamp = DateTime.Now,
                ContentClassName = inboxItem.ContentClassName,
                Priority = inboxItem.Priority
            };

            inboxError.Persist();
        }

        /// <summary>
        /// Appends one report and returns the same list instance, so calls can be chained.
        /// </summary>
        private List<ProcessReport> UpdateProcessReportList(List<ProcessReport> list, CommunicationAddress recipient, bool hasError,
            string errorMsg)
        {
            list.Add(new ProcessReport
            {
                RecipientIdentifier = recipient.GlobalIdentifier,
                HasErrors = hasError,
                ErrorMessage = errorMsg
            });
            return list;
        }

        /// <summary>
        /// Gives every recipient the same error flag and message; an empty sequence leaves the list
        /// unchanged.
        /// </summary>
        private List<ProcessReport> UpdateProcessReportList(List<ProcessReport> list, IEnumerable<CommunicationAddress> recipients, bool hasError, string errorMsg)
        {
            foreach (var recipient in recipients)
            {
                UpdateProcessReportList(list, recipient, hasError, errorMsg);
            }

            return list;
        }

        /// <summary>
        /// Passes a null list, which the overload below replaces with a new one.
        /// </summary>
        protected List<ProcessReport> AddSuccessToProcessReportList(IEnumerable<CommunicationAddress> recipients)
        {
            return AddSuccessToProcessReportList(null, recipients);
        }

        protected List<ProcessReport> AddSuccessToProcessReportList(CommunicationAddress recipient)
        {
            return AddSuccessToProcessReportList(null, recipient);
        }

        protected List<ProcessReport> AddSuccessToProcessReportList(List<ProcessReport> list, IEnumerable<CommunicationAddress> recipients)
        {
            // A null list means start a new one; otherwise the caller's list is appended to and
            // returned.
            var rList = list ?? new List<ProcessReport>();
            return UpdateProcessReportList(rList, recipients, false, null);
        }

        protected List<ProcessReport> AddSuccessToProcessReportList(List<ProcessReport> list, CommunicationAddress recipient)
        {
            var rList = list ?? new List<ProcessReport>();
            return UpdateProcessReportList(rList, recipient, false, null);
        }

        protected List<ProcessReport> AddErrorsToProcessReportList(List<ProcessReport> list, IEnumerable<CommunicationAddress> recipients, string errorMsg)
        {
            var rList = list ?? new List<ProcessReport>();
            return UpdateProcessReportList(rList, recipients, true, errorMsg);
        }

        protected List<ProcessReport> AddErrorsToProcessReportList(List<ProcessReport> list, IEnumerable<CommunicationAddress> recipients, Exception ex)
        {
            var rList = list ?? new List<ProcessReport>();
            // The error text for each recipient is the exception's full messages and stack trace.
            return UpdateProcessReportList(rList, recipients, true, ex.GetAllMessagesAndStackTrace());
        }

        protected List<ProcessReport> AddErrorsToProcessReportList(List<ProcessReport> list, CommunicationAddress recipient, string errorMsg)
        {
            var rList = list ?? new List<ProcessReport>();
            return UpdateProcessReportList(rList, recipient, true, errorMsg);
        }

        protected List<ProcessReport> AddErrorsToProcessReportList(List<ProcessReport> list, CommunicationAddress recipient, Exception ex)
        {
            var rList = list ?? new List<ProcessReport>();
            return UpdateProcessReportList(rList, recipient, true, ex.GetAllMessagesAndStackTrace());
        }
        
        /// <summary>
        /// Process matches each returned report to a target recipient by GlobalIdentifier and
        /// treats a thrown exception as failure of all targets.
        /// </summary>
        public abstract IEnumerable<ProcessReport> ProcessItem(InboxItem item, IEnumerable<CommunicationAddress> targetRecipients);
    }

    /// <summary>
    /// Process Report
    /// </summary>
    public class ProcessReport
    {
        /// <summary>
        /// Value that identifies the Comm Recipient
        /// </summary>
        public Guid RecipientIdentifier { get; set; }

        /// <summary>
        /// Process result
        /// </summary>
        public bool HasErrors { get; set; }

        /// <summary>
        /// Error message if HasErrors == true
        /// </summary>
        public string ErrorMessage { get; set; }
    }
}
