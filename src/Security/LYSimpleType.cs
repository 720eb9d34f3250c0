/*
 * Names two simple types: Normal and Aes.
 */
namespace OpenApi.Security
{
    public enum LYSimpleType
    {
        Normal,
        Aes
    }
}
