/*
 * Two SMS send modes whose values equal the numbers in their names.
 */
namespace OpenApi.Net
{
    public enum LYSmsSendMode
    {
        Sms10001 = 10001,
        Sms106 = 106
    }
}
