/*
 * Recipient states; Pending, value 0, is a new address's default.
 */
namespace Fenlalio.CommonLibrary.Entities.Communications
{
    public enum CommunicationAddressStateEnum
    {
        Pending,
        Success,
        Failed
    }
}
