/*
 * Drives the add-in's SMS window end to end against a local HTTP endpoint. Each test points the
 * shared ThisAddIn.settings at a port through Use, then fills and submits a window through Send.
 * It then checks the status text, whether the window stayed open, and what the endpoint wrote to
 * its outbox file. Because Use changes static settings, every SMS test calls it before Send. One
 * test uses a bare TcpListener instead of the script, because it must control when the reply
 * arrives.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using Newtonsoft.Json.Linq;
using OutSMS.Forms;
using Xunit;

namespace OutSMS.Tests
{
    public class SendTests
    {
        /// <summary>
        /// Shared by the gateway command line and Use; the refusal test passes a different key to
        /// get an access error back.
        /// </summary>
        private const string Key = "test-key";

        // The gateway stand-in on a free port of this machine, with the proxy credentials it asks for, if any
        private sealed class Gateway : IDisposable
        {
            /// <summary>
            /// Set by FreePort when the object is built, before the constructor body starts the
            /// script on that port.
            /// </summary>
            internal readonly int Port = FreePort();
            /// <summary>
            /// GetTempFileName creates an empty file, so Sent has no entries until the script
            /// appends a line.
            /// </summary>
            internal readonly string Outbox = Path.GetTempFileName();
            private readonly Process process;

            internal Gateway(string proxyCredentials = "")
            {
                // The script runs from the test assembly's folder, so gateway.py is looked up next
                // to the built tests; with the default empty proxyCredentials it gets no
                // credentials argument.
                process = Process.Start(new ProcessStartInfo("python3", $"gateway.py {Port} {Key} {Outbox} {proxyCredentials}")
                {
                    UseShellExecute = false,
                    WorkingDirectory = Path.GetDirectoryName(typeof(Gateway).Assembly.Location)
                });
                // Polls until a TCP connect succeeds, at most 100 times with 100 ms waits, about
                // ten seconds; after that the constructor returns whether or not the port answers.
                for (int i = 0; i < 100 && !Listening(Port); i++)
                    Thread.Sleep(100);
            }

            /// <summary>
            /// Rereads the outbox on every access and parses one JSON object per line, so each use
            /// sees what has been written so far.
            /// </summary>
            internal JObject[] Sent => File.ReadAllLines(Outbox).Select(JObject.Parse).ToArray();

            public void Dispose() => process.Kill();

            private static bool Listening(int port)
            {
                try
                {
                    // A successful connect shows the script has bound the port; the client is
                    // closed at once.
                    new TcpClient("127.0.0.1", port).Close();
                    return true;
                }
                catch (SocketException)
                {
                    return false;
                }
            }
        }

        private static int FreePort()
        {
            // Port 0 lets the system pick an unused port. The listener stops right away, so
            // nothing answers there afterwards, which the unreachable-gateway case relies on.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Writes into the settings object the add-in reads. UseProxy is on only when a proxy port
        /// is given, but the proxy address and credentials are always set, matching what the proxy
        /// test passes to Gateway.
        /// </summary>
        private static void Use(string url, string key, string proxyPort = null)
        {
            var settings = ThisAddIn.settings;
            (settings.IPOrDomain, settings.ApiKey, settings.UseProxy) = (url, key, proxyPort != null);
            (settings.ProxyIp, settings.Port, settings.Username, settings.Password) = ("127.0.0.1", proxyPort, "proxy", "secret");
        }

        // Sends body to the numbers from a new SMS window in Unicode, one SMS long, taking the steps given while it sends;
        // the status shown, and whether the window stayed open
        private static (string status, bool open) Send(string to, string body, params (Func<Form, bool>, Action<Form>)[] whileSending)
        {
            string status = null;
            // closed is flipped by FormClosed, so open ends false when clicking Send closed the
            // window itself.
            bool open = false, closed = false;
            Outlook.NewSms(w =>
            {
                w.FormClosed += (s, e) => closed = true;
                Outlook.Find<TextBox>(w, "txtTo").Text = to;
                Outlook.Find<TextBox>(w, "Body").Text = body;
                // One SMS in Unicode caps the body at 70 characters, which the delivery test
                // checks.
                Outlook.Enter(w, "txtNoSMS", "1");
                Outlook.Item(w, "btnUnicode").PerformClick();
                Outlook.Find<Button>(w, "Send").PerformClick();
                open = !closed;
                // Closes the window if it stayed open, so later tests do not start with it.
                w.Close();
            }, whileSending.Append(Outlook.On<StatusForm>(f =>
            {
                status = Outlook.Find<Label>(f, "lblStatus").Text;
                Outlook.Find<Button>(f, "btnClose").PerformClick();
            }, f => Outlook.Find<Button>(f, "btnClose").Enabled)).ToArray());
            return (status, open);
        }

        [Fact]
        public void SendDeliversTheCutBodyToEveryNumberAndClosesTheWindow()
        {
            using (var gateway = new Gateway())
            {
                Use($"http://127.0.0.1:{gateway.Port}", Key);
                // Two numbers with a space after the comma and a 100-character body; with one
                // Unicode SMS each number receives 1 × 70 = 70 characters.
                var (status, open) = Send("+491701111111, +491702222222", new string('ü', 100));

                Assert.Equal("The SMS was sent successfully.", status);
                Assert.False(open);
                Assert.Equal(new[] { "+491701111111", "+491702222222" }, gateway.Sent.Select(s => (string)s["to"]));
                Assert.All(gateway.Sent, s => Assert.Equal(new string('ü', 70), (string)s["message"]));
                Assert.All(gateway.Sent, s => Assert.Equal("1", (string)s["unicode"]));
            }
        }

        [Fact]
        public void ARefusedOrUnreachableGatewayIsShownAndTheWindowStaysOpen()
        {
            using (var gateway = new Gateway())
            {
                Use($"http://127.0.0.1:{gateway.Port}", "wrong-key");
                // The wrong key brings back the gateway's error text behind an "Error." prefix,
                // the window stays open, and the outbox stays empty.
                Assert.Equal(("Error.Invalid access token.", true), Send("+491701111111", "Hello"));
                Assert.Empty(gateway.Sent);
            }

            // A fresh port with nothing listening makes the connection fail, and the refusal text
            // reaches the status label.
            Use($"http://127.0.0.1:{FreePort()}", Key);
            var (status, open) = Send("+491701111111", "Hello");
            Assert.Contains("refused", status, StringComparison.OrdinalIgnoreCase);
            Assert.True(open);
        }

        [Fact]
        public void WithUseProxyTheSmsGoesThroughTheProxyWithItsCredentials()
        {
            using (var proxy = new Gateway("proxy secret"))
            {
                // With UseProxy set, the request goes to the script on proxy.Port instead of the
                // gateway host, and the message shows up in the proxy's outbox.
                Use("http://sms.gateway.invalid", Key, proxy.Port.ToString());
                Assert.Equal("The SMS was sent successfully.", Send("+491701111111", "Hello").status);
                Assert.Equal("Hello", (string)proxy.Sent.Single()["message"]);
            }
        }

        [Fact]
        public void TheStatusWindowStaysUntilSendingEndsAndThenTheWindowCloses()
        {
            // A bare listener, so the test decides when the HTTP reply is sent.
            var gateway = new TcpListener(IPAddress.Loopback, 0);
            gateway.Start();
            Use($"http://127.0.0.1:{((IPEndPoint)gateway.LocalEndpoint).Port}", Key);
            bool stayed = false;
            Socket answered = null;
            // This handler is paired with btnClose still disabled, that is, while the add-in waits
            // for the reply.
            var (status, open) = Send("+491701111111", "Hello", Outlook.On<StatusForm>(f =>
            {
                // Close is tried before any reply exists; if Visible is still true afterwards, the
                // status form refused to close in the middle of sending.
                f.Close();
                stayed = f.Visible;
                answered = gateway.AcceptSocket();
                // A minimal HTTP response; Content-Length 17 is the byte count of
                // {"result":"OK;1"}, which the add-in shows as success.
                answered.Send(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 17\r\n\r\n{\"result\":\"OK;1\"}"));
            }, f => !Outlook.Find<Button>(f, "btnClose").Enabled));
            // answered stays null if the handler never ran, hence the null check.
            answered?.Close();
            gateway.Stop();

            Assert.True(stayed);
            Assert.Equal(("The SMS was sent successfully.", false), (status, open));
        }

        [Fact]
        public void SendingAMailIsLeftAlone()
        {
            var mail = (MailItem)Outlook.Explorer.Application.CreateItem(OlItemType.olMailItem);
            mail.Display(false);
            // A mail's Send is not stopped, so its inspector ends up disposed.
            Outlook.Find<Button>(mail.GetInspector, "Send").PerformClick();
            Assert.True(mail.GetInspector.IsDisposed);
        }
    }
}
