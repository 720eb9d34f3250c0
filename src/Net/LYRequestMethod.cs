/*
 * Names four request methods; LYRestClient upper-cases a name to get the HTTP verb.
 */
namespace OpenApi.Net
{
    public enum LYRequestMethod
    {
        Get,
        Post,
        Put,
        Delete
    }
}
