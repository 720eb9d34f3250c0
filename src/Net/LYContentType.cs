/*
 * Names two content types: Json and Xml.
 */
namespace OpenApi.Net
{
    public enum LYContentType
    {
        Json,
        Xml
    }
}
