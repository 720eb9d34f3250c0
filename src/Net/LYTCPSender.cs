/*
 * Names three TCP sender values: Server, Client and Exception.
 */
namespace OpenApi.Net
{
    public enum LYTCPSender
    {
        Server,
        Client,
        Exception
    }
}
