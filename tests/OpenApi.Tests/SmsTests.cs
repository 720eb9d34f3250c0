using System;
using System.Configuration;
using System.IO;
using System.Net;
using OpenApi.Net;
using Xunit;

namespace OpenApi.Tests
{
    /// <summary>LYSms against the gateway stand-in that tests/services/sms.sh starts.</summary>
    public class SmsTests
    {
        private static readonly string Port = Environment.GetEnvironmentVariable("OPENAPI_SMS_PORT");

        /// <summary>
        /// Runs a test in a new AppDomain whose config is app.config with the stand-in's port (picked at each
        /// run) in LYSms's addresses: Mono reads a domain's config once, so the test's own domain can't take it.
        /// </summary>
        private static void WithGateway(CrossAppDomainDelegate test)
        {
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            foreach (string key in new[] { "LYSms.IntranetURL", "LYSms.InternetURL" })
            {
                KeyValueConfigurationElement setting = config.AppSettings.Settings[key];
                setting.Value = new UriBuilder(setting.Value) { Port = int.Parse(Port) }.Uri.ToString();
            }
            AppDomainSetup setup = AppDomain.CurrentDomain.SetupInformation;
            setup.ConfigurationFile = Path.Combine(Environment.GetEnvironmentVariable("TEST_TMP"), "sms.config");
            config.SaveAs(setup.ConfigurationFile);

            AppDomain domain = AppDomain.CreateDomain("SmsTests", null, setup);
            try
            {
                Runner runner = (Runner)domain.CreateInstanceAndUnwrap(typeof(Runner).Assembly.FullName, typeof(Runner).FullName);
                string failure = runner.Run(test);
                Assert.True(failure == null, failure);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        /// <summary>Runs the test in its domain and hands back its failure as text.</summary>
        public class Runner : MarshalByRefObject
        {
            public string Run(CrossAppDomainDelegate test)
            {
                try
                {
                    test();
                    return null;
                }
                catch (Exception e)
                {
                    return e.ToString();
                }
            }
        }

        /// <summary>The message as the gateway keeps it, in JSON.</summary>
        private static string Kept(int id)
        {
            using (WebClient client = new WebClient())
            {
                return client.DownloadString("http://127.0.0.1:" + Port + "/Api/SmsApi/Messages/" + id);
            }
        }

        [Fact]
        public void CreatesAndSendsOnBothRoutes()
        {
            WithGateway(() =>
            {
                LYSms sms = new LYSms("SN-1", "tests") { Phone = "13800000000", Content = "created" };
                Assert.Contains("\"State\": \"created\"", Kept(sms.CreateMessage()));

                string sent = Kept(sms.Send10001("13800000001", "now", "OpenApi"));
                Assert.Contains("\"State\": \"sent\"", sent);
                Assert.Contains("\"Phone\": \"13800000001\"", sent);
                Assert.Contains("\"SendMode\": \"Sms10001\"", sent);
                string scheduled = Kept(sms.Send106("13800000002", "later", "OpenApi", DateTime.Now.AddDays(1)));
                Assert.Contains("\"State\": \"scheduled\"", scheduled);
                Assert.Contains("\"SendMode\": \"Sms106\"", scheduled);

                sms.IsIntranet = false;
                string internet = Kept(sms.Send10001("13800000003", "now", "OpenApi", DateTime.Now.AddDays(-1)));
                Assert.Contains("\"State\": \"sent\"", internet);
                Assert.Contains("\"IsIntranet\": \"False\"", internet);
                Assert.Contains("\"State\": \"scheduled\"", Kept(sms.Send106("13800000004", "later", "OpenApi", DateTime.Now.AddDays(1))));
            });
        }

        [Fact]
        public void GatewayErrorRaisesNetExceptionWithItsText()
        {
            WithGateway(() =>
            {
                LYSms sms = new LYSms("SN-1", "tests");
                Assert.Equal("Phone is required", Assert.Throws<LYNetException>(() => sms.Send10001("", "hello", "OpenApi")).Message);
            });
        }
    }
}
