/*
 * Checks a remote XML app cast for a newer release, and can download and launch that release.
 * Start_OTA runs BackgroundWorkerDoWork on a BackgroundWorker. That method reads the entry
 * assembly's title and version, fetches and parses the cast, stores the results in static fields
 * and raises CheckForUpdateEvent, passing null on failure. The completion handler then logs the
 * outcome and raises ServerStateChanged once before clearing its subscribers. DownloadUpdate
 * relies on the DownloadURL and CurrentVersion left by a finished check. It saves the installer to
 * the temp folder and reports progress through static fields and DownloadStateChanged; on success
 * it starts the installer and ends this process.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Cache;
using System.Reflection;
using System.Windows;
using System.Text.RegularExpressions;
using System.Xml;
using CalteNor.Alririo_Class;

namespace AlveRa.Alririo_Class
{
    public class Alririo_OTA
    {
        /// <summary>
        /// Set from the ReleaseNote and UpdateLink (or UpdateLink64) nodes by a check; nothing
        /// resets these between checks, so a cast lacking a node leaves the earlier value in place.
        /// </summary>
        internal static string ChangeLogURL;
        internal static string DownloadURL;
        internal static string AppTitle;

        /// <summary>
        /// Version read from the cast's SWversion node, i.e. the server's offer; InstalledVersion
        /// holds the entry assembly's own version.
        /// </summary>
        internal static Version CurrentVersion;

        internal static Version InstalledVersion;

        internal static bool IsWinFormsApplication;

        /// <summary>
        /// Reset to false at the start of every check and set true only when CurrentVersion &gt;
        /// InstalledVersion; IsWithNewversion returns it.
        /// </summary>
        internal static bool IsFindNewVersion = false;

        public static bool SetbackgroundUpdate = false;

        public static string AppCastURL;
        private static BackgroundWorker backgroundWorker;

        public static event CheckForUpdateEventHandler CheckForUpdateEvent;

        public static event EventHandler ServerStateChanged; //Server

        public static event EventHandler DownloadStateChanged; //dialog

        /// <summary>
        /// Each call builds a new worker and replaces the previous reference, so
        /// Cancel_QueryServer_backgroundworker only reaches the latest one.
        /// </summary>
        public static void Start_OTA(string appCast)
        {
            AppCastURL = appCast;

            backgroundWorker = new BackgroundWorker();
            backgroundWorker.DoWork +=
                new DoWorkEventHandler(BackgroundWorkerDoWork);
            // Cancellation must be enabled, or CancelAsync throws InvalidOperationException.
            backgroundWorker.WorkerSupportsCancellation = true;
            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(background_backgroundWorker_WorkerCompleted);

            //execute async query to server and check for update
            if (backgroundWorker.IsBusy != true)
            {
                backgroundWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Requests cancellation, which DoWork honours only at its single check after the response
        /// arrives; the worker is disposed whether or not it was busy.
        /// </summary>
        public static void Cancel_QueryServer_backgroundworker()
        {
            if (backgroundWorker is not null)
            {
                if (backgroundWorker.IsBusy) { backgroundWorker.CancelAsync(); }

                backgroundWorker.Dispose();
            }
        }

        #region Check new version and fire Events

        /// <summary>
        /// Runs after DoWork ends in any way. e.Error is set when DoWork throws, for example a
        /// FormatException from new Version on a malformed SWversion; then listeners get
        /// CheckForUpdateEvent(null) and the ServerStateChanged subscribers are dropped without
        /// being called.
        /// </summary>
        private static void background_backgroundWorker_WorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error is not null)
            {
                Debug.WriteLine("Alririo: Alririo OTA: check failed, " + e.Error.Message);
                Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " Alririo OTA: check failed, " + e.Error.Message, true);
                if (CheckForUpdateEvent != null)
                {
                    CheckForUpdateEvent(null);
                }
                ServerStateChanged = null; //avoid call multiple times
                return;
            }

            // Also reached after DoWork's early-return failure paths and after cancellation; those
            // leave IsFindNewVersion false, so they log "Up to date".
            if (IsFindNewVersion)
            {
                Debug.WriteLine("Alririo: Alririo OTA: Is New version = " + IsFindNewVersion + ", Version = " + CurrentVersion?.ToString());
                Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " Alririo OTA: Is New version = " + IsFindNewVersion + ", Version = " + CurrentVersion?.ToString(), true);
            }
            else
            {
                Debug.WriteLine("Alririo: Alririo OTA: Up to date.");
                Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + "" + " Alririo OTA: Alririo OTA: Up to date.", true);
            }

            // DoWork's failure paths clear ServerStateChanged first, so it fires only after a
            // complete check or a cancellation; clearing it afterwards means each subscription is
            // notified at most once, and a later Start_OTA needs fresh subscribers.
            if (ServerStateChanged is not null)
            {
                //Fire multicast delegate
                ServerStateChanged(null, EventArgs.Empty);
            }

            if (ServerStateChanged is not null)
            {
                ServerStateChanged = null; //avoid call multiple times
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread, so the CheckForUpdateEvent handlers raised here also run
        /// off the UI thread.
        /// </summary>
        private static void BackgroundWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            IsFindNewVersion = false;
            Assembly assembly = Assembly.GetEntryAssembly();
            var title = (AssemblyTitleAttribute)GetAttribute(assembly, typeof(AssemblyTitleAttribute));
            // Falls back to the assembly's simple name when no AssemblyTitleAttribute is present.
            AppTitle = title is not null ? title.Title : assembly.GetName().Name;

            InstalledVersion = assembly.GetName().Version;

            var request = WebRequest.Create(AppCastURL);
            // NoCacheNoStore bypasses HTTP caches, so a newly published cast is seen on the next
            // check.
            request.CachePolicy = new HttpRequestCachePolicy(
                            HttpRequestCacheLevel.NoCacheNoStore);

            WebResponse response;
            try
            {
                response = request.GetResponse();
                Debug.WriteLine("Alririo: Alririo OTA: GetResponse");
                Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " Alririo OTA: GetResponse", true);
            }
            catch (Exception)
            {
                // Any request failure, such as DNS, a timeout or an HTTP error status that
                // GetResponse turns into a WebException, ends the check here: listeners get null,
                // and ServerStateChanged is cleared so the completion handler won't fire it.
                Debug.WriteLine("Alririo: Alririo OTA: catch (Exception)");
                Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + "  Alririo OTA: catch (Exception)", true);
                if (CheckForUpdateEvent != null)
                {
                    CheckForUpdateEvent(null);
                }
                if (ServerStateChanged != null)
                {
                    ServerStateChanged = null; //avoid call multiple times
                }
                return;
            }
            using WebResponse appCastResponse = response;

            // The only cancellation point; setting e.Cancel marks the run as cancelled for
            // RunWorkerCompleted.
            if (backgroundWorker.CancellationPending)
            {
                e.Cancel = true;
                return;
            }
            var appCastStream = response.GetResponseStream();
            var appCastDataDocument = new XmlDocument();
            if (appCastStream is not null)
            {
                try
                {
                    // Load throws on anything that isn't well-formed XML, for example an HTML
                    // error page, and that case is handled like a request failure.
                    appCastDataDocument.Load(appCastStream);
                }
                catch (Exception)
                {
                    Debug.WriteLine("Alririo: Alririo OTA: no XAML file");
                    Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + "  Alririo OTA: no XAML file", true);
                    if (CheckForUpdateEvent != null)
                    {
                        CheckForUpdateEvent(null);
                    }
                    ServerStateChanged = null; //avoid call multiple times
                    return;
                }

            }
            else
            {
                if (CheckForUpdateEvent != null)
                {
                    CheckForUpdateEvent(null);
                }
                if (ServerStateChanged != null)
                {
                    ServerStateChanged = null; //avoid call multiple times
                }
                Debug.WriteLine("Alririo: Alririo OTA: no XAML file");
                Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + "  Alririo OTA: no XAML file", true);
                return;
            }

            // Relative to the document node, this matches only a root element named AppInfo, so at
            // most one node is processed.
            var nodes = appCastDataDocument.SelectNodes("AppInfo");
            UpdateInfoEventArgs args;
            if (nodes is not null)
            {
                foreach (XmlNode node in nodes)
                {
                    var SWversion = node.SelectSingleNode("SWversion");
                    if (SWversion is not null)
                    {
                        var appVersion = SWversion.InnerText;
                        CurrentVersion = new Version(appVersion);
                        Debug.WriteLine("Alririo: Alririo OTA: appVersion = " + appVersion);
                        Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + "  Alririo OTA: appVersion = " + appVersion, true);

                        if (CurrentVersion == null)
                        {
                            return;
                        }
                        else
                        {
                            var ChangeLog = node.SelectSingleNode("ReleaseNote");
                            if (ChangeLog is not null)
                            {

                                // Links resolve against ResponseUri, the final address after any
                                // redirects, so a relative "notes.html" next to
                                // .../prod/AlveRa_version.xml becomes .../prod/notes.html.
                                ChangeLogURL = GetURL(response.ResponseUri, ChangeLog);
                            }
                            var Url = node.SelectSingleNode("UpdateLink");
                            if (Url is not null)
                            {
                                DownloadURL = GetURL(response.ResponseUri, Url);
                                Debug.WriteLine("Alririo: Alririo OTA: DownloadURL = " + DownloadURL);
                                Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + "  Alririo OTA: DownloadURL = " + DownloadURL, true);
                            }
                            // IntPtr.Size is 8 in a 64-bit process; there a non-empty UpdateLink64
                            // replaces UpdateLink, otherwise the UpdateLink value stays.
                            if (IntPtr.Size.Equals(8))
                            {
                                var Url64 = node.SelectSingleNode("UpdateLink64");
                                var _url64 = GetURL(response.ResponseUri, Url64);
                                if (!string.IsNullOrEmpty(_url64))
                                {
                                    DownloadURL = _url64;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                Debug.WriteLine("Alririo: Alririo OTA: XAML file no Data in it");
                Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + "  Alririo OTA: XAML file no Data in it", true);
                return;
            }
            args = new UpdateInfoEventArgs
            {
                DownloadURL = DownloadURL,
                ChangelogURL = ChangeLogURL,
                CurrentVersion = CurrentVersion,
                InstalledVersion = InstalledVersion,
                IsUpdateAvailable = false
            };

            if (CurrentVersion > InstalledVersion)
            {
                IsFindNewVersion = true;
                args.IsUpdateAvailable = true;
                Debug.WriteLine("Alririo: Alririo OTA: CurrentVersion > InstalledVersion");
                Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + "  Alririo OTA: CurrentVersion > InstalledVersion", true);
            }
            else
            {
                IsFindNewVersion = false;
                Debug.WriteLine("Alririo: Alririo OTA: CurrentVersion <= InstalledVersion");
                Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + "  Alririo OTA: CurrentVersion <= InstalledVersion", true);
            }

            // On success, listeners get filled args even when no update is available, so they tell
            // success from failure by null versus non-null.
            if (CheckForUpdateEvent != null)
            {
                CheckForUpdateEvent(args);
            }
        }

        /// <summary>
        /// Returns "" for a missing node or empty text. Absolute URLs are not well-formed relative
        /// strings, so they come back unchanged, while relative ones are combined with baseUri.
        /// </summary>
        private static string GetURL(Uri baseUri, XmlNode xmlNode)
        {
            var url = xmlNode is not null ? xmlNode.InnerText : "";
            if (!string.IsNullOrEmpty(url))
            {
                if (Uri.IsWellFormedUriString(url, UriKind.Relative))
                {
                    var uri = new Uri(baseUri, url);
                    if (uri.IsAbsoluteUri)
                    {
                        url = uri.AbsoluteUri;
                    }
                }
            }
            return url;
        }

        /// <summary>
        /// Returns the first attribute of the given type declared on the assembly, or null when
        /// there is none.
        /// </summary>
        private static Attribute GetAttribute(Assembly assembly, Type attributeType)
        {
            object[] attributes = assembly.GetCustomAttributes(attributeType, false);
            if (attributes.Length == 0)
            {
                return null;
            }
            return attributes[0] as Attribute;
        }

        /// <summary>
        /// Receives null when a check fails, and an UpdateInfoEventArgs otherwise.
        /// </summary>
        public delegate void CheckForUpdateEventHandler(UpdateInfoEventArgs args);

        public class UpdateInfoEventArgs : EventArgs
        {
            public bool IsUpdateAvailable { get; set; }
            public string DownloadURL { get; set; }
            public string ChangelogURL { get; set; }

            public Version CurrentVersion { get; set; }

            public Version InstalledVersion { get; set; }
        }

        #endregion Check new version and fire Events

        public static bool IsWithNewversion()
        {
            return IsFindNewVersion;
        }

        #region example Download new version Functions

        /// <summary>
        /// Progress from 0 to 100 and the completion flag; DownloadStateChanged passes
        /// EventArgs.Empty, so listeners must read these fields instead.
        /// </summary>
        public static double mProgressbar_current_value = 0;
        public static bool mIsComplete = false;

        public class DownloadEventArgs : EventArgs
        {
            public double downloadProgress;
            public bool IsComplete;
        }

        //-----download var
        private static string _downloadURL;
        private static string _tempPath;
        private static string app_update_version;
        private static WebClient _webClient;

        /// <summary>
        /// Needs a finished check first: CurrentVersion.ToString() throws if no version was parsed,
        /// and new Uri throws if DownloadURL is null or not absolute.
        /// </summary>
        public static void DownloadUpdate()
        {
            mProgressbar_current_value = 0;
            mIsComplete = false;
            DownloadUpdateProcess(DownloadURL, CurrentVersion.ToString());
        }

        private static void DownloadUpdateProcess(string downloadURL, string updated_version)
        {
            _downloadURL = downloadURL;
            app_update_version = Regex.Replace(updated_version, "[^0-9]", "");

            _webClient = new WebClient();

            var uri = new Uri(_downloadURL);

            //AlveRa_2.0.102.0.exe
            _tempPath = Path.Combine(Path.GetTempPath(), "AlveRa_" + app_update_version + ".exe"); 

            Debug.WriteLine("Alririo: Alririo OTA: Download Path = " + _tempPath);
            Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " Alririo OTA: Download Path = " + _tempPath, true);

            // Both handlers are attached before DownloadFileAsync starts, so no progress or
            // completion event is missed.
            _webClient.DownloadProgressChanged += OnDownloadProgressChanged;

            _webClient.DownloadFileCompleted += OnDownloadComplete;

            _webClient.DownloadFileAsync(uri, _tempPath); //file path
        }
        #endregion example Download new version Functions Only


        #region Begin download for progress update and complete process with install the new edition
        /// <summary>
        /// ProgressPercentage is an int from 0 to 100; mIsComplete is reset so listeners don't see
        /// a stale true during a new download.
        /// </summary>
        private static void OnDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            mProgressbar_current_value = e.ProgressPercentage;

            Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + "  Alririo OTA:: OnDownloadProgressChanged = " + mProgressbar_current_value.ToString(), true);
            mIsComplete = false;
            //checker your progress
            if (DownloadStateChanged != null)
            {
                //Fire multicast delegate, if is null will produce multicast error;
                DownloadStateChanged(null, EventArgs.Empty);
            }
        }



        /// <summary>
        /// Cancelled or failed downloads end here silently: no event is raised, mIsComplete stays
        /// false and nothing is launched.
        /// </summary>
        private static void OnDownloadComplete(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Cancelled == false && e.Error == null)
            {
                // Listeners see 100 and mIsComplete true just before the installer starts and this
                // process shuts down.
                mProgressbar_current_value = 100;
                mIsComplete = true;
                if (DownloadStateChanged != null)
                {
                    //Fire multicast delegate, if is null will produce multicast error;
                    DownloadStateChanged(null, EventArgs.Empty);
                }
                Debug.WriteLine("Alririo: Alririo OTA: OnDownloadComplete");
                Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + "  Alririo OTA: OnDownloadComplete", true);
                //start install new version and close current process
                Process.Start(new ProcessStartInfo
                {
                    FileName = _tempPath,
                    UseShellExecute = true
                });
                //Close old version
                Process currentProc = Process.GetCurrentProcess();
                // Other processes sharing this process name, such as further instances, are
                // killed, then Environment.Exit(0) ends this one; the installer started through
                // the shell keeps running on its own.
                foreach (var process in Process.GetProcessesByName(currentProc.ProcessName))
                {
                    if (process.Id != currentProc.Id)
                    {
                        process.Kill();
                    }
                }
                Environment.Exit(0); // Operation completed shutdown entire process

            }
        }

        #endregion Begin download for progress update and complete process with install the new edition
    }
}
