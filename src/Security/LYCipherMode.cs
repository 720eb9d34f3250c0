/*
 * Cipher modes numbered 1~5, matching the values of .NET's CipherMode.
 */
namespace OpenApi.Security
{
    public enum LYCipherMode
    {
        CBC = 1,
        ECB = 2,
        OFB = 3,
        CFB = 4,
        CTS = 5
    }
}
