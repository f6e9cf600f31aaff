/*
 * Runs Alririo_OTA's update check against a local HTTP server. Serve answers every request with
 * one AppInfo XML. Check subscribes to the class's static events, calls Start_OTA, waits for
 * CheckForUpdateEvent and then ServerStateChanged, and always unsubscribes. One test covers a
 * newer version, an equal one and a stopped server. The other lets a check find an update, stops
 * the server, then calls DownloadUpdate, which takes no URL and so works from whatever that check
 * left in Alririo_OTA's static state. Because the state and events are static, the steps in each
 * test depend on their order.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AlveRa.Alririo_Class;
using Xunit;

namespace Tests
{
    // The update check as MainWindow and Page_OTA start it, against an AppInfo document served
    // on 127.0.0.1 at a port the system hands out.
    public class AlririoOtaTests
    {
        /// <summary>
        /// Upper bound for each event wait, so a check that never reports fails the test instead of
        /// hanging it.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Port 0 makes the system choose a free port; the listener stops at once so HttpListener
        /// can bind that port.
        /// </summary>
        private static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static HttpListener Serve(string url, string document)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(url.Substring(0, url.LastIndexOf('/') + 1));
            listener.Start();
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = listener.GetContext();
                    }
                    catch (HttpListenerException)
                    {
                        // GetContext throws once the listener is stopped, as happens when the
                        // using block disposes it, and that ends this loop.
                        return;
                    }
                    // Every request gets the same document, whatever path it asks for.
                    byte[] body = Encoding.UTF8.GetBytes(document);
                    context.Response.ContentType = "text/xml";
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            });
            return listener;
        }

        // Runs one check and returns what CheckForUpdateEvent got and whether ServerStateChanged fired.
        private static (Alririo_OTA.UpdateInfoEventArgs args, bool serverStateChanged) Check(string url)
        {
            Alririo_OTA.UpdateInfoEventArgs received = null;
            ManualResetEventSlim checkedEvent = new ManualResetEventSlim();
            ManualResetEventSlim stateChanged = new ManualResetEventSlim();
            Alririo_OTA.CheckForUpdateEventHandler onCheck = args => { received = args; checkedEvent.Set(); };
            EventHandler onState = (sender, e) => stateChanged.Set();
            Alririo_OTA.CheckForUpdateEvent += onCheck;
            Alririo_OTA.ServerStateChanged += onState;
            try
            {
                Alririo_OTA.Start_OTA(url);
                Assert.True(checkedEvent.Wait(Timeout));
                // When the check delivered null, as it does for an unreachable server, && skips
                // the state wait and reports false, so that case costs no 30-second wait.
                return (received, received != null && stateChanged.Wait(Timeout));
            }
            finally
            {
                Alririo_OTA.CheckForUpdateEvent -= onCheck;
                Alririo_OTA.ServerStateChanged -= onState;
            }
        }

        private static string AppInfo(Version version)
        {
            return "<AppInfo><SWversion>" + version + "</SWversion>" +
                   "<ReleaseNote>notes/ReleaseNote.html</ReleaseNote>" +
                   "<UpdateLink>files/AlveRa_Setup.exe</UpdateLink>" +
                   "<UpdateLink64>files/AlveRa_Setup_x64.exe</UpdateLink64></AppInfo>";
        }

        [Fact]
        public void Update_check_reports_a_newer_version_an_equal_one_and_an_unreachable_server()
        {
            // The entry assembly's version is what InstalledVersion is expected to equal below.
            Version installed = Assembly.GetEntryAssembly().GetName().Version;
            string baseUrl = "http://127.0.0.1:" + FreePort() + "/AlveRa/";
            string url = baseUrl + "AlveRa_version.xml";

            Version newer = new Version(installed.Major, installed.Minor, installed.Build, installed.Revision + 1);
            using (Serve(url, AppInfo(newer)))
            {
                var (args, serverStateChanged) = Check(url);

                Assert.True(serverStateChanged);
                Assert.True(Alririo_OTA.IsWithNewversion());
                Assert.True(args.IsUpdateAvailable);
                Assert.Equal(newer, args.CurrentVersion);
                Assert.Equal(installed, args.InstalledVersion);
                // The relative ReleaseNote path is expected to be resolved against the folder that
                // holds the version XML.
                Assert.Equal(baseUrl + "notes/ReleaseNote.html", args.ChangelogURL);
                // A 64-bit process is expected to get UpdateLink64, and a 32-bit one UpdateLink.
                Assert.Equal(baseUrl + (Environment.Is64BitProcess ? "files/AlveRa_Setup_x64.exe" : "files/AlveRa_Setup.exe"), args.DownloadURL);
            }

            using (Serve(url, AppInfo(installed)))
            {
                var (args, serverStateChanged) = Check(url);

                Assert.True(serverStateChanged);
                Assert.False(Alririo_OTA.IsWithNewversion());
                Assert.False(args.IsUpdateAvailable);
            }

            // Both listeners are disposed by now, so nothing answers on the port and the check is
            // expected to report null.
            var (unreachable, _) = Check(url);

            Assert.Null(unreachable);
            Assert.False(Alririo_OTA.IsWithNewversion());
        }

        // A download that fails, here because the server is gone, starts no installer and does
        // not end the app.
        [Fact]
        public void A_failed_download_starts_no_installer()
        {
            Version installed = Assembly.GetEntryAssembly().GetName().Version;
            Version newer = new Version(installed.Major, installed.Minor, installed.Build, installed.Revision + 1);
            string url = "http://127.0.0.1:" + FreePort() + "/AlveRa/AlveRa_version.xml";
            using (Serve(url, AppInfo(newer)))
            {
                Assert.True(Check(url).args.IsUpdateAvailable);
            }

            ManualResetEventSlim completed = new ManualResetEventSlim();
            // Runs on every download state change but sets the event only once mIsComplete is
            // true.
            EventHandler onDownload = (sender, e) => { if (Alririo_OTA.mIsComplete) completed.Set(); };
            Alririo_OTA.DownloadStateChanged += onDownload;
            try
            {
                Alririo_OTA.DownloadUpdate();

                Assert.False(completed.Wait(TimeSpan.FromSeconds(3)));
                Assert.False(Alririo_OTA.mIsComplete);
            }
            finally
            {
                Alririo_OTA.DownloadStateChanged -= onDownload;
                File.Delete(Path.Combine(Path.GetTempPath(), "AlveRa_" + newer.ToString().Replace(".", "") + ".exe"));
            }
        }
    }
}
