/*
 * Inbox item states; Locked, value 0, is a new item's default.
 */
namespace Fenlalio.CommonLibrary.Entities.Communications
{
    public enum InboxStateEnum
    {
        Locked,
        InProgress,
        Processed,
        Failed
    }
}
