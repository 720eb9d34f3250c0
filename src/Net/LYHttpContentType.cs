/*
 * Names five HTTP body types: Form, MultiForm, Xml, Html and Json.
 */
namespace OpenApi.Net
{
    public enum LYHttpContentType
    {
        Form,
        MultiForm,
        Xml,
        Html,
        Json
    }
}
