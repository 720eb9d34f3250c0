/*
 * Sends messages through LYSms to the gateway at OPENAPI_SMS_PORT and reads each one back by the
 * id LYSms returns, checking fields in the stored JSON text. Both send routes, Send10001 and
 * Send106, are covered with IsIntranet left as set by the constructor and with it set to false,
 * along with the error path where the gateway refuses a request.
 */
using System;
using System.Net;
using OpenApi.Net;
using Xunit;

namespace OpenApi.Tests
{
    /// <summary>LYSms against the gateway stand-in that tests/services/sms.sh starts.</summary>
    public class SmsTests
    {
        private static readonly string Port = Environment.GetEnvironmentVariable("OPENAPI_SMS_PORT");

        /// <summary>The message as the gateway keeps it, in JSON.</summary>
        private static string Kept(int id)
        {
            using (WebClient client = new WebClient())
            {
                // Fetches the gateway's stored JSON for a message by id over plain HTTP.
                return client.DownloadString("http://127.0.0.1:" + Port + "/Api/SmsApi/Messages/" + id);
            }
        }

        [Fact]
        public void CreatesAndSendsOnBothRoutes()
        {
            // The content holds & and +, which must reach the gateway unchanged.
            LYSms sms = new LYSms("SN-1", "tests") { Phone = "13800000000", Content = "shoes & bags 1+1" };
            string created = Kept(sms.CreateMessage());
            Assert.Contains("\"State\": \"created\"", created);
            Assert.Contains("\"Content\": \"shoes & bags 1+1\"", created);

            string sent = Kept(sms.Send10001("13800000001", "now", "OpenApi"));
            Assert.Contains("\"State\": \"sent\"", sent);
            Assert.Contains("\"Phone\": \"13800000001\"", sent);
            Assert.Contains("\"SendMode\": \"Sms10001\"", sent);
            // A send time one day ahead makes the gateway keep the message as scheduled.
            string scheduled = Kept(sms.Send106("13800000002", "later", "OpenApi", DateTime.Now.AddDays(1)));
            Assert.Contains("\"State\": \"scheduled\"", scheduled);
            Assert.Contains("\"SendMode\": \"Sms106\"", scheduled);

            sms.IsIntranet = false;
            // A send time in the past is sent at once. IsIntranet false is stored as the text
            // "False".
            string internet = Kept(sms.Send10001("13800000003", "now", "OpenApi", DateTime.Now.AddDays(-1)));
            Assert.Contains("\"State\": \"sent\"", internet);
            Assert.Contains("\"IsIntranet\": \"False\"", internet);
            Assert.Contains("\"State\": \"scheduled\"", Kept(sms.Send106("13800000004", "later", "OpenApi", DateTime.Now.AddDays(1))));
        }

        [Fact]
        public void GatewayErrorRaisesNetExceptionWithItsText()
        {
            LYSms sms = new LYSms("SN-1", "tests");
            // The gateway rejects an empty phone, and its error text becomes the exception
            // message.
            Assert.Equal("Phone is required", Assert.Throws<LYNetException>(() => sms.Send10001("", "hello", "OpenApi")).Message);
        }
    }
}
