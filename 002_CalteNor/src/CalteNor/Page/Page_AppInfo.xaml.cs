/*
 * Runs an application-information page: it loads a language resource dictionary, fills in the
 * version label and two setting check boxes off the UI thread, and writes check box changes to the
 * startup setting, the registry and a static flag on MainWindow. Navigation buttons work on the
 * main window's Frame_mainPage, either going back or opening Page_OTA. The OTA and query handlers
 * write the current update state to the debug output and the log file. InitializeComponent has to
 * run before the language and info steps, because both reach the page's resources and named
 * controls.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using System.Diagnostics;
using CalteNor.Page;
using AlveRa.Alririo_Class;
using AlveRa.Page;
using CalteNor.Alririo_Class;
using System.Globalization;
using System.Runtime;
using System.Security.Principal;
using System.Windows.Threading;


namespace CalteNor.Page
{
    /// <summary>
    /// Page_AppInfo.xaml 的互動邏輯
    /// </summary>
    public partial class Page_AppInfo : System.Windows.Controls.Page      
    {
        /// <summary>
        /// Takes the application's first open window as MainWindow. The as-cast gives null if that
        /// window is of another type, so every use of Form assumes MainWindow is listed first.
        /// </summary>
        private MainWindow Form = System.Windows.Application.Current.Windows[0] as MainWindow;

        /// <summary>
        /// The order matters: the XAML controls and the Resources collection must exist before
        /// SetAppLanguage merges a dictionary and before ShowAppInfo writes to Label_SW_Version and
        /// the check boxes.
        /// </summary>
        public Page_AppInfo()
        {
            InitializeComponent();

            SetAppLanguage();
            // Starts the info load in the background, so the constructor returns before the label
            // and check boxes are filled.
            FireAndWait_ShowAppInfo();

        }

        /// <summary>
        /// The language code comes from a stored registry value when Get_Language returns true, and
        /// from the current culture otherwise. The full culture Name always comes from the culture.
        /// Example: with no stored value and culture pt-BR, the code is "pt" and Name is "pt-BR",
        /// so pt-BR.xaml is loaded. With a stored "zh" and culture en-US, Name is not "zh-TW", so
        /// zh-cN.xaml is loaded.
        /// </summary>
        private void SetAppLanguage()
        {

            string language = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
            string Name = CultureInfo.CurrentCulture.Name;

            System.Diagnostics.Debug.WriteLine("Alririo: The current culture is " + System.Globalization.CultureInfo.CurrentCulture.Name);
            System.Diagnostics.Debug.WriteLine("Alririo: The current culture DisplayName is " + System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName);
            Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " Page_AppInfo: current culture = " + System.Globalization.CultureInfo.CurrentCulture.Name, true);

            ResourceDictionary dict = new ResourceDictionary();

            string temp_language = null;

            // A true result replaces the culture's two-letter code with the stored one. Any code
            // not listed in the switch ends in the default branch.
            if (Alririo_ReadWriteRegistry.Get_Language(ref temp_language) == true)
            {
                language = temp_language;
            }

            Console.WriteLine("Alririo: langugae = " + language);

            // Each case maps a two-letter code to a relative file under the Language folder.
            // Unknown or empty codes fall back to en.xaml.
            switch (language)
            {
                case "de":
                    dict.Source = new Uri("..\\Language\\de.xaml", UriKind.Relative);
                    break;
                case "en":
                    dict.Source = new Uri("..\\Language\\en.xaml", UriKind.Relative);
                    break;
                case "es":
                    dict.Source = new Uri("..\\Language\\es.xaml", UriKind.Relative);
                    break;
                case "fi":
                    dict.Source = new Uri("..\\Language\\fi.xaml", UriKind.Relative);
                    break;
                case "fr":
                    dict.Source = new Uri("..\\Language\\fr.xaml", UriKind.Relative);
                    break;
                case "it":
                    dict.Source = new Uri("..\\Language\\it.xaml", UriKind.Relative);
                    break;
                case "ja":
                    dict.Source = new Uri("..\\Language\\ja.xaml", UriKind.Relative);
                    break;
                case "nl":
                    dict.Source = new Uri("..\\Language\\nl.xaml", UriKind.Relative);
                    break;
                case "pl":
                    dict.Source = new Uri("..\\Language\\pl.xaml", UriKind.Relative);
                    break;
                case "pt":
                    // With ignoreCase false, only an exact "pt-BR" matches. Any other Portuguese
                    // culture name, or a stored "pt" under a non-Portuguese culture, gets pt-PT.
                    if (String.Compare(Name, "pt-BR", false) == 0)  // pt-BR 葡萄牙(巴西)
                        dict.Source = new Uri("..\\Language\\pt-BR.xaml", UriKind.Relative);
                    else                                            // pt-PT 葡萄牙
                        dict.Source = new Uri("..\\Language\\pt-PT.xaml", UriKind.Relative);
                    break;
                case "ru":
                    dict.Source = new Uri("..\\Language\\ru.xaml", UriKind.Relative);
                    break;
                case "tr":
                    dict.Source = new Uri("..\\Language\\tr.xaml", UriKind.Relative);
                    break;
                case "zh":
                    // As with Portuguese, only the exact name "zh-TW" selects traditional Chinese.
                    // Every other case takes the simplified file.
                    if (String.Compare(Name, "zh-TW", false) == 0)  // 繁體中文
                        dict.Source = new Uri("..\\Language\\zh-TW.xaml", UriKind.Relative);
                    else                                            // 簡體中文
                        dict.Source = new Uri("..\\Language\\zh-cN.xaml", UriKind.Relative);
                    break;
                case "bg":
                    dict.Source = new Uri("..\\Language\\bg.xaml", UriKind.Relative);
                    break;
                case "hr":
                    dict.Source = new Uri("..\\Language\\hr.xaml", UriKind.Relative);
                    break;
                case "cs":
                    dict.Source = new Uri("..\\Language\\cs.xaml", UriKind.Relative);
                    break;
                case "da":
                    dict.Source = new Uri("..\\Language\\da.xaml", UriKind.Relative);
                    break;
                case "el":
                    dict.Source = new Uri("..\\Language\\el.xaml", UriKind.Relative);
                    break;
                case "hu":
                    dict.Source = new Uri("..\\Language\\hu.xaml", UriKind.Relative);
                    break;
                case "ko":
                    dict.Source = new Uri("..\\Language\\ko.xaml", UriKind.Relative);
                    break;
                // Nynorsk ("nn") and Bokmål ("nb") share one no.xaml dictionary.
                case "nn":
                    dict.Source = new Uri("..\\Language\\no.xaml", UriKind.Relative);
                    break;
                case "nb":
                    dict.Source = new Uri("..\\Language\\no.xaml", UriKind.Relative);
                    break;
                case "ro":
                    dict.Source = new Uri("..\\Language\\ro.xaml", UriKind.Relative);
                    break;
                case "sk":
                    dict.Source = new Uri("..\\Language\\sk.xaml", UriKind.Relative);
                    break;
                case "sl":
                    dict.Source = new Uri("..\\Language\\sl.xaml", UriKind.Relative);
                    break;
                case "sv":
                    dict.Source = new Uri("..\\Language\\sv.xaml", UriKind.Relative);
                    break;

                default:
                    dict.Source = new Uri("..\\Language\\en.xaml", UriKind.Relative);
                    break;
            }

            // The dictionary is merged into this page's own Resources, so the strings apply to
            // this page instance only. Each new Page_AppInfo loads its dictionary again.
            this.Resources.MergedDictionaries.Add(dict);
        }

        /// <summary>
        /// WPF raises Checked whenever IsChecked changes to true, including when ShowAppInfo sets
        /// it from code. Loading a stored true value therefore also runs SetStartup(true) and
        /// writes the registry again.
        /// </summary>
        private void CheckBox_AutoStart_Checked(object sender, RoutedEventArgs e)
        {
            AlveRa.Alririo_Class.Alririo_Windows_Setting.SetStartup(true);
            Alririo_ReadWriteRegistry.Set_RunAsStartUp(true);
        }

        /// <summary>
        /// Mirrors the Checked handler. The Windows startup setting and the registry flag are
        /// always updated together.
        /// </summary>
        private void CheckBox_AutoStart_Unchecked(object sender, RoutedEventArgs e)
        {
            AlveRa.Alririo_Class.Alririo_Windows_Setting.SetStartup(false);
            Alririo_ReadWriteRegistry.Set_RunAsStartUp(false);
        }

        /// <summary>
        /// When there is back history, the frame goes back. The frame is then hidden if
        /// MainWindow.mIsPressFromMain_AppInfo says this page was opened from the main view, and
        /// shown otherwise.
        /// </summary>
        private void Button_Home_Click(object sender, RoutedEventArgs e)
        {
            if (NavigationService.CanGoBack)
            {
                System.Diagnostics.Debug.WriteLine("Alririo: Page_AppInfo: NavigationService.CanGoBack");
                Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " Page_AppInfo: NavigationService.CanGoBack", true);

                NavigationService.GoBack();
                if (MainWindow.mIsPressFromMain_AppInfo == true)
                    Form.Frame_mainPage.Visibility = System.Windows.Visibility.Hidden;
                else
                    Form.Frame_mainPage.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                // With nothing to go back to, the frame is hidden and its navigation bar is turned
                // off, which returns the user to the main window's own content.
                Form.Frame_mainPage.Visibility = System.Windows.Visibility.Hidden;
                Form.Frame_mainPage.NavigationUIVisibility = System.Windows.Navigation.NavigationUIVisibility.Hidden;   // 隱藏導航欄
                System.Diagnostics.Debug.WriteLine("Alririo: Page_AppInfo: NavigationService.Can not GoBack");
                Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " Page_AppInfo: NavigationService.Can not GoBack", true);
            }

        }
        /// <summary>
        /// Each click creates a new Page_OTA and shows it in the main window's frame with the
        /// navigation bar hidden.
        /// </summary>
        private void Button_CheckAppUpdate_Click(object sender, RoutedEventArgs e)
        {
            Page_OTA page = new Page_OTA();
            Form.Frame_mainPage.NavigationService.Navigate(page);

            Form.Frame_mainPage.Visibility = System.Windows.Visibility.Visible;
            Form.Frame_mainPage.NavigationUIVisibility = System.Windows.Navigation.NavigationUIVisibility.Hidden;   // 隱藏導航欄
        }

        private void Button_FAQs_Click(object sender, RoutedEventArgs e)
        {
            // UseShellExecute = true lets the shell open the address in the default browser
            // instead of trying to start it as an executable.
            Process.Start(new ProcessStartInfo("https://support.example/faq/index.html") { UseShellExecute = true });
        }

        /// <summary>
        /// Starts the download only when the OTA check found a newer version. The status handler is
        /// attached after DownloadUpdate is called, and each call of this method adds one more
        /// subscription.
        /// </summary>
        public void OTA_CheckResult(object sender, EventArgs e)
        {
            Dispatcher.Invoke(new Action(() =>
            {
            }));

            if (Alririo_OTA.IsFindNewVersion == true)
            {
                Alririo_OTA.DownloadUpdate();
                Alririo_OTA.DownloadStateChanged += OTA_DownloadStatus;           // 下載版本的狀態            
            }

            // Logs the check result, current version and download address to both debug output and
            // the log file.
            System.Diagnostics.Debug.WriteLine("Alririo: Page_AppInfo: OTA_CheckResult!!! = " + Alririo_OTA.IsFindNewVersion + ", " + Alririo_OTA.CurrentVersion + ", " + Alririo_OTA.DownloadURL);
            Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " Page_AppInfo: OTA_CheckResult!!! = " + Alririo_OTA.IsFindNewVersion + ", " + Alririo_OTA.CurrentVersion + ", " + Alririo_OTA.DownloadURL, true);
        }

        /// <summary>
        /// Reports the download progress value and completion flag held in static fields of
        /// Alririo_OTA.
        /// </summary>
        public void OTA_DownloadStatus(object sender, EventArgs e)
        {
            Dispatcher.Invoke(new Action(() =>
            {
            }));

            System.Diagnostics.Debug.WriteLine("Alririo: OTA_DownloadStatus: " + Alririo_OTA.mProgressbar_current_value + ", " + Alririo_OTA.mIsComplete);
            Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " Page_AppInfo: OTA_DownloadStatus: " + Alririo_OTA.mProgressbar_current_value + ", " + Alririo_OTA.mIsComplete, true);
        }

        /// <summary>
        /// Records that the update server query has finished. The page itself is not changed here.
        /// </summary>
        public void ShowQueryResult(object sender, EventArgs e)
        {
            Dispatcher.Invoke(new Action(() =>
            {
            }));

            System.Diagnostics.Debug.WriteLine("Alririo: Page_AppInfo: Query updated server ready");
            Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " Page_AppInfo: Query updated server ready", true);
        }

        /// <summary>
        /// Records the return to the settings page in the debug output and the log file.
        /// </summary>
        public void RebackSettingPage(object sender, EventArgs e)
        {
            Dispatcher.Invoke(new Action(() =>
            {
            }));

            System.Diagnostics.Debug.WriteLine("Alririo: Page_AppInfo: Recovery setting page");
            Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " Page_AppInfo: Recovery setting page", true);
        }

        /// <summary>
        /// Both branches apply the same updates. CheckAccess picks direct access when already on
        /// the UI thread. When called from the thread pool through DoAsync_ShowAppInfo, the else
        /// branch marshals the work through Dispatcher.Invoke.
        /// </summary>
        private void ShowAppInfo()
        {
            // The version is read from the file of the running assembly, not from the assembly
            // attributes. A null FileVersion is shown as V1.0.0.0.
            FileVersionInfo myFileVersionInfo = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location); // get local version

            if (Dispatcher.CheckAccess()) // the calling thread owns the dispatcher
            {
                if (myFileVersionInfo.FileVersion != null)
                    Label_SW_Version.Content = "V" + myFileVersionInfo.FileVersion;
                else
                    Label_SW_Version.Content = "V1.0.0.0";

                bool temp = false;
                // temp starts as false, so the box is unchecked if the call leaves it unchanged.
                // The method's return value is not used.
                Alririo_ReadWriteRegistry.Get_RunAsStartUp(ref temp);

                if (temp == true)
                    CheckBox_AutoStart.IsChecked = true;
                else
                    CheckBox_AutoStart.IsChecked = false;

                // The hardware-encode box reflects the in-memory static flag on MainWindow, not a
                // registry read.
                CheckBox_HWEncode.IsChecked = MainWindow.mUseHWEncode;
            }
            else // the calling thread does not own the dispatcher, and needs to use the Invoke
            {
                Dispatcher.Invoke(() =>
                {
                    if (myFileVersionInfo.FileVersion != null)
                        Label_SW_Version.Content = "V" + myFileVersionInfo.FileVersion;
                    else
                        Label_SW_Version.Content = "V1.0.0.0";

                    bool temp = false;
                    Alririo_ReadWriteRegistry.Get_RunAsStartUp(ref temp);

                    if (temp == true)
                        CheckBox_AutoStart.IsChecked = true;
                    else
                        CheckBox_AutoStart.IsChecked = false;

                    CheckBox_HWEncode.IsChecked = MainWindow.mUseHWEncode;
                });
            }

        }

        /// <summary>
        /// Runs ShowAppInfo on a thread-pool thread, which is why ShowAppInfo has to handle being
        /// off the UI thread.
        /// </summary>
        private async Task DoAsync_ShowAppInfo()
        {
            await Task.Run(() =>
            {
                ShowAppInfo();
            });

        }

        /// <summary>
        /// The outer task is neither awaited nor stored. The caller never waits, and an exception
        /// thrown in ShowAppInfo is not observed here.
        /// </summary>
        private void FireAndWait_ShowAppInfo()
        {
            Task.Run(new Func<Task>(DoAsync_ShowAppInfo));
        }

        private void Button_Privacy_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(new ProcessStartInfo("https://www.privacy.example/privacy") { UseShellExecute = true });
        }

        /// <summary>
        /// Updates the static MainWindow flag for the running session and saves the choice to the
        /// registry for later runs.
        /// </summary>
        private void CheckBox_HWEncode_Checked(object sender, RoutedEventArgs e)
        {
            MainWindow.mUseHWEncode = true;
            Alririo_ReadWriteRegistry.Set_SwitchHWEncoder(true);
        }

        /// <summary>
        /// The counterpart to the Checked handler: the session flag and the registry value both
        /// become false.
        /// </summary>
        private void CheckBox_HWEncode_Unchecked(object sender, RoutedEventArgs e)
        {
            MainWindow.mUseHWEncode = false;
            Alririo_ReadWriteRegistry.Set_SwitchHWEncoder(false);
        }
    }
}
