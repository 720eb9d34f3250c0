/*
 * Drives the two modem classes over the serial port named by OPENAPI_MODEM_PORT and checks the
 * exact bytes they write, which the modem process appends to a "received" file in
 * OPENAPI_MODEM_DIR. Forget empties that file before a batch of commands, and Received polls it
 * until enough bytes have arrived, so each comparison covers everything sent since the last
 * Forget. The CDMA test also feeds a message in through an "incoming" file and checks the text
 * raised by DataReceived.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using OpenApi.IO.Modem;
using Xunit;

namespace OpenApi.Tests
{
    /// <summary>
    /// Against the modem stand-in (stubs/modem, started by tests/services/modem.sh), one test at a
    /// time as both share it.
    /// </summary>
    public class ModemTests
    {
        private static readonly string Port = Environment.GetEnvironmentVariable("OPENAPI_MODEM_PORT");
        private static readonly string Folder = Environment.GetEnvironmentVariable("OPENAPI_MODEM_DIR");

        /// <summary>
        /// Empties the log, so the next Received sees only what is written after this call.
        /// </summary>
        private static void Forget() { File.WriteAllText(Path.Combine(Folder, "received"), ""); }

        // What the stand-in received since Forget, once it is as long as expected or after 5 s.
        private static string Received(string expected)
        {
            string received = "";
            // At most 100 reads with 50 ms between them give the 5 s limit. Reading stops once the
            // length is reached, so extra or wrong bytes still fail the equality check instead of
            // stalling the test.
            for (int i = 0; i < 100 && received.Length < expected.Length; i++, Thread.Sleep(50))
            {
                // ISO-8859-1 maps each byte to one char, so control bytes such as 0x00 and 0x1a
                // pass into the string unchanged and lengths compare byte for byte.
                received = Encoding.GetEncoding("iso-8859-1").GetString(File.ReadAllBytes(Path.Combine(Folder, "received")));
            }
            return received;
        }

        [Fact]
        public async Task HayesModem()
        {
            LYModem modem = new LYModem(Port);
            List<string> events = new List<string>();
            modem.DialStart += (sender, e) => events.Add("start " + sender.State);
            modem.DialCompleted += (sender, e) => events.Add("completed");
            Forget();
            // The line has a dial tone, so no NO DIALTONE comes: closing the port ends the 10 s wait.
            Task dial = Task.Run(() => modem.Dial("10086"));
            Assert.Equal("ATDT10086\r", Received("ATDT10086\r"));
            modem.Close();
            await dial;
            // DialStart was raised while State was Dialing, and DialCompleted was raised even
            // though the dial ended by the port closing.
            Assert.Equal(new[] { "start Dialing", "completed" }, events);
            modem.HandUp();
            Assert.Equal(LYModemState.HandUp, modem.State);
            modem.Mute();
            // Forget was not called again, so the log still starts with the dial command.
            Assert.Equal("ATDT10086\rATH0\rATM0\r", Received("ATDT10086\rATH0\rATM0\r"));
            modem.Close();
        }

        [Fact]
        public void CdmaModem()
        {
            LYCDMAModem modem = new LYCDMAModem(Port);
            StringBuilder data = new StringBuilder();
            modem.DataReceived += (sender, e) => { lock (data) { data.Append(e.Text); } };
            Forget();
            modem.Dial("10086");
            modem.HandUp();
            modem.SendSms("10086", "hello");
            modem.SendSms("10086", "中文");
            // AT+CNMI=2,2,0,0,0 comes before ATH and before each AT+CMGS. The message with
            // non-ASCII text adds AT+ZMSGL=6,4 and is sent as raw bytes, while the ASCII one is
            // sent as plain text. Each message ends with 0x1a.
            string expected = "ATD10086;\rAT+CNMI=2,2,0,0,0\rATH\rAT+CNMI=2,2,0,0,0\rAT+CMGS=\"10086\"\rhello\x1a"
                + "AT+CNMI=2,2,0,0,0\rAT+ZMSGL=6,4\rAT+CMGS=\"10086\"\r\x4e\x2d\x65\x87\x00\x1a";
            Assert.Equal(expected, Received(expected));

            File.WriteAllText(Path.Combine(Folder, "incoming"), "13800138000 hi there\n");
            // Waits up to 5 s in 50 ms steps. The modem reports the message as a +CMT line with
            // the sender in quotes, followed by its text.
            for (int i = 0; i < 100 && !data.ToString().Contains("hi there"); i++) { Thread.Sleep(50); }
            Assert.Contains("+CMT: \"13800138000\"", data.ToString());
            Assert.Contains("hi there", data.ToString());

            Forget();
            modem.ClearSMS();
            modem.Restart();
            // Restart must raise the ZIND: RUIM report through DataReceived before it returns,
            // because this check does not poll.
            Assert.Contains("ZIND: RUIM", data.ToString());
            Assert.Equal("AT+CMGD=1,4\rAT+ZPWROFF\r", Received("AT+CMGD=1,4\rAT+ZPWROFF\r"));
        }
    }
}
