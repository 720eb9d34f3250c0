/*
 * Names five hash algorithms: Md5, Sha1, Sha384, Sha256 and Sha512.
 */
namespace OpenApi.Security
{
    public enum LYHasher
    {
        Md5,
        Sha1,
        Sha384,
        Sha256,
        Sha512
    }
}
