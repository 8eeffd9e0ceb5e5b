/*
 * Error record states; FailedMaxRetries is the only value and the default.
 */
namespace Fenlalio.CommonLibrary.Entities.Communications
{
    public enum ItemErrorStateEnum
    {
        FailedMaxRetries
    }
}
