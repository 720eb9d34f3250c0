/*
 * Holds one media control notification code, 953, named for successful completion.
 */
namespace OpenApi.API
{
    public enum MCINotify
    {
        MCI_Notify_Successful = 953
    }
}
