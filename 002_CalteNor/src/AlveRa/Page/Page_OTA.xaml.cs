/*
 * Drives a software-update page: it loads a language dictionary, asks the shared Alririo_OTA
 * component to check for a newer version, and switches a four-tab TabControl between checking,
 * no-update, new-update and downloading views. The version check and the download both run through
 * static events on Alririo_OTA, and this page's handlers read that component's static fields
 * (IsFindNewVersion, CurrentVersion, mProgressbar_current_value) after each event. Handlers use
 * Dispatcher.Invoke to touch controls before logging the same state to the debug output and the
 * log file. The cancel button returns to the previous page or hides the main window's frame.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Navigation;

namespace AlveRa.Page
{
    /// <summary>
    /// Interaction logic for Page_OTA.xaml
    /// </summary>
    public partial class Page_OTA : System.Windows.Controls.Page
    {
        /// <summary>
        /// Tab positions in TabControl_OTA, so they must match the order of the tabs declared in
        /// the XAML.
        /// </summary>
        const int TABCONTROL_INDEX_CHECK_APP_UPDATE = 0;
        const int TABCONTROL_INDEX_NO_UPDATE = 1; 
        const int TABCONTROL_INDEX_NEW_UPDATE = 2;
        const int TABCONTROL_INDEX_DOWNLOADING = 3;
        /// <summary>
        /// Cast with "as", so this is null when the application's first window is not a
        /// CalteNor.MainWindow; Button_Cancel_Click uses it to show or hide the main frame.
        /// </summary>
        private CalteNor.MainWindow Form = System.Windows.Application.Current.Windows[0] as CalteNor.MainWindow;
        public Page_OTA ()
        {
            this.InitializeComponent();

            // Insert code required on object creation below this point.
            SetAppLanguage();
            // The version check is started before the tab is chosen, so the IsFindNewVersion test
            // below sees whatever result exists at this moment, either from an earlier check or
            // one finished during Start_OTA; otherwise the checking tab stays until
            // OTA_CheckResult switches it.
            Start_OTA();
            
            if (AlveRa.Alririo_Class.Alririo_OTA.IsFindNewVersion)
            {
                TextBlock_SW_Version.Text = AlveRa.Alririo_Class.Alririo_OTA.CurrentVersion.ToString();
                TabControl_OTA.SelectedIndex = TABCONTROL_INDEX_NEW_UPDATE;
            }
            else
            {
                TabControl_OTA.SelectedIndex = TABCONTROL_INDEX_CHECK_APP_UPDATE;
            }
            
        }

        /// <summary>
        /// A language code stored through Alririo_ReadWriteRegistry takes precedence over the
        /// culture's two-letter code, and an unmatched code falls back to English.
        /// </summary>
        private void SetAppLanguage()
        {
            string strSystemLanguage = System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
            string strSystemCountry = System.Globalization.CultureInfo.CurrentCulture.Name;
            System.Diagnostics.Debug.WriteLine("Alririo: The current culture is " + System.Globalization.CultureInfo.CurrentCulture.Name);
            System.Diagnostics.Debug.WriteLine("Alririo: The current culture DisplayName is " + System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName);
            AlveRa.Alririo_Class.Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " Page_OTA: current culture = " + System.Globalization.CultureInfo.CurrentCulture.Name, true);

            ResourceDictionary resource = new ResourceDictionary();

            string strlanguage = null;
            
            // Only the language is overridden; strSystemCountry still comes from the current
            // culture, so with culture "en-US" and a stored "pt" the page loads pt-PT.xaml.
            if (CalteNor.Alririo_Class.Alririo_ReadWriteRegistry.Get_Language(ref strlanguage))
                strSystemLanguage = strlanguage;
            
            Console.WriteLine("Alririo: langugae = " + strSystemLanguage);

            // Codes are matched case-sensitively, so "DE" would reach the default branch.
            switch (strSystemLanguage)
            {
                case "de":
                    resource.Source = new Uri(@"..\Language\de.xaml", UriKind.Relative);
                    break;
                case "en":
                    resource.Source = new Uri(@"..\Language\en.xaml", UriKind.Relative);
                    break;
                case "es":
                    resource.Source = new Uri(@"..\Language\es.xaml", UriKind.Relative);
                    break;
                case "fi":
                    resource.Source = new Uri(@"..\Language\fi.xaml", UriKind.Relative);
                    break;
                case "fr":
                    resource.Source = new Uri(@"..\Language\fr.xaml", UriKind.Relative);
                    break;
                case "it":
                    resource.Source = new Uri(@"..\Language\it.xaml", UriKind.Relative);
                    break;
                case "ja":
                    resource.Source = new Uri(@"..\Language\ja.xaml", UriKind.Relative);
                    break;
                case "nl":
                    resource.Source = new Uri(@"..\Language\nl.xaml", UriKind.Relative);
                    break;
                case "pl":
                    resource.Source = new Uri(@"..\Language\pl.xaml", UriKind.Relative);
                    break;
                case "pt":
                    // Example: culture "pt-BR" gives language "pt", and an exact case-sensitive
                    // match on the full name picks pt-BR.xaml; any other "pt" culture gets
                    // pt-PT.xaml.
                    if (string.Compare(strSystemCountry, "pt-BR", false) == 0)
                        resource.Source = new Uri(@"..\Language\pt-BR.xaml", UriKind.Relative);
                    else
                        resource.Source = new Uri(@"..\Language\pt-PT.xaml", UriKind.Relative);
                    break;
                case "ru":
                    resource.Source = new Uri(@"..\Language\ru.xaml", UriKind.Relative);
                    break;
                case "tr":
                    resource.Source = new Uri(@"..\Language\tr.xaml", UriKind.Relative);
                    break;
                case "zh":
                    if (string.Compare(strSystemCountry, "zh-TW", false) == 0)
                        resource.Source = new Uri(@"..\Language\zh-TW.xaml", UriKind.Relative);
                    else
                        resource.Source = new Uri(@"..\Language\zh-cN.xaml", UriKind.Relative);
                    break;

                case "bg":
                    resource.Source = new Uri(@"..\Language\bg.xaml", UriKind.Relative);
                    break;

                case "hr":
                    resource.Source = new Uri(@"..\Language\hr.xaml", UriKind.Relative);
                    break;

                case "cs":
                    resource.Source = new Uri(@"..\Language\cs.xaml", UriKind.Relative);
                    break;
                case "da":
                    resource.Source = new Uri(@"..\Language\da.xaml", UriKind.Relative);
                    break;
                case "el":
                    resource.Source = new Uri(@"..\Language\el.xaml", UriKind.Relative);
                    break;
                case "hu":
                    resource.Source = new Uri(@"..\Language\hu.xaml", UriKind.Relative);
                    break;
                case "ko":
                    resource.Source = new Uri(@"..\Language\ko.xaml", UriKind.Relative);
                    break;

                // Both Norwegian codes, "nn" and "nb", load the same no.xaml file.
                case "nn":
                    resource.Source = new Uri(@"..\Language\no.xaml", UriKind.Relative);
                    break;

                case "nb":
                    resource.Source = new Uri(@"..\Language\no.xaml", UriKind.Relative);
                    break;
                case "ro":
                    resource.Source = new Uri(@"..\Language\ro.xaml", UriKind.Relative);
                    break;
                case "sk":
                    resource.Source = new Uri(@"..\Language\sk.xaml", UriKind.Relative);
                    break;
                case "sl":
                    resource.Source = new Uri(@"..\Language\sl.xaml", UriKind.Relative);
                    break;
                case "sv":
                    resource.Source = new Uri(@"..\Language\sv.xaml", UriKind.Relative);
                    break;


                default:
                    resource.Source = new Uri(@"..\Language\en.xaml", UriKind.Relative);
                    break;
            }
            // The dictionary is merged into this page's own resources, so resource lookups from
            // the page's elements find its strings.
            this.Resources.MergedDictionaries.Add(resource);
        }

        /// <summary>
        /// With back history the page navigates back and keeps the main frame shown; without it the
        /// frame and its navigation bar are hidden instead.
        /// </summary>
        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            if(NavigationService.CanGoBack == true)
            {
                System.Diagnostics.Debug.WriteLine("Alririo: Page_OTA: NavigationService.CanGoBack");
                AlveRa.Alririo_Class.Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " Page_OTA: NavigationService.CanGoBack", true);
                NavigationService.GoBack();
                Form.Frame_mainPage.Visibility = Visibility.Visible;
            }
            else
            {
                // Form is dereferenced here, so this branch relies on the first application window
                // being a MainWindow.
                Form.Frame_mainPage.Visibility = Visibility.Hidden;
                Form.Frame_mainPage.NavigationUIVisibility = System.Windows.Navigation.NavigationUIVisibility.Hidden;
                System.Diagnostics.Debug.WriteLine("Alririo: Page_OTA: Can not GoBack");
                AlveRa.Alririo_Class.Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " Page_OTA: Can not GoBack", true);
            }
        }

        /// <summary>
        /// Despite its name, this handler starts the download, and only when a newer version has
        /// been found; otherwise the click does nothing.
        /// </summary>
        private void Button_Cancel_Download_Click(object sender, RoutedEventArgs e)
        {
            if (AlveRa.Alririo_Class.Alririo_OTA.IsFindNewVersion == true)
            {
                TabControl_OTA.SelectedIndex = TABCONTROL_INDEX_DOWNLOADING;
                // Removing the handler before adding it keeps exactly one subscription from this
                // page, so repeated clicks do not update the progress bar several times per event.
                AlveRa.Alririo_Class.Alririo_OTA.DownloadStateChanged -= new EventHandler(OTA_DownloadStatus);
                AlveRa.Alririo_Class.Alririo_OTA.DownloadStateChanged += new EventHandler(OTA_DownloadStatus);
                AlveRa.Alririo_Class.Alririo_OTA.DownloadUpdate();
            }
        }

        /// <summary>
        /// The handler is attached before the check starts, so a ServerStateChanged raised during
        /// Start_OTA itself still reaches OTA_CheckResult.
        /// </summary>
        private void Start_OTA()
        {
            AlveRa.Alririo_Class.Alririo_OTA.ServerStateChanged += new EventHandler(OTA_CheckResult);
            AlveRa.Alririo_Class.Alririo_OTA.Start_OTA(AlveRa.Alririo_Class.Alririo_OTA_Declare.UPDATE_CHECK_LINK);
        }

        /// <summary>
        /// Runs once per ServerStateChanged event and turns the check result into either the
        /// new-update tab, with the found version shown, or the no-update tab.
        /// </summary>
        private void OTA_CheckResult(object sender, EventArgs e)
        {
            // The event may be raised off the UI thread, and controls can only be changed on their
            // own thread; Invoke is synchronous, so the raising thread waits until the tab switch
            // is done before it logs.
            this.Dispatcher.Invoke(() =>
            {
                if (AlveRa.Alririo_Class.Alririo_OTA.IsFindNewVersion)
                {
                    TextBlock_SW_Version.Text = AlveRa.Alririo_Class.Alririo_OTA.CurrentVersion.ToString();
                    TabControl_OTA.SelectedIndex = TABCONTROL_INDEX_NEW_UPDATE;
                }
                else
                {
                    TabControl_OTA.SelectedIndex = TABCONTROL_INDEX_NO_UPDATE;
                }
            });
            System.Diagnostics.Debug.WriteLine("Alririo: Page_AppInfo: OTA_CheckResult!!! = " + AlveRa.Alririo_Class.Alririo_OTA.IsFindNewVersion + ", " + AlveRa.Alririo_Class.Alririo_OTA.CurrentVersion + ", " + AlveRa.Alririo_Class.Alririo_OTA.DownloadURL);
            AlveRa.Alririo_Class.Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " Page_OTA: OTA_CheckResult!!! = " + AlveRa.Alririo_Class.Alririo_OTA.IsFindNewVersion + ", " + AlveRa.Alririo_Class.Alririo_OTA.CurrentVersion + ", " + AlveRa.Alririo_Class.Alririo_OTA.DownloadURL, true);
        }

        /// <summary>
        /// Mirrors the download progress into the progress bar each time DownloadStateChanged
        /// fires; the completion flag is only logged here and does not change the tab.
        /// </summary>
        private void OTA_DownloadStatus(object sender, EventArgs e)
        {
            this.Dispatcher.Invoke(() =>
            {
                // The value is copied as-is, so it is expected to fall within the progress bar's
                // Minimum and Maximum set in the XAML.
                ProgreessBar_Download_Status.Value = AlveRa.Alririo_Class.Alririo_OTA.mProgressbar_current_value;
            });
            System.Diagnostics.Debug.WriteLine("Alririo: OTA_DownloadStatus: " + AlveRa.Alririo_Class.Alririo_OTA.mProgressbar_current_value + ", " + AlveRa.Alririo_Class.Alririo_OTA.mIsComplete);
            AlveRa.Alririo_Class.Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " Page_OTA: OTA_DownloadStatus: " + AlveRa.Alririo_Class.Alririo_OTA.mProgressbar_current_value + ", " + AlveRa.Alririo_Class.Alririo_OTA.mIsComplete, true);
        }
    }
}
