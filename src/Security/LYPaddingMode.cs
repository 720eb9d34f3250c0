/*
 * Padding modes numbered 1~5, matching the values of .NET's PaddingMode.
 */
namespace OpenApi.Security
{
    public enum LYPaddingMode
    {
        None = 1,
        PKCS7 = 2,
        Zeros = 3,
        ANSIX923 = 4,
        ISO10126 = 5
    }
}
